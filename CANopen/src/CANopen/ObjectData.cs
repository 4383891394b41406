/*
 * Represents one object dictionary entry for a node: index, subindex, data type, the SDO command
 * derived from that type and a 4-byte data buffer. Every constructor brings the data to exactly
 * four bytes, and Union lays the entry out as the 8-byte frame that CANObjectEditor.OD_Write
 * transmits. The typed getters read the same buffer back as integers or floats and return 0 when
 * it is null, as it is in the default value returned by Empty.
 */
using System;

namespace CANopen
{
  /// <summary>
  /// 傳送一筆標準ObjectDictionary 資料格式
  /// </summary>
  public struct ObjectData
  {
    private uint nodeid;
    private ushort index;
    private ushort subIndex;
    private ObjectDataType objectType;
    /// <summary>
    /// Set from the data type at construction; later changes to ObjectType do not update it, and
    /// only the ObjectCommand setter does.
    /// </summary>
    private ObjectCommand objectCommnand;
    private byte[] data;

    /// <summary>
    /// 初始化傳送與記錄一筆標準ObjectDictionary 資料格式
    /// </summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexHigh">Index High Byte</param>
    /// <param name="IndexLow">Index Low Byte</param>
    /// <param name="SubIndex">Sub Index</param>
    /// <param name="objectType">OD Data Type</param>
    /// <param name="Data">OD Buffer</param>
    public ObjectData(
      uint NodeID,
      byte IndexHigh,
      byte IndexLow,
      byte SubIndex,
      ObjectDataType objectType,
      byte[] Data)
    {
      this.nodeid = NodeID;
      // The low byte is passed first and the high byte second to build the 16-bit index.
      this.index = ObjectConvert.BytesToUInt16(new byte[2]
      {
        IndexLow,
        IndexHigh
      });
      this.subIndex = SubIndex;
      this.objectType = objectType;
      this.objectCommnand = CANObjectEditor.ObjectTypeToObjectCommand(objectType);
      // A buffer of any other length is copied into a new zero-padded 4-byte array, keeping at
      // most the first four bytes. An array of exactly four is kept by reference, so later changes
      // by the caller show here, and a null buffer throws.
      if (Data.Length != 4)
      {
        this.data = new byte[4];
        Array.Copy(Data, 0, this.data, 0, Math.Min(Data.Length, 4));
      }
      else
        this.data = Data;
    }

    /// <summary>
    /// 初始化傳送與記錄一筆標準ObjectDictionary 資料格式
    /// </summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexHigh">Index High Byte</param>
    /// <param name="IndexLow">Index Low Byte</param>
    /// <param name="SubIndex">Sub Index</param>
    /// <param name="objectType">OD Data Type</param>
    /// <param name="Data">OD int32 Data</param>
    public unsafe ObjectData(
      uint NodeID,
      byte IndexHigh,
      byte IndexLow,
      byte SubIndex,
      ObjectDataType objectType,
      int Data)
    {
      this.nodeid = NodeID;
      this.index = ObjectConvert.BytesToUInt16(new byte[2]
      {
        IndexLow,
        IndexHigh
      });
      this.subIndex = SubIndex;
      this.objectType = objectType;
      this.objectCommnand = CANObjectEditor.ObjectTypeToObjectCommand(objectType);
      this.data = new byte[4];
      // Copies the int's bytes in host memory order, least significant byte first on little-endian
      // machines.
      byte* p = (byte*) &Data;
      this.data[0] = p[0];
      this.data[1] = p[1];
      this.data[2] = p[2];
      this.data[3] = p[3];
    }

    /// <summary>
    /// 初始化傳送與記錄一筆標準ObjectDictionary 資料格式
    /// </summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexHigh">Index High Byte</param>
    /// <param name="IndexLow">Index Low Byte</param>
    /// <param name="SubIndex">Sub Index</param>
    /// <param name="objectType">OD Data Type</param>
    /// <param name="Data">OD float Data</param>
    public unsafe ObjectData(
      uint NodeID,
      byte IndexHigh,
      byte IndexLow,
      byte SubIndex,
      ObjectDataType objectType,
      float Data)
    {
      this.nodeid = NodeID;
      this.index = ObjectConvert.BytesToUInt16(new byte[2]
      {
        IndexLow,
        IndexHigh
      });
      this.subIndex = SubIndex;
      this.objectType = objectType;
      this.objectCommnand = CANObjectEditor.ObjectTypeToObjectCommand(objectType);
      this.data = new byte[4];
      // Stores the float's IEEE 754 bit pattern, not a converted integer.
      byte* p = (byte*) &Data;
      this.data[0] = p[0];
      this.data[1] = p[1];
      this.data[2] = p[2];
      this.data[3] = p[3];
    }

