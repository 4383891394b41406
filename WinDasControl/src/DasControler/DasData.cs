/*
 * Builds object-dictionary entries, each addressed by index high, index low and subindex with a
 * 4-byte value. These entries are packed either into a 7-byte index-plus-value block or into a
 * 13-byte framed serial message with a checksum. Values enter as raw bytes or as an int or float
 * whose in-memory bytes are copied, and the GetDataTo methods read those bytes back the same way.
 * DasIndex and DasIndexBlock describe sets of addresses; DasDataBlock pairs addresses with values
 * converted by ConvertByte, one entry per value, and returns the collected entries as arrays or
 * packed blocks. All of these are structs whose list and array fields are references, so copies
 * share them.
 */
using System;

namespace WinDasControl.DasControler
{
    /// <summary>
    /// DAS資料輸出型態
    /// </summary>
    public struct DasData
    {
        private byte indexLow, indexHigh, subindex;
        private byte dataType;
        /// <summary>
        /// Union, SerialUnion, GetDataToInt32 and GetDataToSingle read indices 0 to 3, so at least
        /// four bytes are expected. The constructors ensure this, but the Data setter stores
        /// whatever it is given.
        /// </summary>
        private byte[] data;
        private CANID id;

        /// <summary>
        /// DasData-Object
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="IndexHigh">OD Index主位</param>
        /// <param name="IndexLow">OD Index低位</param>
        /// <param name="SubIndex">OD Index副位</param>
        /// <param name="DataType">Data類別(SDO)</param>
        /// <param name="Data">Data陣列</param>
        public DasData(CANID CANID, byte IndexHigh, byte IndexLow, byte SubIndex, byte DataType, byte[] Data)
        {
            id = CANID;
            indexHigh = IndexHigh;
            indexLow = IndexLow;
            subindex = SubIndex;
            dataType = DataType;
            data = Data;
            // Normalises the value to 4 bytes: {0x01,0x02} becomes {0x01,0x02,0x00,0x00}, and a
            // six-byte array keeps only its first four bytes. Exactly four bytes are stored by
            // reference and shared with the caller. A null Data throws on Length.
            if (Data.Length != 4)
            {
                data = new byte[4];
                Array.Copy(Data, 0, data, 0, Math.Min(Data.Length, 4));
            }
            else
            {
                data = Data;
            }
        }

        /// <summary>
        /// DasData-Object
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="IndexHigh">OD Index主位</param>
        /// <param name="IndexLow">OD Index低位</param>
        /// <param name="SubIndex">OD Index副位</param>
        /// <param name="DataType">Data類別(SDO)</param>
        /// <param name="Data">Data</param>
        public unsafe DasData(CANID CANID, byte IndexHigh, byte IndexLow, byte SubIndex, byte DataType, int Data)
        {
            id = CANID;
            indexHigh = IndexHigh;
            indexLow = IndexLow;
            subindex = SubIndex;
            dataType = DataType;
            data = new byte[4];
            // Copies the int's in-memory bytes, so their order follows the host. On little-endian
            // hosts 0x01020304 becomes {0x04,0x03,0x02,0x01}, and GetDataToInt32 reverses this.
            byte* p = (byte*)(&Data);
            data[0] = *p;
            data[1] = *(p + 1);
            data[2] = *(p + 2);
            data[3] = *(p + 3);
        }

        /// <summary>
        /// DasData-Object
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="IndexHigh">OD Index主位</param>
        /// <param name="IndexLow">OD Index低位</param>
        /// <param name="SubIndex">OD Index副位</param>
        /// <param name="DataType">Data類別(SDO)</param>
        /// <param name="Data">Data</param>
        public unsafe DasData(CANID CANID, byte IndexHigh, byte IndexLow, byte SubIndex, byte DataType, float Data)
        {
            id = CANID;
            indexHigh = IndexHigh;
            indexLow = IndexLow;
            subindex = SubIndex;
            dataType = DataType;
            data = new byte[4];
            // Stores the float's IEEE 754 bit pattern, not a rounded integer, so GetDataToSingle
            // restores the exact value. On little-endian hosts 1.0f becomes {0x00,0x00,0x80,0x3F}.
            byte* p = (byte*)(&Data);
            data[0] = *p;
            data[1] = *(p + 1);
            data[2] = *(p + 2);
            data[3] = *(p + 3);
        }

