/*
 * Bridges a serial-port CAN adapter to .NET events: TransmitMessage wraps an ID and up to eight
 * data bytes into a framed, checksummed packet, and incoming bytes are parsed back into
 * MessageReceive events. SerialPort's DataReceived callback copies bytes into ReceiveData and
 * raises the private SerialChekcsum event. PortOpen attaches one of two parsers to that event,
 * chosen by the CommunicationType given to the constructor. The parsers are byte-by-byte state
 * machines whose step, counters and partial frame live in fields, so a frame split across reads is
 * finished on a later callback. Optional node scanning counts frames per COB_ID, and a 500 ms
 * Windows Forms timer flags nodes that stay silent too long.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

namespace CANopen {
#region InnerClass

    /// <summary>
    /// Carries one frame's ID, payload length and payload to MessageReceive and MessageTransmitted
    /// handlers. The array is stored as passed, so for transmitted frames handlers see the caller's
    /// own TransmitData array.
    /// </summary>
    public class MessageEventArgs : EventArgs {
        public MessageEventArgs(UInt32 receiveID, Int32 receiveLength, byte[] receiveData) {
            this.id = receiveID;
            this.length = receiveLength;
            this.data = receiveData;
        }

        private byte[] data;
        private Int32 length;
        private UInt32 id;
        public Int32 ReceiveLength {
            get {
                return this.length;
            }
        }
        public byte[] ReceiveData {
            get {
                return this.data;
            }
        }
        public UInt32 ReceiveID {
            get {
                return this.id;
            }
        }   
    }

    /// <summary>
    /// Silence tracker for one scanned node: OnMessageReceived bumps ReceiveCount, and each timer
    /// tick compares it with PrevReceiveCount to grow or reset RpeatCount.
    /// </summary>
    public class NodeStatus {
        public NodeStatus(UInt32 COB_ID, UInt32 ErrorAlamCount) {
            this.alamCount = ErrorAlamCount;
            this.cobID = COB_ID;
        }

        private UInt32 alamCount = 0;
        private UInt32 cobID = 0;
        private UInt32 prevReceiveCount = 0;
        private UInt32 receiveCount = 0;
        private UInt32 repeatCount = 0;

        public UInt32 COB_ID {
            get {
                return this.cobID;
            }
        }

        public UInt32 PrevReceiveCount {
            set {
                this.prevReceiveCount = value;
            }
            get {
                return this.prevReceiveCount;
            }
        }

        public UInt32 ReceiveCount {
            set {
                this.receiveCount = value;
            }
            get {
                return this.receiveCount;
            }
        }

        public UInt32 RpeatCount {
            set {
                this.repeatCount = value;
            }
            get {
                return this.repeatCount;
            }
        }

        public UInt32 ErrorAlamCount {
            get {
                return this.alamCount;
            }
            set {
                this.alamCount = value;
            }
        }

        /// <summary>
        /// Becomes true once the node has been quiet for more ticks than the alarm count. With
        /// ErrorAlamCount 4 and a 500 ms tick, five quiet ticks in a row (about 2.5 s) are needed,
        /// and a single received frame clears it on the next tick.
        /// </summary>
        public bool isError {
            get {
                return this.RpeatCount > this.alamCount;
            }
        }
    }
    #endregion

    #region Delegate event handler

    /// <summary>
    /// Messgaes Event handler.
    /// </summary>
    public delegate void MessageEventHandler(object sender, MessageEventArgs e);

    public delegate void ODEventHandler(object sender, ODEventArgs e);

    public delegate void ObjectDataArrayDelegate(ObjectData[] data);

    public delegate void ObjectDataBlockDelegate(ObjectDataBlock data);

    public delegate void ObjectDataDelegate(ObjectData data);

    public delegate void PDOEventHandler(object sender, PDOEventArgs e);

    public delegate void ProgressEventHandelr(object sender, ProgressEventArgs e);

    #endregion

    #region Emum defines

    public enum NMTCommands {
        /// <summary>
        /// NMT Command Start RemoteNode
        /// </summary>
        NMTStart,
        /// <summary>
        /// NMT Command Stop RemoteNode
        /// </summary>
        NMTStop,
        /// <summary>
        /// NMT Command Go to Pre-Operational
        /// </summary>
        NMTPreOperational,
        /// <summary>
        /// NMT Command Reset Node
        /// </summary>
        NMTResetNode,
        /// <summary>
        /// NMT Command Reset Node Communiication
        /// </summary>
        NMTResetCommunication,
    }
    public enum ObjectCommand {
        /// <summary>
        /// Object Read
        /// </summary>
        ObjectRead,
        /// <summary>
        /// ACK Object Read 8Bit
        /// </summary>
        Ack_ObjectRead_8Bit,
        /// <summary>
        /// ACK Object Read 16Bit
        /// </summary>
        Ack_ObjectRead_16Bit,
        /// <summary>
        /// ACK Object Read 24Bit
        /// </summary>
        Ack_ObjectRead_24Bit,
        /// <summary>
        /// ACK Object Read 32Bit
        /// </summary>
        Ack_ObjectRead_32Bit,
        /// <summary>
        /// Object Write 8Bit
        /// </summary>
        ObjectWirte_8Bit,
        /// <summary>
        /// Object Write 16Bit
        /// </summary>
        ObjectWirte_16Bit,
        /// <summary>
        /// Object Write 24Bit
        /// </summary>
        ObjectWirte_24Bit,
        /// <summary>
        /// Object Write 32Bit
        /// </summary>
        ObjectWirte_32Bit,
        /// <summary>
        /// ACK ObjectWrite
        /// </summary>
        Ack_ObjecteWrite,
        /// <summary>
        /// ACK Error
        /// </summary>
        Ack_Error,
    }
    public enum EpecUints {
        Unit4G,
        Unit3000s,
        Unit4000s,
        Unit5000s,
    }
    public enum HeartState {
        Init           = 0,
        Pre_OP         = 1,
        Operational    = 2,
        Stoppend       = 3,
        Disconnect     = 4,
    }
    public enum ObjectDataType : int {
        SINT,
        INT,
        DINT,
        BYTE,
        WORD,
        DWORD,
        USINT,
        UINT,
        UDINT,
        REAL,
        STRING,
        BOOL,
    }
    public enum PrameterSave : int {
        AllPrameters,
        FlashAllPrameters,
        Flash1,
        Flash2,
        Flash3,
        Flash4,
        Flash5,
        Flash6,
        Flash7,
        Flash8,
        Flash9,
        Flash10,
    }
    public enum CommunicationType : int {
        CANopen = 0,
        Custom = 1,
    }

    #endregion

    #region  Main Class

    public class CANopenPort : IDisposable {

        public event MessageEventHandler MessageTransmitted;
        public event MessageEventHandler MessageReceive;
        /// <summary>
        /// The hook through which the active parser runs; PortOpen subscribes exactly one parser
        /// here and PortClose removes it.
        /// </summary>
        private event EventHandler SerialChekcsum;
        protected virtual void OnMessageTransmitted(MessageEventArgs e) {
            if (MessageTransmitted != null) {
                MessageTransmitted(this, e);
            }
        }
        /// <summary>
        /// Runs on the serial port's event thread, so handlers that touch controls must marshal to
        /// the UI thread. After notifying subscribers it credits the frame to the scanned node with
        /// the same COB_ID, if there is one.
        /// </summary>
        protected virtual void OnMessageReceived(MessageEventArgs e) {
            if (MessageReceive != null) {
                MessageReceive(this, e);
            }

            if (scanNodes != null && scanNodes.Count > 0 && scanNodes.Exists(x => x.COB_ID == e.ReceiveID)) {
                NodeStatus t = scanNodes.Find(x => x.COB_ID == e.ReceiveID);
                t.ReceiveCount += 1;
            }
        }
        protected virtual void OnSerialChekcsum(EventArgs e) {
            if (SerialChekcsum != null) {
                SerialChekcsum(this, e);
            }
        }

        /// <summary>
        /// 수신된 종료코드 갯수
        /// </summary>
        private int ReciveCnt = 0;
        /// <summary>
        /// 수신할 데이터 갯수
        /// </summary>
        private int DataCnt  = 0;
        /// <summary>
        /// 수신할 스텝
        /// </summary>
        private int CurrentStep = 0;
        /// <summary>
        /// Running checksum of the frame being parsed; as a byte it wraps modulo 256 on every
        /// addition.
        /// </summary>
        private byte CheckData = 0;
        /// <summary>
        /// Number of bytes placed in ReceiveData by the latest read; the parsers walk exactly this
        /// many.
        /// </summary>
        private Int32 ReceiveCount = 0;
        private System.Windows.Forms.Timer nodescanTimer;
        private List<NodeStatus> scanNodes;
        /// <summary>
        /// Only records the frame format; PortOpen must be called before anything can be sent or
        /// received.
        /// </summary>
        public CANopenPort(CommunicationType type) {
            this.commtype = type;
        }
        /// <summary>
        /// 생성자
        /// </summary>
        public CANopenPort(string PortName, CommunicationType type) {
            this.commtype = type;
            // Can throw if the port cannot be opened; PortOpen has already run PortClose before
            // rethrowing.
            PortOpen(PortName);
        }
        /// <summary>
        /// 기본 Dispose COM 클래스 강제 탈출
        /// </summary>
        public void Dispose() {
            // Closes the port first so no more data arrives while the scan timer and node list are
            // being torn down.
            PortClose();

            if (nodescanTimer != null) {
                nodescanTimer.Tick -= new EventHandler(nodescanTimer_Tick);
                nodescanTimer.Enabled = false;
                nodescanTimer.Dispose();
                nodescanTimer = null;
            }

            if (scanNodes != null) {
                scanNodes.Clear();
                scanNodes = null;
            }
        }

        private CommunicationType commtype;

        private SerialPort serialPort;

        /// <summary>
        /// Holds the frame currently being parsed; 17 bytes is the largest CANopen frame: start,
        /// flag, length, 12 bytes, checksum and end.
        /// </summary>
        private byte[] Checksumblock;
        private byte[] ReceiveData;

        /// <summary>
        /// Set by PortClose to make a running parse loop exit at its next byte; cleared again by
        /// every non-empty read.
        /// </summary>
        private bool CheckSumBreak;
        /// <summary>
        /// Gate shared by ReceiveMessage_Start/Stop and the scan methods; while false, incoming
        /// bytes stay unread in the port's input buffer.
        /// </summary>
        private bool ReceiveEnable;

        /// <summary>
        /// Count of complete frames accepted by the parsers, reset to 0 once it passes 100.
        /// </summary>
        public Int32 CheckSumCount { set; get; }


        public bool PortIsOpen {
            get {
                return serialPort != null && serialPort.IsOpen;
            }
        }
        public string PortName {
            get {
                if (serialPort != null) {
                    return serialPort.PortName;
                } else return "none";
            }
        }

        /// <summary>
        /// Returns the live list, which is null before the first ScanNode_Start and again after
        /// ScanNode_AllStop.
        /// </summary>
        public List<NodeStatus> Status {
            get {
                return scanNodes;
            }
        }

        /// <summary>
        /// CRCCheck;
        /// </summary>
        private byte CRCCheck(byte[] nSerialSend, int nCRCStart, int nCRCEnd) {
            // A plain additive checksum: bytes from nCRCStart to nCRCEnd inclusive are summed and
            // only the low 8 bits are kept, e.g. 0x84 + 0xFF = 0x183 gives 0x83.
            byte nSerialReturn = 0;											    // 보내는 문자의 시작과 끝부터 CRC체크를 시작
            int nAdd = 0;													    // 보내는 각 문자 Bit 합을 누적 시키고
            for (int i = nCRCStart; i < nCRCEnd + 1; i++)								// CRC 계산 문자수 만큼
                nAdd = nAdd + nSerialSend[i];									    // CRC 계산 문자수 차례대로 계산

            nSerialReturn = (byte)nAdd;											    // Bit Sum을 Byte로 변환

            return nSerialReturn;											    // CRC 계산값 Return
        }

        /// <summary>
        /// COM Port Open
        /// </summary>
        public void PortOpen(string PortName) {

            // Does nothing if a port object already exists, so switching ports needs PortClose
            // first. The buffers allocated here are released again in PortClose.
            if (serialPort == null) {
                CheckSumCount = 0;
                CheckSumBreak = false;
                Checksumblock = new byte[17];
                ReceiveData = new byte[40960];
                // Only the port name is configurable; the baud rate is fixed at 115200 and every
                // other setting keeps the SerialPort default.
                serialPort = new SerialPort(PortName, 115200);
                serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);

                switch (commtype) {
                    case CommunicationType.CANopen :
                        SerialChekcsum += new EventHandler(SerialCheckSum_CANopen);
                        break;
                    case CommunicationType.Custom :
                        SerialChekcsum += new EventHandler(SerialCheckSum_Custom);
                        break;
                }

                try {
                    if (!serialPort.IsOpen) serialPort.Open();
                } catch {
                    // Undoes the handler and buffer setup so a later PortOpen starts from scratch,
                    // then passes the original exception on.
                    PortClose();
                    throw;
                }
            }
        }
        /// <summary>
        /// COM Port Close
        /// </summary>
        public void PortClose() {
            try {
                if (serialPort != null) {
                    // Detaches the handler before closing so no further DataReceived callbacks
                    // arrive; DoEvents pumps pending window messages first.
                    serialPort.DataReceived -= new SerialDataReceivedEventHandler(serialPort_DataReceived);
                    System.Windows.Forms.Application.DoEvents();
                    serialPort.Close();
                    serialPort.Dispose();
                    serialPort = null;
                }

                // PortOpen leaves this flag false, so the first PortClose after an open detaches
                // the parser, and repeated calls do not detach it again.
                if (!CheckSumBreak) {
                    CheckSumBreak = true;

                    switch (commtype) {
                        case CommunicationType.CANopen: 
                            SerialChekcsum -= new EventHandler(SerialCheckSum_CANopen);
                            break;
                        case CommunicationType.Custom:
                            SerialChekcsum -= new EventHandler(SerialCheckSum_Custom);
                            break;
                    }



                }

                Checksumblock = null;
                ReceiveData = null;
            } catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        ///  Com Msg Event Handler
        /// </summary>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e) {
            try {
                // Bytes left unread while this is false are read together with the next bytes that
                // arrive after receiving is enabled.
                if (ReceiveEnable) {
                    SerialPort comPort = sender as SerialPort;
                    Int32 portBytesToRead = comPort.BytesToRead;
                    // A single read is capped at the 40960-byte buffer; any excess stays in the
                    // port for the next callback.
                    if (portBytesToRead > ReceiveData.Length) portBytesToRead = ReceiveData.Length;
                    ReceiveCount = comPort.Read(ReceiveData, 0, portBytesToRead);

                    if (ReceiveCount > 0) {
                        // Re-arms the parse loop, which PortClose stops by setting the flag,
                        // before running the parser synchronously on this thread.
                        CheckSumBreak = false;
                        OnSerialChekcsum(EventArgs.Empty);
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// CheckSum 
        /// </summary>
        private unsafe void SerialCheckSum_CANopen(object sender, EventArgs e) {
            // Expects 0xF0, flag 0x85, a length L of 1 to 12 that counts the 4 ID bytes plus
            // payload, L bytes, a checksum, then 0xE0. The checksum is the low byte of the sum of
            // the flag, L and the L bytes. For example, L = 12 gives a 4-byte COB_ID and 8 payload
            // bytes in a 17-byte frame.
            try {

                int en = 0;
                while (ReceiveCount > en) {
                    if (CheckSumBreak) {
                        break;
                    }
                    // CurrentStep, ReciveCnt, DataCnt and CheckData persist in fields between
                    // callbacks, so parsing resumes mid-frame when the next chunk arrives.
                    switch (CurrentStep) {
                        case 0:
                            // Bytes before a start marker are skipped, which resynchronises the
                            // parser after noise or a dropped frame.
                            if (ReceiveData[en] == 0xF0) { // start
                                ReciveCnt = 0;
                                Checksumblock[ReciveCnt++] = ReceiveData[en];
                                CurrentStep = 1;
                            }

                            break;
                        case 1:
                            if (ReceiveData[en] == 0x85) { //	CAN RECEIVING FLAG
                                Checksumblock[ReciveCnt++] = ReceiveData[en];
                                // Seeds the checksum with the flag byte, so step 0 needs no
                                // separate reset.
                                CheckData = ReceiveData[en];
                                CurrentStep = 2;
                            }
                            else {
                                // The mismatching byte is consumed here and is not re-checked as a
                                // possible new start marker.
                                CurrentStep = 0;
                            }
                            break;
                        case 2:
                            // The upper bound of 12 keeps the frame inside the 17-byte
                            // Checksumblock.
                            if (ReceiveData[en] > 0 && ReceiveData[en] < 13) { //	CAN DATA LENGHT
                                Checksumblock[ReciveCnt++] = ReceiveData[en];
                                CheckData += ReceiveData[en];
                                DataCnt = ReceiveData[en];
                                CurrentStep = 3;
                            }
                            else {
                                CurrentStep = 0;
                            }
                            break;
                        case 3:
                            // Consumes exactly L bytes, adding each one to the checksum.
                            CheckData += ReceiveData[en];
                            Checksumblock[ReciveCnt++] = ReceiveData[en];
                            DataCnt--;
                            if (DataCnt <= 0) {
                                CurrentStep = 4;
                            }
                            break;
                        case 4:
                            if ((CheckData & 0x00FF) == ReceiveData[en]) {
                                Checksumblock[ReciveCnt++] = ReceiveData[en];
                                CurrentStep = 5;
                            }
                            else {
                                CurrentStep = 0;
                            }
                            break;
                        case 5: //	 SUCCESS

                            // If the end marker is missing, the frame is dropped without an event;
                            // either way parsing returns to step 0.
                            if (ReceiveData[en] == 0xE0) {

                                Checksumblock[ReciveCnt] = ReceiveData[en];
                                // The payload length is L minus the 4 ID bytes.
                                int LenghtB = Checksumblock[2] - 4;
                                UInt32 COB_ID = 0;
                                // Copies bytes 3 to 6 into the ID's memory in order, using the
                                // same host byte order as the pointer store in
                                // TransmitMessage_CANopen.
                                byte* temp = (byte*)&COB_ID;
                                temp[0] = Checksumblock[3];
                                temp[1] = Checksumblock[4];
                                temp[2] = Checksumblock[5];
                                temp[3] = Checksumblock[6];
                                byte[] data = new byte[LenghtB];
                                for (int i = 7; i < LenghtB + 7; i++) {
                                    data[i - 7] = Checksumblock[i];
                                }
                                MessageEventArgs eventArgs = new MessageEventArgs(COB_ID, LenghtB, data);
                                OnMessageReceived(eventArgs);

                                CheckSumCount += 1;
                            }

                            // The count runs from 1 to 100 and is reset to 0 when it reaches 101.
                            if (CheckSumCount > 100) CheckSumCount = 0;
                            CurrentStep = 0;
                            break;
                    }







                    en++;
                }
            }
            catch {
            }
        }
        /// <summary>
        /// CheckSum 
        /// </summary>
        private unsafe void SerialCheckSum_Custom(object sender, EventArgs e) {
            // Fixed 13-byte frame: 0xF0, ten bytes (two ID bytes then eight payload bytes), the
            // low byte of the sum of those ten, and 0xE0. With no flag or length byte, any 0xF0
            // seen at step 0 starts a frame.
            try {

                int en = 0;
                while (ReceiveCount > en) {
                    if (CheckSumBreak) {
                        break;
                    }
                    switch (CurrentStep) {
                        case 0:
                            if (ReceiveData[en] == 0xF0) { //	CUSTOM RECEIVING FLAG
                                CheckData = 0;
                                // Ten bytes follow the start marker: two for the ID and eight for
                                // the payload.
                                DataCnt = 10;
                                ReciveCnt = 0;
                                Checksumblock[ReciveCnt++] = ReceiveData[en];
                                CurrentStep = 1;
                            }

                            break;
                        case 1:
                            CheckData += ReceiveData[en];
                            Checksumblock[ReciveCnt++] = ReceiveData[en];
                            DataCnt--;
                            if (DataCnt <= 0) {
                                CurrentStep = 2;
                            }
                            break;
                        case 2:
                            if ((CheckData & 0x00FF) == ReceiveData[en]) {
                                Checksumblock[ReciveCnt++] = ReceiveData[en];
                                CurrentStep = 3;
                                CheckData = 0;
                            }
                            else {
                                CurrentStep = 0;
                            }
                            break;
                        case 3: //	 SUCCESS
                            if (ReceiveData[en] == 0xE0) {

                                Checksumblock[ReciveCnt] = ReceiveData[en];
                                int LenghtB = 8;
                                uint COB_ID = 0;
                                byte* temp = (byte*)&COB_ID;
                                // Only two ID bytes are carried, so the upper half of COB_ID stays
                                // zero.
                                temp[0] = Checksumblock[1];
                                temp[1] = Checksumblock[2];
                                byte[] data = new byte[LenghtB];
                                for (int i = 3; i < LenghtB + 3; i++) {
                                    data[i - 3] = Checksumblock[i];
                                }
                                MessageEventArgs eventArgs = new MessageEventArgs(COB_ID, LenghtB, data);
                                OnMessageReceived(eventArgs);

                                CheckSumCount += 1;
                            }

                            if (CheckSumCount > 100) CheckSumCount = 0;
                            CurrentStep = 0;
                            break;
                    }
                    en++;
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Ticks on the UI thread every 500 ms while scanning is active.
        /// </summary>
        private void nodescanTimer_Tick(object sender, EventArgs e) {
 
            if (scanNodes.Count > 0) {
                for (int i = 0; i < scanNodes.Count; i++) {
 

                    // An unchanged count means no frame arrived from this node since the previous
                    // tick.
                    if (scanNodes[i].ReceiveCount == scanNodes[i].PrevReceiveCount) {
                        scanNodes[i].RpeatCount += 1;
                    }
                    else {
                        scanNodes[i].RpeatCount = 0;
                    }
                    scanNodes[i].PrevReceiveCount = scanNodes[i].ReceiveCount;

                }
            }
        }

        public void ReceiveMessage_Start() {
            ReceiveEnable = true;
        }
        public void ReceiveMessage_Stop() {
            ReceiveEnable = false;
        }
        /// <summary>
        /// Registering an ID that is already scanned keeps its original alarm count. The timer is
        /// created only once and serves every node.
        /// </summary>
        public void ScanNode_Start(UInt32 COB_ID, UInt32 ErrorAlamCount) {

            ReceiveEnable = true;
            if (scanNodes == null) {
                scanNodes = new List<NodeStatus>();
            }

            if (!scanNodes.Exists(x => x.COB_ID == COB_ID)) {
                scanNodes.Add(new NodeStatus(COB_ID, ErrorAlamCount));
            }

            if (nodescanTimer == null) {
                nodescanTimer = new System.Windows.Forms.Timer();
                nodescanTimer.Interval = 500;
                nodescanTimer.Tick += new EventHandler(nodescanTimer_Tick);
                nodescanTimer.Enabled = true;
            }
        }
        public void ScanNode_Stop(UInt32 COB_ID) {

            // Receiving is switched off only when no other node remains scanned, which also stops
            // MessageReceive delivery started by ReceiveMessage_Start.
            if (scanNodes == null || !scanNodes.Exists(x => x.COB_ID != COB_ID)) ReceiveEnable = false;
            if (scanNodes != null && scanNodes.Exists(x => x.COB_ID == COB_ID)) {
                scanNodes.Remove(scanNodes.Find(x => x.COB_ID == COB_ID));
                if (scanNodes.Count == 0) {
                    ScanNode_AllStop();
                }
            }
        }
        /// <summary>
        /// Also stops receiving for plain MessageReceive subscribers and leaves Status null.
        /// </summary>
        public void ScanNode_AllStop() {
            ReceiveEnable = false;
            if (nodescanTimer != null) {
                nodescanTimer.Enabled = false;
                nodescanTimer.Tick -= new EventHandler(nodescanTimer_Tick);
                nodescanTimer.Dispose();
                nodescanTimer = null;
            }

            if (scanNodes != null) {
                scanNodes.Clear();
                scanNodes = null;
            }
        }


        /// <summary>
        ///  Send Message
        /// </summary>
        private unsafe void TransmitMessage_CANopen(UInt32 TransmitID, byte[] TransmitData) {
            // Sends nothing and raises no event if the port is closed. Layout: 0xF0, 0x84, payload
            // length + 4, a 4-byte ID, data, checksum, 0xE0. For 8 data bytes: 17 bytes, buffer[2]
            // = 12, checksum over offsets 1 to 14 stored at 15, 0xE0 at 16.
            if (serialPort != null && serialPort.IsOpen) {
                byte[] buffer = new byte[TransmitData.Length + 9];
                buffer[0] = 0xF0;
                buffer[1] = 0x84;
                buffer[2] = (byte)(TransmitData.Length + 4);

                // Stores the 32-bit ID at offsets 3 to 6 in host byte order.
                fixed (byte* ptr = buffer) {
                    *(uint*)(ptr + 3) = TransmitID;
                }
                for (int i = 0; i < TransmitData.Length; i++) {
                    // Only the first eight data bytes are copied; for longer arrays the remaining
                    // slots before the checksum stay zero.
                    if (i > 7) break;
                    buffer[i + 7] = TransmitData[i];
                }
                buffer[buffer.Length - 2] = CRCCheck(buffer, 1, buffer.Length - 3);
                buffer[buffer.Length - 1] = 0xE0;

                serialPort.Write(buffer, 0, buffer.Length);

                MessageEventArgs TransmitMsg = new MessageEventArgs(TransmitID, TransmitData.Length, TransmitData);
                OnMessageTransmitted(TransmitMsg);
            }
        }
        /// <summary>
        /// Produces 0xF0, ID, data, checksum, 0xE0; with 8 data bytes this is the 13-byte frame
        /// that SerialCheckSum_Custom reads back.
        /// </summary>
        private unsafe void TransmitMessage_Custom(UInt32 TransmitID, byte[] TransmitData) {
            if (serialPort != null && serialPort.IsOpen) {
                byte[] buffer = new byte[TransmitData.Length + 5];

                buffer[0] = 0xF0;
                // The 4-byte store covers offsets 1 to 4, but data written from offset 3
                // overwrites the upper two. Only the two bytes at offsets 1 and 2 are left, as the
                // custom receiver expects.
                fixed (byte* ptr = buffer) {
                    *(uint*)(ptr + 1) = TransmitID;
                }
                
                for (int i = 0; i < TransmitData.Length; i++) {
                    if (i > 7) break;
                    buffer[i+3] = TransmitData[i];
                }
                
                buffer[buffer.Length - 2] = CRCCheck(buffer, 1, buffer.Length - 3);
                buffer[buffer.Length - 1] = 0xE0;
                //  transmit
                serialPort.Write(buffer, 0, buffer.Length);

                MessageEventArgs TransmitMsg = new MessageEventArgs(TransmitID, TransmitData.Length, TransmitData);
                OnMessageTransmitted(TransmitMsg);
            }
        }

        /// <summary>
        /// The frame format is the one chosen at construction; every other CommunicationType value
        /// sends nothing.
        /// </summary>
        public void TransmitMessage(UInt32 TransmitID, byte[] TransmitData) {
            switch (commtype) {
                case CommunicationType.CANopen :
                    TransmitMessage_CANopen(TransmitID, TransmitData);
                    break;
                case CommunicationType.Custom :
                    TransmitMessage_Custom(TransmitID, TransmitData);
                    break;
            }
        }
 
        /// <summary>
        /// Delay Function
        /// </summary>
        public void Delay(Int32 ms) {
            // Busy-waits without yielding, so the calling thread, and a form's message loop if it
            // is the UI thread, is blocked for the whole time. The TickCount subtraction stays
            // correct across its wraparound.
            Int32 endTick = Environment.TickCount;
            while ((Environment.TickCount - endTick) < ms) {
            }
        }

    }

    #endregion
}
