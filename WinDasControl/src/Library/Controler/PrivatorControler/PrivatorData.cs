using System;
using WinDasControl.DasControler;

namespace WinDasControl.PrivatorControler
{
    /// <summary>
    /// Privator ObjectDictionary 資料
    /// </summary>
    public struct PrivatorData
    {
        private CANID id;
        private PrivatorIndex index;
        private byte objectCommand;
        private byte[] data;

        /// <summary>
        /// PrivatorData-Object
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="IndexHigh">OD Index主位</param>
        /// <param name="IndexLow">OD Index低位</param>
        /// <param name="SubIndex">OD Index副位</param>
        /// <param name="ObjectCommand">PrivatorObjectCommand</param>
        /// <param name="Data">Data陣列</param>
        public PrivatorData(CANID CANID, byte IndexHigh, byte IndexLow, byte SubIndex, byte ObjectCommand, byte[] Data)
        {
            id = CANID;
            index = new PrivatorIndex(IndexHigh, IndexLow, SubIndex);
            objectCommand = ObjectCommand;
            // The data is always held as exactly 4 bytes. Shorter input is zero-padded and longer
            // input is cut to its first 4 bytes. A null Data throws.
            if (Data.Length != 4)
            {
                data = new byte[4];
                Array.Copy(Data, 0, data, 0, Math.Min(Data.Length, 4));
            }
            else
            {
                // A 4-byte array is stored by reference, so later changes to it by the caller show
                // up here.
                data = Data;
            }
        }

        /// <summary>
        /// CAN Bus ID
        /// </summary>
        public CANID ID
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// OD Index主副位
        /// </summary>
        public PrivatorIndex PrivatorIndex
        {
            get
            {
                return index;
            }
        }

        /// <summary>
        /// PrivatorObjectCommand
        /// </summary>
        public byte ObjectCommand
        {
            get
            {
                return objectCommand;
            }
        }

        /// <summary>
        /// Data數值陣列
        /// </summary>
        public byte[] Data
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        /// 輸出8Byte封包(ObjectCommand+OD Index+Data)
        /// </summary>
        public byte[] Union
        {
            get
            {
                // Produces 8 bytes in this order: command, index low byte, index high byte,
                // subindex, then the 4 data bytes. The index low byte comes before the high byte.
                return new byte[] { objectCommand, index.IndexLow, index.IndexHigh, index.SubIndex, data[0], data[1], data[2], data[3] };
            }
        }
    }
}
