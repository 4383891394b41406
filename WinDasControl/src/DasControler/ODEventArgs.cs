/*
 * Carries object-dictionary values received in an event, stored as 7-byte blocks of index plus
 * value, and turns them back into DasData on request. When built from DasData, only the Union
 * layout is kept, so the ID and DataType are lost; ReceiveDasData fills in the same fixed ID and a
 * zero DataType for every entry.
 */
using System;

namespace WinDasControl.DasControler
{
    /// <summary>
    /// 接收數值事件 Argument
    /// </summary>
    public class ODEventArgs : EventArgs
    {
        /// <summary>
        /// Each inner array needs at least 7 bytes for ReceiveDasData to work. The byte[][]
        /// constructor stores the caller's arrays as given.
        /// </summary>
        private byte[][] receiveOD;

        /// <summary>
        /// 接收數值事件 Argument
        /// </summary>
        /// <param name="receiveData">接收陣列</param>
        public ODEventArgs(byte[][] receiveData)
        {
            receiveOD = receiveData;
        }

        /// <summary>
        /// 接收數值事件 Argument
        /// </summary>
        /// <param name="receiveData">接收物件陣列</param>
        public ODEventArgs(DasData[] receiveData)
        {
            receiveOD = new byte[receiveData.Length][];
            for (int i = 0; i < receiveData.Length; i++)
            {
                receiveOD[i] = receiveData[i].Union;
            }
        }

        /// <summary>
        /// 接收到的數值
        /// </summary>
        public DasData[] ReceiveDasData
        {
            get
            {
                // Builds new DasData values on every read, so edits to the returned entries are
                // not kept.
                DasData[] returnData = new DasData[receiveOD.Length];
                for (int i = 0; i < receiveOD.Length; i++)
                {
                    returnData[i] = new DasData();
                    // Every entry gets the same fixed ID as ReceiveCANID, not the ID of the
                    // DasData originally passed in.
                    returnData[i].ID = new CANID(130, 5);
                    returnData[i].DataType = 0x00;
                    // Reads back the Union layout: bytes 0 to 2 are index low, index high and
                    // subindex, and bytes 3 to 6 are the value.
                    returnData[i].IndexLow = receiveOD[i][0];
                    returnData[i].IndexHigh = receiveOD[i][1];
                    returnData[i].Subindex = receiveOD[i][2];
                    returnData[i].Data = new byte[] { receiveOD[i][3], receiveOD[i][4], receiveOD[i][5], receiveOD[i][6] };
                }
                return returnData;
            }
        }

        /// <summary>
        /// 接收到的數值
        /// </summary>
        public byte[][] ReceiveOD { get { return receiveOD; } }

        /// <summary>
        /// 接收到的封包ID
        /// </summary>
        public CANID ReceiveCANID { get { return new CANID(130, 5); } }
    }
}
