using System;

namespace CANopen
{
  public class ODEventArgs : EventArgs
  {
    private ObjectData[] ODBlock;

    /// <summary>
    /// 初始化有ObjectDataArray的Event參數
    /// </summary>
    public ODEventArgs(ObjectData[] receiveData) => this.ODBlock = receiveData;

    /// <summary>取ObjectDataArray收到的物件列表</summary>
    public ObjectData[] ReceiveObjectDataArray => this.ODBlock;

    /// <summary>取ObjectDataBlock收到的物件列表</summary>
    public ObjectDataBlock ReceiveObjectDataBlock
    {
      get
      {
        ObjectDataBlock receiveObjectDataBlock = new ObjectDataBlock();
        for (int index = 0; index < this.ODBlock.Length; ++index)
          receiveObjectDataBlock.Add(this.ODBlock[index]);
        return receiveObjectDataBlock;
      }
    }

    /// <summary>
    /// 取ObjectDataBlock收到的資料內容，去掉Command取純資料
    /// </summary>
    public byte[][] receiveData
    {
      get
      {
        byte[][] numArray = new byte[this.ODBlock.Length][];
        for (int index1 = 0; index1 < this.ODBlock.Length; ++index1)
        {
          numArray[index1] = new byte[this.ODBlock[index1].Union.Length - 1];
          for (int index2 = 1; index2 < this.ODBlock[index1].Union.Length; ++index2)
            numArray[index1][index2 - 1] = this.ODBlock[index1].Union[index2];
        }
        return numArray;
      }
    }
  }
}
