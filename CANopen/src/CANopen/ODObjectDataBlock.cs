/*
 * Collects ObjectData entries in a list created on first use and converts caller values into
 * 4-byte data buffers paired with subindexes. It reads the entries back as arrays, raw data or
 * 8-byte SDO frames, and can look them up. Each Add overload creates the list if needed, converts
 * its value through ConvertByte and appends one entry per value until either the values or the
 * subindexes run out. CANObjectEditor.OD_Write and CalibrationRange use the finished block, and
 * GetRagne and Find search it. The block is a struct holding a list reference, so copies made
 * after the first Add share one list, while a copy made before it has none.
 */
using System;
using System.Collections.Generic;

namespace CANopen
{
  /// <summary>ObjectData List Data Type</summary>
  public struct ObjectDataBlock
  {
    /// <summary>
    /// Null until the first Add and again after Clear; every reader treats null as empty.
    /// </summary>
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
      // Only the first converted buffer is used. A null Value throws from GetType, and an
      // unsupported type gives an empty result, so indexing element 0 throws.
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
      byte[][] values = this.ConvertByte(ValueArray);
      // Stops at whichever ends first, the values or the subindex range. Start 1 and End 3 with
      // five values add subindexes 1, 2 and 3; an End below Start adds nothing.
      for (int index = 0; index < values.Length && StartSubIndex + index <= EndSubIndex; ++index)
        this.dataList.Add(new ObjectData(NodeID, IndexHigh, IndexLow, (byte) (StartSubIndex + index), ObjectType, values[index]));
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
      byte[][] values = this.ConvertByte(ValueArray);
      // Pairs subindexes with values by position and drops whatever is left over in the longer
      // array.
      for (int index = 0; index < SubIndex.Length && index < values.Length; ++index)
        this.dataList.Add(new ObjectData(NodeID, IndexHigh, IndexLow, SubIndex[index], ObjectType, values[index]));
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
      // Longer arrays keep only their first four bytes. Shorter ones are zero-padded to four by
      // the ObjectData constructor, and an array of exactly four is kept by reference.
      if (Value.Length > 4)
      {
        byte[] buffer = new byte[4];
        Array.Copy(Value, 0, buffer, 0, buffer.Length);
        this.dataList.Add(new ObjectData(NodeID, IndexHigh, IndexLow, SubIndex, ObjectType, buffer));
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
      byte[][] values = this.ConvertByte(ValueArray);
      // Pairs values the same way as the byte-index range overload, but the subindex is a ushort,
      // so the range is not limited to 255.
      for (int index = 0; index < values.Length; ++index)
      {
        if (StartSubIndex + index > EndSubIndex)
          break;
        this.dataList.Add(new ObjectData(NodeID, Index, (ushort) (StartSubIndex + index), ObjectType, values[index]));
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
      byte[][] values = this.ConvertByte(ValueArray);
      for (int index = 0; index < SubIndex.Length; ++index)
      {
        // Stops once the values are used up, so extra subindexes get no entry.
        if (index >= values.Length)
          break;
        this.dataList.Add(new ObjectData(NodeID, Index, SubIndex[index], ObjectType, values[index]));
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
        byte[] buffer = new byte[4];
        Array.Copy(Value, 0, buffer, 0, buffer.Length);
        this.dataList.Add(new ObjectData(NodeID, Index, SubIndex, ObjectType, buffer));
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
      // Index and subindex come from each ObjectIndexBlock entry by position, but every entry gets
      // the NodeID argument, not the entry's own node ID.
      byte[][] values = this.ConvertByte(ValueArray);
      ObjectIndex[] objectIndex = IndexBlock.ObjectIndex;
      for (int index = 0; index < values.Length && index < objectIndex.Length; ++index)
        this.dataList.Add(new ObjectData(NodeID, objectIndex[index].Index, objectIndex[index].Subindex, ObjectType, values[index]));
    }

    /// <summary>Add ObjectData</summary>
    /// <param name="Value">ObjectData</param>
    public void Add(ObjectData Value)
    {
      if (this.dataList == null)
        this.dataList = new List<ObjectData>();
      // The entry is appended as given, with no check on its data length.
      this.dataList.Add(Value);
    }

    /// <summary>清除物件</summary>
    public void Clear()
    {
      // Emptying the list before dropping it also empties any copy of this struct that shares the
      // list.
      if (this.dataList != null)
        this.dataList.Clear();
      this.dataList = null;
    }

    /// <summary>取得ObjectData列表類型內容</summary>
    public ObjectData[] ObjectDataArray
    {
      get
      {
        // ToArray returns a new array each time; the ObjectData values are copies, but their data
        // arrays are the same objects.
        return this.dataList == null ? new ObjectData[0] : this.dataList.ToArray();
      }
    }

    /// <summary>取得ObjectData陣列大小</summary>
    public int Length => this.dataList == null ? 0 : this.dataList.Count;

    public byte[][] Data
    {
      get
      {
        // Returns each entry's 4-byte buffer itself, not a copy.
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
        // Each row is a new 8-byte frame built by ObjectData.Union.
        ObjectData[] objectDataArray = this.ObjectDataArray;
        byte[][] union = new byte[objectDataArray.Length][];
        for (int index = 0; index < union.Length; ++index)
          union[index] = objectDataArray[index].Union;
        return union;
      }
    }

    /// <summary>
    /// Chooses a case by the short name of the runtime type and copies each number's bytes through
    /// a pointer in host memory order, least significant byte first on little-endian machines.
    /// Every numeric result is a 4-byte buffer, and an unrecognized type returns an empty array.
    /// </summary>
    private unsafe byte[][] ConvertByte(object objdata)
    {
      byte[][] values = new byte[0][];
      // GetType runs outside the try, so a null argument throws to the caller.
      Type type = objdata.GetType();
      try
      {
        switch (type.Name)
        {
          case "Byte[]":
            values = new byte[1][];
            // The caller's array is stored, not copied.
            values[0] = (byte[]) objdata;
            break;
          case "Byte[][]":
            values = (byte[][]) objdata;
            break;
          case "Byte":
            values = new byte[1][];
            values[0] = new byte[4];
            // A byte fills position 0, and the other three stay 0.
            values[0][0] = (byte) objdata;
            break;
          case "Int16":
            short int16 = (short) objdata;
            byte* p = (byte*) &int16;
            values = new byte[1][];
            values[0] = new byte[4];
            // Only two bytes are copied, so on a little-endian host -1 becomes FF FF 00 00.
            values[0][0] = p[0];
            values[0][1] = p[1];
            break;
          case "UInt16":
            ushort uint16 = (ushort) objdata;
            p = (byte*) &uint16;
            values = new byte[1][];
            values[0] = new byte[4];
            values[0][0] = p[0];
            values[0][1] = p[1];
            break;
          case "Int32":
            int int32 = (int) objdata;
            p = (byte*) &int32;
            values = new byte[1][];
            values[0] = new byte[4];
            values[0][0] = p[0];
            values[0][1] = p[1];
            values[0][2] = p[2];
            values[0][3] = p[3];
            break;
          case "Single":
            // The float's IEEE 754 bit pattern is copied unchanged.
            float single = (float) objdata;
            p = (byte*) &single;
            values = new byte[1][];
            values[0] = new byte[4];
            values[0][0] = p[0];
            values[0][1] = p[1];
            values[0][2] = p[2];
            values[0][3] = p[3];
            break;
          case "Int16[]":
            int int16Item = 0;
            short[] int16Array = (short[]) objdata;
            values = new byte[int16Array.Length][];
            for (int index = 0; index < int16Array.Length; ++index)
            {
              // Each Int16 item is widened to int before copying, so all four bytes are filled and
              // a negative value sign-extends: -1 becomes FF FF FF FF, unlike a single Int16.
              int16Item = int16Array[index];
              p = (byte*) &int16Item;
              values[index] = new byte[4];
              values[index][0] = p[0];
              values[index][1] = p[1];
              values[index][2] = p[2];
              values[index][3] = p[3];
            }
            break;
          case "Int32[]":
            int int32Item = 0;
            int[] int32Array = (int[]) objdata;
            values = new byte[int32Array.Length][];
            for (int index = 0; index < int32Array.Length; ++index)
            {
              int32Item = int32Array[index];
              p = (byte*) &int32Item;
              values[index] = new byte[4];
              values[index][0] = p[0];
              values[index][1] = p[1];
              values[index][2] = p[2];
              values[index][3] = p[3];
            }
            break;
          case "Single[]":
            float singleItem = 0.0f;
            float[] singleArray = (float[]) objdata;
            values = new byte[singleArray.Length][];
            for (int index = 0; index < singleArray.Length; ++index)
            {
              singleItem = singleArray[index];
              p = (byte*) &singleItem;
              values[index] = new byte[4];
              values[index][0] = p[0];
              values[index][1] = p[1];
              values[index][2] = p[2];
              values[index][3] = p[3];
            }
            break;
        }
      }
      catch
      {
      }
      return values;
    }

    /// <summary>取得傳送區域內容</summary>
    /// <param name="indexblock">傳送區域Index</param>
    public ObjectData[] GetRagne(ObjectIndexBlock indexblock)
    {
      int found = 0;
      // The result has one slot per requested index. Matches are packed from the front in request
      // order, so unmatched requests leave default entries at the end.
      ObjectData[] objectDataArray = new ObjectData[indexblock.Length];
      for (int blockIndex = 0; blockIndex < indexblock.Length; ++blockIndex)
      {
        for (int dataIndex = 0; dataIndex < this.Length; ++dataIndex)
        {
          ObjectIndex objectIndex = indexblock.GetObjectIndex(blockIndex);
          // Matching compares node ID, index and subindex, and only the first matching entry is
          // taken for each request.
          if (objectIndex.Equals(this.dataList[dataIndex].ObjectIndex))
          {
            objectDataArray[found] = this.dataList[dataIndex];
            ++found;
            break;
          }
        }
      }
      return objectDataArray;
    }

    /// <summary>
    /// Searches by index and subindex only, ignoring the node ID, and returns the first match or
    /// ObjectData.Empty, whose isEmpty is true.
    /// </summary>
    public ObjectData Find(ushort index, ushort sbuIndex)
    {
      ObjectData found = ObjectData.Empty;
      foreach (ObjectData objectData in this.ObjectDataArray)
      {
        if (objectData.Index == index && objectData.Subindex == sbuIndex)
        {
          found = objectData;
          break;
        }
      }
      return found;
    }
  }
}
