using System;
using System.Collections.Generic;

namespace CANopen
{
  /// <summary>ObjectData List Data Type</summary>
  public struct ObjectDataBlock
  {
    private List<ObjectData> dataList;

    /// <summary>送出一筆ObjectData類型資料至將值寫入PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexHigh">Index High Byte</param>
    /// <param name="IndexLow">Index Low Byte</param>
    /// <param name="SubIndex">Sub Index</param>
    /// <param name="ObjectType">OD Data Type</param>
    /// <param name="Value">強制轉型結果，必須為int、Single、或byte[]資料型態</param>
    public void Add(
      uint NodeID,
      byte IndexHigh,
      byte IndexLow,
      byte SubIndex,
      ObjectDataType ObjectType,
      object Value)
    {
      if (this.dataList == null)
        this.dataList = new List<ObjectData>();
      this.dataList.Add(new ObjectData(NodeID, IndexHigh, IndexLow, SubIndex, ObjectType, this.ConvertByte(Value)[0]));
    }

    /// <summary>送出多筆ObjectData類型資料至將值寫入PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexHigh">Index High Byte</param>
    /// <param name="IndexLow">Index Low Byte</param>
    /// <param name="StartSubIndex">起始Sub Index</param>
    /// <param name="EndSubIndex">結束</param>
    /// <param name="ObjectType">OD Data Type</param>
    /// <param name="ValueArray">強制轉型結果，必須為int[]、byte[][]型態</param>
    public void Add(
      uint NodeID,
      byte IndexHigh,
      byte IndexLow,
      byte StartSubIndex,
      byte EndSubIndex,
      ObjectDataType ObjectType,
      object ValueArray)
    {
      if (this.dataList == null)
        this.dataList = new List<ObjectData>();
      byte[][] numArray = this.ConvertByte(ValueArray);
      for (int index = 0; index < numArray.Length && (int) StartSubIndex + index <= (int) EndSubIndex; ++index)
        this.dataList.Add(new ObjectData(NodeID, IndexHigh, IndexLow, (byte) ((uint) StartSubIndex + (uint) index), ObjectType, numArray[index]));
    }

    /// <summary>送出多筆ObjectData類型資料至將值寫入PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexHigh">Index High Byte</param>
    /// <param name="IndexLow">Index Low Byte</param>
    /// <param name="SubIndex">Sub Index陣列</param>
    /// <param name="ObjectType">OD Data Type</param>
    /// <param name="ValueArray">強制轉型結果，必須為int[]、byte[][]型態</param>
    public void Add(
      uint NodeID,
      byte IndexHigh,
      byte IndexLow,
      byte[] SubIndex,
      ObjectDataType ObjectType,
      object ValueArray)
    {
      if (this.dataList == null)
        this.dataList = new List<ObjectData>();
      byte[][] numArray = this.ConvertByte(ValueArray);
      for (int index = 0; index < SubIndex.Length && index < numArray.Length; ++index)
        this.dataList.Add(new ObjectData(NodeID, IndexHigh, IndexLow, SubIndex[index], ObjectType, numArray[index]));
    }

    /// <summary>送出多筆ObjectData類型資料至將值寫入PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexHigh">Index High Byte</param>
    /// <param name="IndexLow">Index Low Byte</param>
    /// <param name="SubIndex">Sub Index</param>
    /// <param name="Value">強制轉型結果，必須為byte[]</param>
    /// <param name="ObjectType">OD Data Type</param>
    public void Add(
      uint NodeID,
      byte IndexHigh,
      byte IndexLow,
      byte SubIndex,
      ObjectDataType ObjectType,
      byte[] Value)
    {
      if (this.dataList == null)
        this.dataList = new List<ObjectData>();
      if (Value.Length > 4)
      {
        byte[] numArray = new byte[4];
        Array.Copy((Array) Value, 0, (Array) numArray, 0, numArray.Length);
        this.dataList.Add(new ObjectData(NodeID, IndexHigh, IndexLow, SubIndex, ObjectType, numArray));
      }
      else
        this.dataList.Add(new ObjectData(NodeID, IndexHigh, IndexLow, SubIndex, ObjectType, Value));
    }

    /// <summary>送出一筆ObjectData類型資料至將值寫入PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index">Index</param>
    /// <param name="SubIndex">Sub Index</param>
    /// <param name="ObjectType">OD Data Type</param>
    /// <param name="Value">強制轉型結果，必須為int、Single、或byte[]資料型態</param>
    public void Add(
      uint NodeID,
      ushort Index,
      ushort SubIndex,
      ObjectDataType ObjectType,
      object Value)
    {
      if (this.dataList == null)
        this.dataList = new List<ObjectData>();
      this.dataList.Add(new ObjectData(NodeID, Index, SubIndex, ObjectType, this.ConvertByte(Value)[0]));
    }

