/*
 * Carries received object dictionary entries to event handlers and writes entries to CANopen nodes
 * as SDO download requests. ObjectData entries are turned into 8-byte frames through
 * ObjectCommandToByte. OD_Write sends each frame to 0x600 plus the node ID and can wait for the
 * node's reply on 0x580 plus the node ID before it sends the next one.
 */
using System;
using System.Threading;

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
        // Builds a new block on each read, so adding to the returned block leaves this event's
        // array unchanged.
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
        byte[][] data = new byte[this.ODBlock.Length][];
        for (int block = 0; block < this.ODBlock.Length; ++block)
        {
          // Each Union is 8 bytes, so every row holds 7: the two index bytes, the subindex and
          // four data bytes, with the command byte at position 0 dropped.
          data[block] = new byte[this.ODBlock[block].Union.Length - 1];
          for (int index = 1; index < this.ODBlock[block].Union.Length; ++index)
            data[block][index - 1] = this.ODBlock[block].Union[index];
        }
        return data;
      }
    }
  }

  /// <summary>以SDO寫入ObjectDictionary的物件編輯器</summary>
  public class CANObjectEditor
  {
    /// <summary>等待節點回應的時間(ms)</summary>
    public const int AckTimeout = 1000;
    private CANopenPort port;

    /// <summary>初始化經由CANopenPort傳送SDO的物件編輯器</summary>
    public CANObjectEditor(CANopenPort Port) => this.port = Port;

    /// <summary>依OD Data Type取得寫入用的ObjectCommand</summary>
    public static ObjectCommand ObjectTypeToObjectCommand(ObjectDataType objectType)
    {
      // Only 8- and 16-bit types are listed here; every other type maps to the 32-bit write
      // command, and no type yields the 24-bit one.
      switch (objectType)
      {
        case ObjectDataType.SINT:
        case ObjectDataType.BYTE:
        case ObjectDataType.USINT:
        case ObjectDataType.BOOL:
          return ObjectCommand.ObjectWirte_8Bit;
        case ObjectDataType.INT:
        case ObjectDataType.WORD:
        case ObjectDataType.UINT:
          return ObjectCommand.ObjectWirte_16Bit;
        default:
          return ObjectCommand.ObjectWirte_32Bit;
      }
    }

    /// <summary>取得ObjectCommand的SDO Command Byte (CiA 301)</summary>
    public static byte ObjectCommandToByte(ObjectCommand command)
    {
      switch (command)
      {
        case ObjectCommand.ObjectRead: return 0x40;
        case ObjectCommand.Ack_ObjectRead_8Bit: return 0x4F;
        case ObjectCommand.Ack_ObjectRead_16Bit: return 0x4B;
        case ObjectCommand.Ack_ObjectRead_24Bit: return 0x47;
        case ObjectCommand.Ack_ObjectRead_32Bit: return 0x43;
        case ObjectCommand.ObjectWirte_8Bit: return 0x2F;
        case ObjectCommand.ObjectWirte_16Bit: return 0x2B;
        case ObjectCommand.ObjectWirte_24Bit: return 0x27;
        case ObjectCommand.ObjectWirte_32Bit: return 0x23;
        case ObjectCommand.Ack_ObjecteWrite: return 0x60;
        // Any command not listed, Ack_Error among them, yields 0x80, the SDO abort command
        // specifier.
        default: return 0x80;
      }
    }

    /// <summary>
    /// 將ObjectDataBlock逐筆寫入節點(0x600+NodeID)；WaitAck時等待節點(0x580+NodeID)回應，錯誤或逾時回傳false
    /// </summary>
    public bool OD_Write(ObjectDataBlock Block, bool WaitAck)
    {
      byte[] sent = null;
      uint answerID = 0;
      byte answer = 0;
      AutoResetEvent acked = new AutoResetEvent(false);
      // Accepts only a frame from the expected reply ID whose bytes 1 to 3, the index and
      // subindex, repeat those of the request in flight. It records the frame's command byte for
      // the loop to check.
      MessageEventHandler onReceive = (sender, e) =>
      {
        // Reads the shared reference once, so the null check and the comparisons all see the same
        // array.
        byte[] request = sent;
        if (request != null && e.ReceiveID == answerID && e.ReceiveLength >= 4 && e.ReceiveData[1] == request[1] && e.ReceiveData[2] == request[2] && e.ReceiveData[3] == request[3])
        {
          answer = e.ReceiveData[0];
          acked.Set();
        }
      };
      if (WaitAck)
      {
        this.port.ReceiveMessage_Start();
        // The handler is subscribed before anything is transmitted, so a reply that arrives right
        // after sending is not missed.
        this.port.MessageReceive += onReceive;
      }
      try
      {
        foreach (ObjectData objectData in Block.ObjectDataArray)
        {
          // For node 5 the request goes to 0x605, and only a reply from 0x585 is accepted.
          answerID = 0x580 + objectData.NodeID;
          sent = objectData.Union;
          // Clearing the signal before sending stops a late or repeated reply to the previous
          // entry from counting as this entry's acknowledgement.
          acked.Reset();
          this.port.TransmitMessage(0x600 + objectData.NodeID, sent);
          // Stops at the first entry that gets no reply within 1000 ms or is answered with
          // anything but 0x60, and later entries are not sent. Without WaitAck every entry is sent
          // and true is returned.
          if (WaitAck && (!acked.WaitOne(AckTimeout) || answer != ObjectCommandToByte(ObjectCommand.Ack_ObjecteWrite)))
            return false;
        }
        return true;
      }
      finally
      {
        // The handler is removed on every exit path, including an early false, so later frames
        // never reach the closed event.
        if (WaitAck)
          this.port.MessageReceive -= onReceive;
        acked.Close();
      }
    }
  }
}