        /// <summary>
        /// DasData-Object
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="Dasindex">OD Index主副位</param>
        /// <param name="DataType">Data類別(SDO)</param>
        /// <param name="Data">Data陣列</param>
        public DasData(CANID CANID, DasIndex Dasindex, byte DataType, byte[] Data)
        {
            id = CANID;
            indexHigh = Dasindex.IndexHigh;
            indexLow = Dasindex.IndexLow;
            subindex = Dasindex.SubIndex;
            dataType = DataType;
            // Applies the same 4-byte padding or truncation as the byte-array constructor, but
            // takes all three address bytes from the DasIndex.
            if (Data.Length != 4)
            {
                data = new byte[4];
                Array.Copy(Data, 0, data, 0, Math.Min(Data.Length, 4));
            }
            else
            {
                data = Data;
            }
        }

        /// <summary>
        /// DasData-Object
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="Dasindex">OD Index主副位</param>
        /// <param name="DataType">Data類別(SDO)</param>
        /// <param name="Data">Data</param>
        public unsafe DasData(CANID CANID, DasIndex Dasindex, byte DataType, int Data)
        {
            id = CANID;
            indexHigh = Dasindex.IndexHigh;
            indexLow = Dasindex.IndexLow;
            subindex = Dasindex.SubIndex;
            dataType = DataType;
            data = new byte[4];
            // Performs the same raw host-order copy as the int constructor that takes separate
            // index bytes.
            byte* p = (byte*)(&Data);
            data[0] = *p;
            data[1] = *(p + 1);
            data[2] = *(p + 2);
            data[3] = *(p + 3);
        }