    /// <summary>送出多筆ObjectData類型資料至將值寫入PDO表，寫入數量大小為Sub數量</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index">Index</param>
    /// <param name="StartSubIndex">起始Sub Index</param>
    /// <param name="EndSubIndex">結束</param>
    /// <param name="ObjectType">OD Data Type</param>
    /// <param name="ValueArray">強制轉型結果，必須為int[]、float[]、byte[][]型態</param>
    public void Add(
      uint NodeID,
      ushort Index,
      ushort StartSubIndex,
      ushort EndSubIndex,
      ObjectDataType ObjectType,
      object ValueArray)
    {
      if (this.dataList == null)
        this.dataList = new List<ObjectData>();
      byte[][] numArray = this.ConvertByte(ValueArray);
      for (int index = 0; index < numArray.Length; ++index)
      {
        if ((int) StartSubIndex + index > (int) EndSubIndex)
          break;
        this.dataList.Add(new ObjectData(NodeID, Index, (ushort) ((uint) StartSubIndex + (uint) index), ObjectType, numArray[index]));
      }
    }

    /// <summary>送出多筆ObjectData類型資料至將值寫入PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index">Index</param>
    /// <param name="SubIndex">Sub Index陣列</param>
    /// <param name="ObjectType">OD Data Type</param>
    /// <param name="ValueArray">強制轉型結果，必須為int[]、byte[][]型態</param>
    public void Add(
      uint NodeID,
      ushort Index,
      ushort[] SubIndex,
      ObjectDataType ObjectType,
      object ValueArray)
    {
      if (this.dataList == null)
        this.dataList = new List<ObjectData>();
      byte[][] numArray = this.ConvertByte(ValueArray);
      for (int index = 0; index < SubIndex.Length; ++index)
      {
        if (index >= numArray.Length)
          break;
        this.dataList.Add(new ObjectData(NodeID, Index, SubIndex[index], ObjectType, numArray[index]));
      }
    }

    /// <summary>送出一筆ObjectData類型資料至將值寫入PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index">Index High Byte</param>
    /// <param name="SubIndex">Sub Index</param>
    /// <param name="Value">強制轉型結果，必須為byte[]</param>
    /// <param name="ObjectType">OD Data Type</param>
    public void Add(
      uint NodeID,
      ushort Index,
      ushort SubIndex,
      ObjectDataType ObjectType,
      byte[] Value)
    {
      if (this.dataList == null)
        this.dataList = new List<ObjectData>();
      if (Value.Length > 4)
      {
        byte[] numArray = new byte[4];
        Array.Copy((Array) Value, 0, (Array) numArray, 0, numArray.Length);
        this.dataList.Add(new ObjectData(NodeID, Index, SubIndex, ObjectType, numArray));
      }
      else
        this.dataList.Add(new ObjectData(NodeID, Index, SubIndex, ObjectType, Value));
    }

    /// <summary>送出多筆ObjectData類型資料至將值寫入PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexBlock">ObjectIndexBlock</param>
    /// <param name="ObjectType">OD Data Type</param>
    /// <param name="ValueArray">強制轉型結果，必須為int[]、byte[][]型態</param>
    public void Add(
      uint NodeID,
      ObjectIndexBlock IndexBlock,
      ObjectDataType ObjectType,
      object ValueArray)
    {
      if (this.dataList == null)
        this.dataList = new List<ObjectData>();
      byte[][] numArray = this.ConvertByte(ValueArray);
      ObjectIndex[] objectIndex = IndexBlock.ObjectIndex;
      for (int index = 0; index < numArray.Length && index < objectIndex.Length; ++index)
        this.dataList.Add(new ObjectData(NodeID, objectIndex[index].Index, objectIndex[index].Subindex, ObjectType, numArray[index]));
    }

    /// <summary>Add ObjectData</summary>
    /// <param name="Value">ObjectData</param>
    public void Add(ObjectData Value)
    {
      if (this.dataList == null)
        this.dataList = new List<ObjectData>();
      this.dataList.Add(Value);
    }

    /// <summary>清除物件</summary>
    public void Clear()
    {
      if (this.dataList != null)
        this.dataList.Clear();
      this.dataList = (List<ObjectData>) null;
    }

    /// <summary>取得ObjectData列表類型內容</summary>
    public ObjectData[] ObjectDataArray
    {
      get
      {
        ObjectData[] array = this.dataList == null ? new ObjectData[0] : this.dataList.ToArray();
        return array;
      }
    }

    /// <summary>取得ObjectData陣列大小</summary>
    public int Length => this.dataList == null ? 0 : this.dataList.Count;

    public byte[][] Data
    {
      get
      {
        ObjectData[] objectDataArray = this.ObjectDataArray;
        byte[][] data = new byte[objectDataArray.Length][];
        for (int index = 0; index < objectDataArray.Length; ++index)
          data[index] = objectDataArray[index].Data;
        return data;
      }
    }

    public byte[][] Union
    {
      get
      {
        ObjectData[] objectDataArray = this.ObjectDataArray;
        byte[][] union = new byte[objectDataArray.Length][];
        for (int index = 0; index < union.Length; ++index)
          union[index] = objectDataArray[index].Union;
        return union;
      }
    }

