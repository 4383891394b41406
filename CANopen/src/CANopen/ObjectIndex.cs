using System;

namespace CANopen
{
  /// <summary>ObjectDictionary Index Data</summary>
  public struct ObjectIndex
  {
    /// <summary>
    /// All three fields take part in Equals.
    /// </summary>
    private uint nodeid;
    private ushort index;
    private ushort subIndex;

    /// <summary>初始化一筆ObjectDictionary Index資料</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="IndexHigh">Index High Byte</param>
    /// <param name="IndexLow">Index Low Byte</param>
    /// <param name="SubIndex">Sub Index</param>
    public ObjectIndex(uint NodeID, byte IndexHigh, byte IndexLow, byte SubIndex)
    {
      this.nodeid = NodeID;
      // Low byte first, matching ObjectData.
      this.index = ObjectConvert.BytesToUInt16(new byte[2]
      {
        IndexLow,
        IndexHigh
      });
      this.subIndex = SubIndex;
    }

    /// <summary>初始化一筆ObjectDictionary Index資料</summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index">Index</param>
    /// <param name="SubIndex">Sub Index</param>
    public ObjectIndex(uint NodeID, ushort Index, ushort SubIndex)
    {
      this.nodeid = NodeID;
      this.index = Index;
      this.subIndex = SubIndex;
    }

    /// <summary>取得原始NodeID</summary>
    public uint NodeID
    {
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

    /// <summary>比較是否相符合</summary>
    /// <param name="ObjectIndex">ObjectIndex</param>
    public bool Equals(ObjectIndex ObjectIndex)
    {
      // Unlike ObjectData.EqualsIndex, the node ID must match as well.
      return this.nodeid == ObjectIndex.NodeID && this.index == ObjectIndex.index && this.subIndex == ObjectIndex.subIndex;
    }
  }
}
