/*
 * Holds a CAN identifier as a 4-byte array, with the low byte at index 0 and the high byte at
 * index 1, and pairs an identifier with a payload array in CANData. Both are structs that keep
 * array references, so copies of a value share the same bytes.
 */
using System;

namespace WinDasControl.DasControler
{
    /// <summary>
    /// CAN34Bit ID
    /// </summary>
    public struct CANID
    {
        /// <summary>
        /// A default-initialised CANID has no constructor run, so this stays null and Low, High and
        /// Union then throw NullReferenceException.
        /// </summary>
        byte[] id;
        /// <summary>
        /// CAN Bus ID，因DAS使用內建2Byte-ID，所以此處使用2Byte-ID
        /// </summary>
        /// <param name="Low">封包低位</param>
        /// <param name="High">封包高位</param>
        public CANID(byte Low, byte High)
        {
            // Bytes 2 and 3 stay zero, so this constructor only ever sets 16 bits of the
            // identifier.
            id = new byte[4];
            id[0] = Low;
            id[1] = High;
        }
        /// <summary>
        /// 建立CAN ID
        /// </summary>
        /// <param name="ID"></param>
        public CANID(byte[] ID)
        {
            // Shorter input is zero-padded and longer input is cut to its first four bytes. A
            // 4-byte array is stored by reference, so writes through Low or High also change the
            // caller's array.
            if (ID.Length != 4)
            {
                id = new byte[4];
                Array.Copy(ID, 0, id, 0, Math.Min(ID.Length, 4));
            }
            else
            {
                id = ID;
            }

        }
        /// <summary>
        /// 空的CAN ID
        /// </summary>
        public static CANID Empty { get { return new CANID(0, 0); } }
        /// <summary>
        /// 封包低位
        /// </summary>
        public byte Low
        {
            get
            {
                return id[0];
            }
            set
            {
                id[0] = value;
            }
        }

        public byte High
        {
            get
            {
                return id[1];
            }
            set
            {
                id[1] = value;
            }
        }
        /// <summary>
        /// (int)intvalue = (4bytevalue)ID[0] | (2bytevalue)ID[1] << 8 | ID[2] << 16 | ID[3] << 24
        /// </summary>
        public unsafe string Union
        {
            get
            {
                int data = 0;
                // The bytes are written in memory order, so the int's value follows the host byte
                // order. On little-endian hosts, Low=0x34 and High=0x12 give "1234".
                byte* p = (byte*)(&data);
                *p = id[0];
                *(p + 1) = id[1];
                *(p + 2) = id[2];
                *(p + 3) = id[3];

                // X without a width drops leading zeros, so Empty yields "0".
                return string.Format("{0:X}", data);
            }
        }
    }
    /// <summary>
    /// CAN Bus ID and Data
    /// </summary>
    public struct CANData
    {
        private CANID id;
        private byte[] data;
        public CANData(CANID CANID, byte[] CANData)
        {
            id = CANID;
            data = CANData;
        }

        /// <summary>
        /// CANID
        /// </summary>
        public CANID ID
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// 封包資料
        /// </summary>
        public byte[] Data
        {
            get
            {
                return data;
            }
        }
    }
}