    private unsafe byte[][] ConvertByte(object objdata)
    {
      byte[][] numArray = new byte[0][];
      Type type = objdata.GetType();
      try
      {
        switch (type.Name)
        {
          case "Byte[]":
            numArray = new byte[1][];
            numArray[0] = (byte[]) objdata;
            break;
          case "Byte[][]":
            numArray = (byte[][]) objdata;
            break;
          case "Byte":
            numArray = new byte[1][];
            numArray[0] = new byte[4];
            numArray[0][0] = (byte) objdata;
            break;
          case "Int16":
            short num1 = (short) objdata;
            byte* numPtr1 = (byte*) &num1;
            numArray = new byte[1][];
            numArray[0] = new byte[4];
            numArray[0][0] = *numPtr1;
            numArray[0][1] = numPtr1[1];
            break;
          case "UInt16":
            ushort num2 = (ushort) objdata;
            byte* numPtr2 = (byte*) &num2;
            numArray = new byte[1][];
            numArray[0] = new byte[4];
            numArray[0][0] = *numPtr2;
            numArray[0][1] = numPtr2[1];
            break;
          case "Int32":
            int num3 = (int) objdata;
            byte* numPtr3 = (byte*) &num3;
            numArray = new byte[1][];
            numArray[0] = new byte[4];
            numArray[0][0] = *numPtr3;
            numArray[0][1] = numPtr3[1];
            numArray[0][2] = numPtr3[2];
            numArray[0][3] = numPtr3[3];
            break;
          case "Single":
            float num4 = (float) objdata;
            byte* numPtr4 = (byte*) &num4;
            numArray = new byte[1][];
            numArray[0] = new byte[4];
            numArray[0][0] = *numPtr4;
            numArray[0][1] = numPtr4[1];
            numArray[0][2] = numPtr4[2];
            numArray[0][3] = numPtr4[3];
            break;
          case "Int16[]":
            int num5 = 0;
            short[] numArray1 = (short[]) objdata;
            numArray = new byte[numArray1.Length][];
            for (int index = 0; index < numArray1.Length; ++index)
            {
              num5 = (int) numArray1[index];
              byte* numPtr5 = (byte*) &num5;
              numArray[index] = new byte[4];
              numArray[index][0] = *numPtr5;
              numArray[index][1] = numPtr5[1];
              numArray[index][2] = numPtr5[2];
              numArray[index][3] = numPtr5[3];
            }
            break;
          case "Int32[]":
            int num6 = 0;
            int[] numArray2 = (int[]) objdata;
            numArray = new byte[numArray2.Length][];
            for (int index = 0; index < numArray2.Length; ++index)
            {
              num6 = numArray2[index];
              byte* numPtr6 = (byte*) &num6;
              numArray[index] = new byte[4];
              numArray[index][0] = *numPtr6;
              numArray[index][1] = numPtr6[1];
              numArray[index][2] = numPtr6[2];
              numArray[index][3] = numPtr6[3];
            }
            break;
          case "Single[]":
            float num7 = 0.0f;
            float[] numArray3 = (float[]) objdata;
            numArray = new byte[numArray3.Length][];
            for (int index = 0; index < numArray3.Length; ++index)
            {
              num7 = numArray3[index];
              byte* numPtr7 = (byte*) &num7;
              numArray[index] = new byte[4];
              numArray[index][0] = *numPtr7;
              numArray[index][1] = numPtr7[1];
              numArray[index][2] = numPtr7[2];
              numArray[index][3] = numPtr7[3];
            }
            break;
        }
      }
      catch
      {
      }
      return numArray;
    }

    /// <summary>取得傳送區域內容</summary>
    /// <param name="indexblock">傳送區域Index</param>
    public ObjectData[] GetRagne(ObjectIndexBlock indexblock)
    {
      int index1 = 0;
      ObjectData[] objectDataArray = new ObjectData[indexblock.Length];
      for (int index2 = 0; index2 < indexblock.Length; ++index2)
      {
        for (int index3 = 0; index3 < this.Length; ++index3)
        {
          ObjectIndex objectIndex = indexblock.GetObjectIndex(index2);
          if (objectIndex.Equals(this.dataList[index3].ObjectIndex))
          {
            objectDataArray[index1] = this.dataList[index3];
            ++index1;
            break;
          }
        }
      }
      return objectDataArray;
    }

    public ObjectData Find(ushort index, ushort sbuIndex)
    {
      ObjectData objectData1 = ObjectData.Empty;
      ObjectData objectData2;
      foreach (ObjectData objectData3 in this.ObjectDataArray)
      {
        objectData2 = objectData3;
        if ((int) objectData2.Index == (int) index && (int) objectData2.Subindex == (int) sbuIndex)
        {
          objectData1 = objectData2;
          break;
        }
      }
      return objectData1;
    }
  }
}