    /// <summary>
    /// 初始化傳送與記錄一筆標準ObjectDictionary 資料格式
    /// </summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index">Index</param>
    /// <param name="SubIndex">Sub Index</param>
    /// <param name="objectType">OD Data Type</param>
    /// <param name="Data">OD Buffer</param>
    public ObjectData(
      uint NodeID,
      ushort Index,
      ushort SubIndex,
      ObjectDataType objectType,
      byte[] Data)
    {
      this.nodeid = NodeID;
      this.index = Index;
      this.subIndex = SubIndex;
      this.objectType = objectType;
      this.objectCommnand = CANObjectEditor.ObjectTypeToObjectCommand(objectType);
      // Brings the buffer to four bytes by the same rule as the byte-index buffer constructor.
      if (Data.Length != 4)
      {
        this.data = new byte[4];
        Array.Copy(Data, 0, this.data, 0, Math.Min(Data.Length, 4));
      }
      else
        this.data = Data;
    }

    /// <summary>
    /// 初始化傳送與記錄一筆標準ObjectDictionary 資料格式
    /// </summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index">Index </param>
    /// <param name="SubIndex">Sub Index</param>
    /// <param name="objectType">OD Data Type</param>
    /// <param name="Data">OD int32 Data</param>
    public unsafe ObjectData(
      uint NodeID,
      ushort Index,
      ushort SubIndex,
      ObjectDataType objectType,
      int Data)
    {
      this.nodeid = NodeID;
      this.index = Index;
      this.subIndex = SubIndex;
      this.objectType = objectType;
      this.objectCommnand = CANObjectEditor.ObjectTypeToObjectCommand(objectType);
      this.data = new byte[4];
      byte* p = (byte*) &Data;
      this.data[0] = p[0];
      this.data[1] = p[1];
      this.data[2] = p[2];
      this.data[3] = p[3];
    }

    /// <summary>
    /// 初始化傳送與記錄一筆標準ObjectDictionary 資料格式
    /// </summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index">Index</param>
    /// <param name="SubIndex">Sub Index</param>
    /// <param name="objectType">OD Data Type</param>
    /// <param name="Data">OD float Data</param>
    public unsafe ObjectData(
      uint NodeID,
      ushort Index,
      ushort SubIndex,
      ObjectDataType objectType,
      float Data)
    {
      this.nodeid = NodeID;
      this.index = Index;
      this.subIndex = SubIndex;
      this.objectType = objectType;
      this.objectCommnand = CANObjectEditor.ObjectTypeToObjectCommand(objectType);
      this.data = new byte[4];
      byte* p = (byte*) &Data;
      this.data[0] = p[0];
      this.data[1] = p[1];
      this.data[2] = p[2];
      this.data[3] = p[3];
    }

    /// <summary>取得原始NodeID</summary>
    public uint NodeID
    {
      // The setters assign without any check.
      get => this.nodeid;
      set => this.nodeid = value;
    }

    /// <summary>取得原始Index</summary>
    public ushort Index
    {
      get => this.index;
      set => this.index = value;
    }

    /// <summary>取得原始Subindex</summary>
    public ushort Subindex
    {
      get => this.subIndex;
      set => this.subIndex = value;
    }

    /// <summary>取得原始ObjectType</summary>
    public ObjectDataType ObjectType
    {
      get => this.objectType;
      set => this.objectType = value;
    }

    /// <summary>取得原始ObjectCommnand</summary>
    public ObjectCommand ObjectCommand
    {
      get => this.objectCommnand;
      set => this.objectCommnand = value;
    }

    /// <summary>取得原始Data</summary>
    public byte[] Data
    {
      // Returns the stored array itself, so writing into it changes this entry and any copy of the
      // struct that shares the array.
      get => this.data;
      set
      {
        // Same rule as the constructors: only a 4-byte array is stored as given, any other length
        // becomes a padded or truncated copy, and null throws.
        if (value.Length != 4)
        {
          this.data = new byte[4];
          for (int index = 0; index < 4 && index < value.Length; ++index)
            this.data[index] = value[index];
        }
        else
          this.data = value;
      }
    }

    /// <summary>
    /// 取得聯集資料格式ObjectCommand +Index+Subindex+data
    /// </summary>
    public byte[] Union => new byte[8]
    {
      CANObjectEditor.ObjectCommandToByte(this.objectCommnand),
      ObjectConvert.UInt16ToBytes(this.index)[0],
      ObjectConvert.UInt16ToBytes(this.index)[1],
      (byte) this.subIndex,
      this.data[0],
      this.data[1],
      this.data[2],
      this.data[3]
    };

    /// <summary>取得原始物件Index</summary>
    public ObjectIndex ObjectIndex => new ObjectIndex(this.nodeid, this.index, this.subIndex);

