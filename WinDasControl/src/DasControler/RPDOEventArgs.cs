using System;

namespace WinDasControl.DasControler
{
    /// <summary>
    /// 接收到TPDO事件 Argument
    /// </summary>
    public class RPDOEventArgs : EventArgs
    {
        private byte[] receiveTPDO;
        private CANID receiveID;

        /// <summary>
        /// 接收到TPDO事件 Argument
        /// </summary>
        /// <param name="CANID">封包ID</param>
        /// <param name="receiveData">接收數值</param>
        public RPDOEventArgs(byte[] CANID, byte[] receiveData)
        {
            receiveTPDO = receiveData;
            // Only the first two bytes are used. An array shorter than two throws
            // IndexOutOfRangeException.
            receiveID = new CANID(CANID[0], CANID[1]);
        }

        /// <summary>
        /// 接收到TPDO事件 Argument
        /// </summary>
        /// <param name="CANID">封包ID</param>
        /// <param name="receiveData">接收數值</param>
        public RPDOEventArgs(CANID CANID, byte[] receiveData)
        {
            receiveTPDO = receiveData;
            receiveID = CANID;
        }

        /// <summary>
        /// 接收到TPDO事件 Argument
        /// </summary>
        /// <param name="data"></param>
        public RPDOEventArgs(CANData data)
        {
            // Both the data array and the ID come from the given object as they are, so a null
            // data throws here.
            receiveTPDO = data.Data;
            receiveID = data.ID;
        }

        /// <summary>
        /// 接收到得數值
        /// </summary>
        public byte[] ReceiveData
        {
            get
            {
                return receiveTPDO;
            }
        }

        /// <summary>
        /// 接收到的封包ID
        /// </summary>
        public CANID ReceiveCANID
        {
            get
            {
                return receiveID;
            }
        }
    }
}