        /// <summary>
        /// DasData-Object
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="Dasindex">OD Index主副位</param>
        /// <param name="DataType">Data類別(SDO)</param>
        /// <param name="Data">Data</param>
        public unsafe DasData(CANID CANID, DasIndex Dasindex, byte DataType, float Data)
        {
            id = CANID;
            indexHigh = Dasindex.IndexHigh;
            indexLow = Dasindex.IndexLow;
            subindex = Dasindex.SubIndex;
            dataType = DataType;
            data = new byte[4];
            // Stores the float's bit pattern exactly as the other float constructor does.
            byte* p = (byte*)(&Data);
            data[0] = *p;
            data[1] = *(p + 1);
            data[2] = *(p + 2);
            data[3] = *(p + 3);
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
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// OD Index副位
        /// </summary>
        public byte IndexLow
        {
            get
            {
                return indexLow;
            }
            set
            {
                indexLow = value;
            }
        }

        /// <summary>
        /// OD Index主位
        /// </summary>
        public byte IndexHigh
        {
            get
            {
                return indexHigh;
            }
            set
            {
                indexHigh = value;
            }
        }

        /// <summary>
        /// OD Index副位
        /// </summary>
        public byte Subindex
        {
            get
            {
                return subindex;
            }
            set
            {
                subindex = value;
            }
        }

        /// <summary>
        /// Data資料類別(SDO)
        /// </summary>
        public byte DataType
        {
            get
            {
                return dataType;
            }
            set
            {
                dataType = value;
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
            // Unlike the constructors, this setter does no length normalisation. An array shorter
            // than four bytes makes Union and SerialUnion throw IndexOutOfRangeException.
            set
            {
                data = value;
            }
        }

        /// <summary>
        /// 輸出7Byte封包(OD Index+SDO Data)
        /// </summary>
        public byte[] Union
        {
            get
            {
                // The layout is index low, index high, subindex, then the four value bytes, with
                // no ID or DataType. ODEventArgs.ReceiveDasData reads this same layout back.
                byte[] union = new byte[7];
                union[0] = indexLow;
                union[1] = indexHigh;
                union[2] = subindex;
                union[3] = data[0];
                union[4] = data[1];
                union[5] = data[2];
                union[6] = data[3];
                return union;
            }
        }

        /// <summary>
        /// 輸出Serial ByteArray 包含校驗碼
        /// </summary>
        public byte[] SerialUnion
        {
            get
            {
                int check = 0;
                // A 13-byte frame: head, ID low and high, data type, index low and high, subindex,
                // four value bytes, checksum and tail. Every byte between head and tail is
                // overwritten below, including the checksum placeholder.
                byte[] union = new byte[]{ 
                0xF0,// HEAD
                0x02,// IDL
                0x06,// IDH
                0x00,// DataType
                0x00,// IndexLow
                0x00,// IndexHigh
                0x00,// Subindex
                0x00,// Data0
                0x00,// Data1
                0x00,// Data2
                0x00,// Data3
                0xEB,// CHECK
                0xE0// TAIL
                };
                union[1] = id.Low;
                union[2] = id.High;
                union[3] = dataType;
                union[4] = indexLow;
                union[5] = indexHigh;
                union[6] = subindex;
                union[7] = data[0];
                union[8] = data[1];
                union[9] = data[2];
                union[10] = data[3];

                // Sums bytes 1 to 10 (ID through value), leaving out the head, the checksum slot
                // and the tail, and keeps only the low 8 bits. For example, ID 0x10,0x20, type
                // 0x01, index low 0x00, index high 0x30, subindex 0x01 and data 0xFF,0,0,0 sum to
                // 0x161, giving a checksum of 0x61.
                for (int i = 1; i < union.Length - 2; i++)
                {
                    check += union[i];
                }
                union[11] = (byte)check;
                // Header=1,CANID=2,Other=7
                return union;
            }
        }

        /// <summary>
        /// 回報是否InDex與SubIndex相同
        /// </summary>
        /// <param name="Dasdata">要比較的DasData</param>
        /// <returns></returns>
        public bool EqualsIndex(DasData Dasdata)
        {
            // Compares only the three address bytes; ID, data type and value are ignored.
            if (Dasdata.IndexHigh == indexHigh && Dasdata.IndexLow == indexLow && Dasdata.Subindex == subindex)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 回報Dasdata是否與目前相等
        /// </summary>
        /// <param name="Dasdata"></param>
        /// <returns></returns>
        public bool Equals(DasData Dasdata)
        {
            // This is an overload, not an override of object.Equals, so object.Equals is
            // unaffected. It matches when the address bytes and every value byte agree; ID and
            // DataType are not compared. When the addresses match, a null data array on either
            // side throws NullReferenceException.
            byte[] datas = Dasdata.GetDataToByte();
            if (Dasdata.IndexHigh == indexHigh && Dasdata.IndexLow == indexLow && Dasdata.Subindex == subindex)
            {
                if (datas.Length != data.Length)
                    return false;
                else
                {
                    bool check = true;
                    for (int i = 0; i < data.Length; i++)
                    {
                        if (datas[i] != data[i])
                        {
                            check = false;
                            break;
                        }
                    }
                    if (check)
                        return true;
                    else
                        return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 獲得Data的數值 Int32
        /// </summary>
        /// <returns></returns>
        public unsafe int GetDataToInt32()
        {
            int outvalue = 0;
            // A default-constructed DasData has null data, which yields 0 here instead of
            // throwing.
            if (data == null) return outvalue;
            // Writes bytes 0 to 3 into the int in memory order, the inverse of the int
            // constructors, so a value written and read on the same host comes back unchanged.
            byte* p = (byte*)(&outvalue); //指向記憶體位置
            *p = data[0];
            *(p + 1) = data[1];
            *(p + 2) = data[2];
            *(p + 3) = data[3];
            return outvalue;
        }

        /// <summary>
        /// 獲得Data的數值 Int16
        /// </summary>
        /// <returns></returns>
        public unsafe short GetDataToInt16()
        {
            short outvalue = 0;
            if (data == null) return outvalue;
            // Only bytes 0 and 1 are read. An int stored as 0x00012345 therefore reads back as
            // 0x2345 on little-endian hosts.
            byte* p = (byte*)(&outvalue); //指向記憶體位置
            *p = data[0];
            *(p + 1) = data[1];
            return outvalue;
        }

        /// <summary>
        /// 獲得Data的數值 UInt16
        /// </summary>
        /// <returns></returns>
        public unsafe ushort GetDataToUInt16()
        {
            ushort outvalue = 0;
            if (data == null) return outvalue;
            // Performs the same two-byte read as GetDataToInt16 but unsigned, so bytes {0xFF,0xFF}
            // give 65535 here and -1 there.
            byte* p = (byte*)(&outvalue); //指向記憶體位置
            *p = data[0];
            *(p + 1) = data[1];
            return outvalue;
        }

        /// <summary>
        /// 獲得Data的數值 Float
        /// </summary>
        /// <returns></returns>
        public unsafe float GetDataToSingle()
        {
            float outvalue = 0;
            if (data == null) return outvalue;
            // Reinterprets the four stored bytes as a float bit pattern, matching the float
            // constructors.
            byte* p = (byte*)(&outvalue); //指向記憶體位置
            *p = data[0];
            *(p + 1) = data[1];
            *(p + 2) = data[2];
            *(p + 3) = data[3];
            return outvalue;
        }

        /// <summary>
        /// 獲得Data的數值 Byte[]
        /// </summary>
        /// <returns></returns>
        public byte[] GetDataToByte()
        {
            // Returns the stored array itself, so changes made by the caller alter this entry and
            // any struct copies that share it.
            return data;
        }
    }

    /// <summary>
    /// DAS Index主副位
    /// </summary>
    public struct DasIndex
    {
        /// <summary>
        /// These fields can only be set through the constructor, so a DasIndex cannot change after
        /// it is built. The constructor takes the high byte before the low byte, whereas the packed
        /// layouts put the low byte first.
        /// </summary>
        private byte indexLow, indexHigh, subIndex;
        /// <summary>
        /// DAS Index主副位
        /// </summary>
        /// <param name="IndexHigh">OD INDEX主位</param>
        /// <param name="IndexLow">OD INDEX副位</param>
        /// <param name="SubIndex">OD SUBIndex</param>
        public DasIndex(byte IndexHigh, byte IndexLow, byte SubIndex)
        {
            indexLow = IndexLow;
            indexHigh = IndexHigh;
            subIndex = SubIndex;
        }
        /// <summary>
        /// OD IndexLow
        /// </summary>
        public byte IndexLow
        {
            get
            {
                return indexLow;
            }
        }
        /// <summary>
        /// OD IndexHigh
        /// </summary>
        public byte IndexHigh
        {
            get
            {
                return indexHigh;
            }
        }
        /// <summary>
        /// OD SubIndex
        /// </summary>
        public byte SubIndex
        {
            get
            {
                return subIndex;
            }
        }
    }

    /// <summary>
    /// DasIndex Object
    /// </summary>
    public struct DasIndexBlock
    {
        /// <summary>
        /// Null until a constructor or Add creates it, and Clear sets it back to null; the DasIndex
        /// property treats null as empty. Struct copies share this one list.
        /// </summary>
        private System.Collections.Generic.List<DasIndex> indexList;
        /// <summary>
        /// OD Index 區段
        /// </summary>
        /// <param name="IndexHigh">ODIndex主位</param>
        /// <param name="IndexLow">ODIndex副位</param>
        /// <param name="StartSubIndex">起始SubIndex</param>
        /// <param name="EndSubIndex">結尾SubIndex</param>
        public DasIndexBlock(byte IndexHigh, byte IndexLow, byte StartSubIndex, byte EndSubIndex)
        {
            indexList = new System.Collections.Generic.List<DasIndex>();
            // The count is computed as an int, so End < Start adds nothing, while Start 1 and End
            // 3 add subindices 1, 2 and 3. The largest subindex is End, so the byte cast cannot
            // wrap.
            for (int i = 0; i < EndSubIndex - StartSubIndex + 1; i++)
            {
                indexList.Add(new DasIndex(IndexHigh, IndexLow, (byte)(StartSubIndex + i)));
            }
        }
        /// <summary>
        /// OD Index 區段
        /// </summary>
        /// <param name="IndexHigh">ODIndex主位</param>
        /// <param name="IndexLow">ODIndex副位</param>
        /// <param name="SubIndexArray">SubIndex陣列</param>
        public DasIndexBlock(byte IndexHigh, byte IndexLow, byte[] SubIndexArray)
        {
            indexList = new System.Collections.Generic.List<DasIndex>();
            for (int i = 0; i < SubIndexArray.Length; i++)
            {
                indexList.Add(new DasIndex(IndexHigh, IndexLow, SubIndexArray[i]));
            }
        }
        /// <summary>
        /// OD Index 區段
        /// </summary>
        /// <param name="IndexHigh">ODIndex主位</param>
        /// <param name="IndexLow">ODIndex副位</param>
        /// <param name="SubIndex">SubIndex</param>
        public void Add(byte IndexHigh, byte IndexLow, byte SubIndex)
        {
            // Lets Add work on a default-initialised block, where no constructor has run, or on a
            // block after Clear.
            if (indexList == null)
                indexList = new System.Collections.Generic.List<DasIndex>();
            indexList.Add(new DasIndex(IndexHigh, IndexLow, SubIndex));
        }
        /// <summary>
        /// OD Index 區段
        /// </summary>
        /// <param name="IndexHigh">ODIndex主位</param>
        /// <param name="IndexLow">ODIndex副位</param>
        /// <param name="StartSubIndex">起始SubIndex</param>
        /// <param name="EndSubIndex">結尾SubIndex</param>
        public void Add(byte IndexHigh, byte IndexLow, byte StartSubIndex, byte EndSubIndex)
        {
            if (indexList == null)
                indexList = new System.Collections.Generic.List<DasIndex>();
            for (int i = 0; i < EndSubIndex - StartSubIndex + 1; i++)
            {
                indexList.Add(new DasIndex(IndexHigh, IndexLow, (byte)(StartSubIndex + i)));
            }
        }
        /// <summary>
        /// OD Index 區段
        /// </summary>
        /// <param name="IndexHigh">ODIndex主位</param>
        /// <param name="IndexLow">ODIndex副位</param>
        /// <param name="SubIndexArray">SubIndex陣列</param>
        public void Add(byte IndexHigh, byte IndexLow, byte[] SubIndexArray)
        {
            if (indexList == null)
                indexList = new System.Collections.Generic.List<DasIndex>();
            for (int i = 0; i < SubIndexArray.Length; i++)
            {
                indexList.Add(new DasIndex(IndexHigh, IndexLow, SubIndexArray[i]));
            }
        }
        /// <summary>
        /// 清除目前的DasIndex集合
        /// </summary>
        public void Clear()
        {
            if (indexList != null)
                indexList.Clear();
            // Empties the shared list before dropping it, so struct copies that share the list see
            // it emptied while only this copy holds null.
            indexList = null;
        }
        /// <summary>
        /// 輸出DasIndex陣列
        /// </summary>
        public DasIndex[] DasIndex
        {
            get
            {
                // Returns a new array on each call, so editing it does not change the block.
                DasIndex[] outdata = indexList == null ? new DasIndex[0] : indexList.ToArray();
                return outdata;
            }
        }

    }

    /// <summary>
    /// DasData Object
    /// </summary>
    public struct DasDataBlock
    {
        /// <summary>
        /// Null on a default-initialised block and after Clear; every Add re-creates it first, and
        /// the DasData property treats null as empty.
        /// </summary>
        System.Collections.Generic.List<DasData> dataList;
        /// <summary>
        /// 包含同一ODIndex數值的集合
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="IndexHigh">OD Index主位</param>
        /// <param name="IndexLow">OD Index副位</param>
        /// <param name="StartSubIndex">OD Index起始SubIndex</param>
        /// <param name="EndSubIndex">OD Index結尾SubIndex</param>
        /// <param name="ValueArray">數值陣列</param>
        public DasDataBlock(CANID CANID, byte IndexHigh, byte IndexLow, byte StartSubIndex, byte EndSubIndex, byte DataType, object ValueArray)
        {
            dataList = new System.Collections.Generic.List<DasData>();

            // Yields one 4-byte array per int or float, or an empty result for any other type,
            // which adds no entries.
            byte[][] byteValue = ConvertByte(ValueArray);

            // Stops when either the values or the subindex range runs out. Start 2 and End 4 with
            // five ints add subindices 2, 3 and 4 and drop the last two values; with two ints,
            // only 2 and 3 are added.
            for (int i = 0; i < byteValue.Length && StartSubIndex + i <= EndSubIndex; i++)
            {
                dataList.Add(new DasData(CANID, IndexHigh, IndexLow, (byte)(StartSubIndex + i), DataType, byteValue[i]));
            }
        }

        /// <summary>
        /// 包含同一ODIndex數值的集合
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="IndexHigh">OD Index主位</param>
        /// <param name="IndexLow">OD Index副位</param>
        /// <param name="SubIndexBlock">OD Index SubIndex陣列</param>
        /// <param name="ValueArray">數值陣列</param>
        public DasDataBlock(CANID CANID, byte IndexHigh, byte IndexLow, byte[] SubIndexBlock, byte DataType, object ValueArray)
        {
            dataList = new System.Collections.Generic.List<DasData>();

            byte[][] byteValue = ConvertByte(ValueArray);

            // Pairs values with subindices by position and stops at the shorter of the two arrays.
            for (int i = 0; i < byteValue.Length && i < SubIndexBlock.Length; i++)
            {
                dataList.Add(new DasData(CANID, IndexHigh, IndexLow, SubIndexBlock[i], DataType, byteValue[i]));
            }
        }

        /// <summary>
        /// 包含同一ODIndex數值的集合
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="IndexBlock">OD Index區段</param>
        /// <param name="ValueArray">數值陣列</param>
        public DasDataBlock(CANID CANID, DasIndexBlock IndexBlock, byte DataType, object ValueArray)
        {
            dataList = new System.Collections.Generic.List<DasData>();

            byte[][] byteValue = ConvertByte(ValueArray);
            DasIndex[] dasindex = IndexBlock.DasIndex;
            // Each entry takes all three address bytes from the block, paired with values by
            // position up to the shorter of the two lists.
            for (int i = 0; i < byteValue.Length && i < dasindex.Length; i++)
            {
                dataList.Add(new DasData(CANID, dasindex[i].IndexHigh, dasindex[i].IndexLow, dasindex[i].SubIndex, DataType, byteValue[i]));
            }
        }

        /// <summary>
        /// 添加資料
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="IndexHigh">OD Index主位</param>
        /// <param name="IndexLow">OD Index副位</param>
        /// <param name="SubIndex">OD Index SubIndex</param>
        /// <param name="Value">數值</param>
        public void Add(CANID CANID, byte IndexHigh, byte IndexLow, byte SubIndex, byte DataType, object Value)
        {
            if (dataList == null)
                dataList = new System.Collections.Generic.List<DasData>();
            byte[][] byteValue = ConvertByte(Value);
            // Uses only the first converted value, so an int array adds just its first element. An
            // empty array or an unsupported type has no element 0 and throws
            // IndexOutOfRangeException.
            dataList.Add(new DasData(CANID, IndexHigh, IndexLow, SubIndex, DataType, byteValue[0]));
        }

        /// <summary>
        /// 添加資料
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="IndexHigh">OD Index主位</param>
        /// <param name="IndexLow">OD Index副位</param>
        /// <param name="StartSubIndex">OD Index起始SubIndex</param>
        /// <param name="EndSubIndex">OD Index結尾SubIndex</param>
        /// <param name="ValueArray">數值陣列</param>
        public void Add(CANID CANID, byte IndexHigh, byte IndexLow, byte StartSubIndex, byte EndSubIndex, byte DataType, object ValueArray)
        {
            if (dataList == null)
                dataList = new System.Collections.Generic.List<DasData>();
            byte[][] byteValue = ConvertByte(ValueArray);
            // Uses the same shorter-of-both rule as the matching constructor.
            for (int i = 0; i < byteValue.Length && StartSubIndex + i <= EndSubIndex; i++)
            {
                dataList.Add(new DasData(CANID, IndexHigh, IndexLow, (byte)(StartSubIndex + i), DataType, byteValue[i]));
            }
        }

        /// <summary>
        /// 添加資料
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="IndexBlock">OD Index區段</param>
        /// <param name="ValueArray">數值陣列</param>
        public void Add(CANID CANID, DasIndexBlock IndexBlock, byte DataType, object ValueArray)
        {
            if (dataList == null)
                dataList = new System.Collections.Generic.List<DasData>();
            byte[][] byteValue = ConvertByte(ValueArray);
            DasIndex[] dasindex = IndexBlock.DasIndex;
            for (int i = 0; i < byteValue.Length && i < dasindex.Length; i++)
            {
                dataList.Add(new DasData(CANID, dasindex[i].IndexHigh, dasindex[i].IndexLow, dasindex[i].SubIndex, DataType, byteValue[i]));
            }
        }

        /// <summary>
        /// 添加單一SDO位置資料
        /// </summary>
        /// <param name="CANID">CAN Bus ID</param>
        /// <param name="IndexHigh">OD Index主位</param>
        /// <param name="IndexLow">OD Index副位</param>
        /// <param name="SubIndex">OD Index SubIndex</param>
        /// <param name="Value">數值</param>
        public void Add(CANID CANID, byte IndexHigh, byte IndexLow, byte SubIndex, byte DataType, byte[] Value)
        {
            if (dataList == null)
                dataList = new System.Collections.Generic.List<DasData>();
            // A byte[] argument binds to this overload rather than the object one because byte[]
            // is the more specific match, so byte arrays never reach ConvertByte. Arrays longer
            // than four bytes are trimmed to their first four; shorter ones are zero-padded by the
            // DasData constructor.
            if (Value.Length > 4)
            {
                byte[] tempvalue = new byte[4];
                Array.Copy(Value, 0, tempvalue, 0, tempvalue.Length);
                dataList.Add(new DasData(CANID, IndexHigh, IndexLow, SubIndex, DataType, tempvalue));
            }
            else
            {
                dataList.Add(new DasData(CANID, IndexHigh, IndexLow, SubIndex, DataType, Value));
            }
        }

        /// <summary>
        /// 清除目前的DasData集合
        /// </summary>
        public void Clear()
        {
            if (dataList != null)
                dataList.Clear();
            // Empties the list before dropping it, so struct copies that share the list also see
            // it emptied.
            dataList = null;
        }

        /// <summary>
        /// Dispatches on the runtime type's name, so only int, float, int[] and float[] are
        /// converted; other types such as double, short or byte[] yield an empty outer array. A
        /// null argument throws NullReferenceException from GetType, before the try block.
        /// </summary>
        private unsafe byte[][] ConvertByte(object objdata)
        {
            // This is the result for unmatched types, and also after any exception the catch below
            // swallows.
            byte[][] outvalue = new byte[0][];
            Type type = objdata.GetType();
            try
            {
                switch (type.Name)
                {
                    case "Int32":
                        // p is declared in this case section and reused by the later ones, because
                        // all sections of a switch share one scope.
                        int valint = (int)objdata; byte* p = (byte*)&valint;
                        outvalue = new byte[1][]; outvalue[0] = new byte[4];
                        outvalue[0][0] = *p; outvalue[0][1] = *(p + 1); outvalue[0][2] = *(p + 2); outvalue[0][3] = *(p + 3);
                        break;

                    case "Single":
                        float valsingle = (float)objdata; p = (byte*)&valsingle;
                        outvalue = new byte[1][]; outvalue[0] = new byte[4];
                        outvalue[0][0] = *p; outvalue[0][1] = *(p + 1); outvalue[0][2] = *(p + 2); outvalue[0][3] = *(p + 3);
                        break;

                    case "Int32[]":
                        valint = 0;
                        // Each element becomes its own 4-byte array in host byte order, so
                        // int[]{1,2} gives {1,0,0,0} and {2,0,0,0} on little-endian hosts. An
                        // empty array gives an empty result.
                        int[] intarray = (int[])objdata; outvalue = new byte[intarray.Length][];
                        for (int i = 0; i < intarray.Length; i++)
                        {
                            valint = intarray[i]; p = (byte*)&valint;
                            outvalue[i] = new byte[4];
                            outvalue[i][0] = *p; outvalue[i][1] = *(p + 1); outvalue[i][2] = *(p + 2); outvalue[i][3] = *(p + 3);
                        } break;

                    case "Single[]":
                        valsingle = 0;
                        float[] singlearray = (float[])objdata; outvalue = new byte[singlearray.Length][];
                        for (int i = 0; i < singlearray.Length; i++)
                        {
                            valsingle = singlearray[i]; p = (byte*)&valsingle;
                            outvalue[i] = new byte[4];
                            outvalue[i][0] = *p; outvalue[i][1] = *(p + 1); outvalue[i][2] = *(p + 2); outvalue[i][3] = *(p + 3);
                        } break;
                }
            }
            catch { }
            return outvalue;
        }

        /// <summary>
        /// 輸出DasData陣列
        /// </summary>
        public DasData[] DasData
        {
            get
            {
                // Returns a new array on each call. The entries are struct copies, but their data
                // arrays are the same objects as those in the list.
                DasData[] outdata = dataList == null ? new DasData[0] : dataList.ToArray();
                return outdata;
            }
        }

        /// <summary>
        /// 輸出數值陣列
        /// </summary>
        public byte[][] Data
        {
            get
            {
                DasData[] tempdata = DasData;
                byte[][] outdata = new byte[tempdata.Length][];
                for (int i = 0; i < tempdata.Length; i++)
                {
                    // Returns each entry's own data array, not a copy.
                    outdata[i] = tempdata[i].Data;
                }
                return outdata;
            }
        }

        /// <summary>
        /// 輸出7Byte封包集合(OD Index+SDO Data)
        /// </summary>
        public byte[][] Union
        {
            get
            {
                DasData[] tempdata = DasData;
                byte[][] outdata = new byte[tempdata.Length][];
                for (int i = 0; i < outdata.Length; i++)
                {
                    // Each entry builds a fresh 7-byte array on every read.
                    outdata[i] = tempdata[i].Union;
                }
                return outdata;
            }
        }

        /// <summary>
        /// 輸出Serial ByteArray 集合
        /// </summary>
        public byte[][] SerialUnion
        {
            get
            {
                DasData[] tempdata = DasData;
                byte[][] outdata = new byte[tempdata.Length][];
                for (int i = 0; i < outdata.Length; i++)
                {
                    // Each entry builds a fresh 13-byte frame with its checksum on every read.
                    outdata[i] = tempdata[i].SerialUnion;
                }
                return outdata;
            }
        }
    }
}
