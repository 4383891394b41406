using System;
using System.Collections.Generic;

namespace CANopen
{
  /// <summary>
  /// The list is created on first Add, so default(ObjectIndexBlock) is usable. Copies made after
  /// that share one list; a copy made before the first Add does not.
  /// </summary>
  public struct ObjectIndexBlock
  {
    private List<ObjectIndex> indexList;

    /// <summary>加入一筆ObjectIndex類型資料至PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexHigh">Index High Byte</param>
    /// <param name="IndexLow">Index Low Byte</param>
    /// <param name="SubIndex">Sub Index</param>
    public void Add(uint NodeID, byte IndexHigh, byte IndexLow, byte SubIndex)
    {
      if (this.indexList == null)
        this.indexList = new List<ObjectIndex>();
      this.indexList.Add(new ObjectIndex(NodeID, IndexHigh, IndexLow, SubIndex));
    }

    /// <summary>加入一筆ObjectIndex類型資料至PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexHigh">Index High Byte</param>
    /// <param name="IndexLow">Index Low Byte</param>
    /// <param name="StartSubIndex">起始Sub Index</param>
    /// <param name="EndSubIndex">結束Sub Index</param>
    public void Add(
      uint NodeID,
      byte IndexHigh,
      byte IndexLow,
      byte StartSubIndex,
      byte EndSubIndex)
    {
      if (this.indexList == null)
        this.indexList = new List<ObjectIndex>();
      // Both ends are inclusive: Start 1 and End 3 add sub-indexes 1, 2 and 3. Nothing is added
      // when End is below Start.
      for (int index = 0; index < EndSubIndex - StartSubIndex + 1; ++index)
        this.indexList.Add(new ObjectIndex(NodeID, IndexHigh, IndexLow, (byte) (StartSubIndex + index)));
    }

    /// <summary>加入一筆ObjectIndex類型資料至PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexHigh">Index High Byte</param>
    /// <param name="IndexLow">Index Low Byte</param>
    /// <param name="SubIndexArray">Sub Index陣列列表</param>
    public void Add(uint NodeID, byte IndexHigh, byte IndexLow, byte[] SubIndexArray)
    {
      if (this.indexList == null)
        this.indexList = new List<ObjectIndex>();
      // A null SubIndexArray throws NullReferenceException.
      for (int index = 0; index < SubIndexArray.Length; ++index)
        this.indexList.Add(new ObjectIndex(NodeID, IndexHigh, IndexLow, SubIndexArray[index]));
    }

    /// <summary>加入一筆ObjectIndex類型資料至將PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index">Index</param>
    /// <param name="SubIndex">Sub Index</param>
    public void Add(uint NodeID, ushort Index, ushort SubIndex)
    {
      if (this.indexList == null)
        this.indexList = new List<ObjectIndex>();
      this.indexList.Add(new ObjectIndex(NodeID, Index, SubIndex));
    }

    /// <summary>加入一筆ObjectIndex類型資料至PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index">Index</param>
    /// <param name="StartSubIndex">起始Sub Index</param>
    /// <param name="EndSubIndex">結束Sub Index</param>
    public void Add(uint NodeID, ushort Index, ushort StartSubIndex, short EndSubIndex)
    {
      if (this.indexList == null)
        this.indexList = new List<ObjectIndex>();
      // The sub-index is cast to byte, which keeps only the low 8 bits, so 256 is added as 0.
      for (int index = 0; index < EndSubIndex - StartSubIndex + 1; ++index)
        this.indexList.Add(new ObjectIndex(NodeID, Index, (byte) (StartSubIndex + index)));
    }

    /// <summary>加入一筆ObjectIndex類型資料至PDO表</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index">Index</param>
    /// <param name="SubIndexArray">Sub Index陣列列表</param>
    public void Add(uint NodeID, ushort Index, ushort[] SubIndexArray)
    {
      if (this.indexList == null)
        this.indexList = new List<ObjectIndex>();
      for (int index = 0; index < SubIndexArray.Length; ++index)
        this.indexList.Add(new ObjectIndex(NodeID, Index, SubIndexArray[index]));
    }

    /// <summary>清除PDO 表</summary>
    public void Clear()
    {
      if (this.indexList != null)
        this.indexList.Clear();
      // The list is cleared before being dropped, so copies that share it also become empty. A
      // later Add starts a new list.
      this.indexList = null;
    }

    /// <summary>取得ObjectIndex類型PDO表資料</summary>
    public ObjectIndex[] ObjectIndex
    {
      get
      {
        // Each read returns a fresh array, so changes to it do not reach the block.
        return this.indexList == null ? new ObjectIndex[0] : this.indexList.ToArray();
      }
    }

    /// <summary>取得ObjectIndex類型PDO表陣列大小</summary>
    public int Length => this.indexList == null ? 0 : this.indexList.Count;

    /// <summary>取得單項PDO內容</summary>
    /// <param name="arrayIndex">陣列編號</param>
    public ObjectIndex GetObjectIndex(int arrayIndex) => this.indexList[arrayIndex];
  }
}
