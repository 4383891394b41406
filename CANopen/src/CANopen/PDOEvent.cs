/*
 * Event arguments carrying the CAN ID and payload of a received PDO; the payload array is kept by
 * reference, and Length reads its size.
 */
using System;

namespace CANopen
{
  public class PDOEventArgs : EventArgs
  {
    private byte[] ReceiveData;
    private uint canid;

    /// <summary>收到的PDOState物件大小</summary>
    public int Length => this.ReceiveData.Length;

    /// <summary>收到PDO資料TYPE</summary>
    public byte[] DataBlock => this.ReceiveData;

    /// <summary>取得下位機CanID</summary>
    public uint CANID => this.canid;

    public PDOEventArgs(uint CanID, byte[] PDOData)
    {
      this.ReceiveData = PDOData;
      this.canid = CanID;
    }
  }
}