    /// <summary>是否Error</summary>
    public bool isError => this.objectCommnand == ObjectCommand.Ack_Error;

    /// <summary>是否空資料</summary>
    public bool isEmpty => this.nodeid == 0 && this.index == 0 && this.subIndex == 0 || this.data == null;

    /// <summary>取得一筆空資料</summary>
    public static ObjectData Empty => new ObjectData();

    /// <summary>比較Index內容</summary>
    /// <param name="ObjectData">另一個傳送與記錄一筆標準ObjectDictionary 資料格式</param>
    public bool EqualsIndex(ObjectData ObjectData)
    {
      // The node ID is not compared, so entries for different nodes with the same index and
      // subindex count as equal.
      return this.Index == ObjectData.Index && ObjectData.Subindex == this.Subindex;
    }

    /// <summary>
    /// 比較是否相符合，基本上兩筆ObjectData的Index No和Sub No不能有任何不同；只是比較Data的內容可以不同
    /// </summary>
    /// <param name="ObjectData">另一個傳送與記錄一筆標準ObjectDictionary 資料格式</param>
    public bool Equals(ObjectData ObjectData)
    {
      // Compares index and subindex first, then the data bytes; node ID, type and command are
      // ignored. Two null buffers count as equal, and one null buffer as unequal.
      byte[] dataBytes = ObjectData.GetDataBytes();
      if (!this.EqualsIndex(ObjectData))
        return false;
      if (dataBytes == null || this.data == null)
        return dataBytes == this.data;
      if (dataBytes.Length != this.data.Length)
        return false;
      bool same = true;
      for (int index = 0; index < this.data.Length; ++index)
      {
        if (dataBytes[index] != this.data[index])
        {
          same = false;
          break;
        }
      }
      return same;
    }

    /// <summary>
    /// Returns 0 when the buffer is null; otherwise it reads all four bytes as a signed int, so FF
    /// FF FF FF gives -1.
    /// </summary>
    public unsafe int GetDataToInt32()
    {
      int value = 0;
      if (this.data == null)
        return value;
      // Overwrites the int's four bytes with the buffer in host order, so on a little-endian
      // machine the data 01 00 00 00 gives 1.
      byte* p = (byte*) &value;
      p[0] = this.data[0];
      p[1] = this.data[1];
      p[2] = this.data[2];
      p[3] = this.data[3];
      return value;
    }

    /// <summary>
    /// 取得傳一個UInt32整數內容，若沒資料回傳0
    /// </summary>
    public unsafe uint GetDataToUInt32()
    {
      // Reads the same four bytes as GetDataToInt32 but unsigned, so FF FF FF FF gives 4294967295.
      uint value = 0;
      if (this.data == null)
        return value;
      byte* p = (byte*) &value;
      p[0] = this.data[0];
      p[1] = this.data[1];
      p[2] = this.data[2];
      p[3] = this.data[3];
      return value;
    }

    public unsafe short GetDataToInt16()
    {
      short value = 0;
      if (this.data == null)
        return value;
      // Only the first two bytes are read, and bytes 2 and 3 are ignored.
      byte* p = (byte*) &value;
      p[0] = this.data[0];
      p[1] = this.data[1];
      return value;
    }
    
    /// <summary>
    /// 取得傳一個UInt16整數內容，若沒資料回傳0
    /// </summary>
    public unsafe ushort GetDataToUInt16()
    {
      ushort value = 0;
      if (this.data == null)
        return value;
      byte* p = (byte*) &value;
      p[0] = this.data[0];
      p[1] = this.data[1];
      return value;
    }

    /// <summary>
    /// 取得傳一個Single浮點值內容，若沒資料回傳0
    /// </summary>
    public unsafe float GetDataToSingle()
    {
      float value = 0.0f;
      if (this.data == null)
        return value;
      byte* p = (byte*) &value;
      p[0] = this.data[0];
      p[1] = this.data[1];
      p[2] = this.data[2];
      p[3] = this.data[3];
      return value;
    }

    public unsafe double GetDataToDouble()
    {
      // The bytes are read as a single-precision float and then widened to double, so the
      // precision is that of a float.
      float value = 0.0f;
      if (this.data == null)
        return value;
      byte* p = (byte*) &value;
      p[0] = this.data[0];
      p[1] = this.data[1];
      p[2] = this.data[2];
      p[3] = this.data[3];
      return value;
    }

    /// <summary>
    /// 取得傳一個byte內容，若沒資料回傳0
    /// </summary>
    public byte GetDataToByte() => (byte) this.GetDataToInt32();

    /// <summary>取得原始傳送資料byte內容，若沒資料回傳null</summary>
    public byte[] GetDataBytes() => this.data;
  }
}
