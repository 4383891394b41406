/*
 * Collects PrivatorData entries, each built from a CAN ID, an index high/low pair, a subindex, a
 * command byte and a payload. Constructors and Add overloads turn Int32, Single or arrays of them
 * into 4-byte payloads through ConvertByte, and pair them with subindexes from a range, an array
 * or a PrivatorIndexBlock. The list is created lazily and may be null, which every property and
 * Add treats as empty. GetRagne picks entries back out by their index triple.
 */
using System;
using System.Collections.Generic;
using WinDasControl.DasControler;

namespace WinDasControl.PrivatorControler
{
    /// <summary>
    /// As a struct, a copy shares the same list with its source, so Add on one copy shows in the
    /// other; Clear empties the shared list but nulls only its own field, and Add on a default copy
    /// starts a separate list.
    /// </summary>
    public struct PrivatorDataBlock
    {
        List<PrivatorData> dataList;

        #region PrivatorDataBlock Contractions
        /// <summary>
        /// Pairs consecutive subindexes from StartSubIndex up to EndSubIndex with the converted
        /// values, stopping at whichever runs out first. Example: Start 1, End 3 and new int[] {10,
        /// 20, 30, 40} give subindexes 1, 2, 3 with 10, 20, 30; 40 is dropped. End below Start adds
        /// nothing.
        /// </summary>
        public PrivatorDataBlock(CANID CANID, byte IndexHigh, byte IndexLow, byte StartSubIndex, byte EndSubIndex, byte ObjectCommand, object ValueArray)
        {
            dataList = new List<PrivatorData>();
            byte[][] value = ConvertByte(ValueArray);
            // The sum is an int and never exceeds EndSubIndex (at most 255), so the byte cast
            // below does not wrap.
            for (int index = 0; index < value.Length && StartSubIndex + index <= EndSubIndex; index++)
            {
                dataList.Add(new PrivatorData(CANID, IndexHigh, IndexLow, (byte)(StartSubIndex + index), ObjectCommand, value[index]));
            }
        }

        /// <summary>
        /// Pairs SubIndexBlock[i] with the i-th value; the shorter of the two arrays sets how many
        /// entries are added.
        /// </summary>
        public PrivatorDataBlock(CANID CANID, byte IndexHigh, byte IndexLow, byte[] SubIndexBlock, byte ObjectCommand, object ValueArray)
        {
            this.dataList = new List<PrivatorData>();
            byte[][] value = ConvertByte(ValueArray);
            for (int index = 0; index < value.Length && index < SubIndexBlock.Length; index++)
            {
                this.dataList.Add(new PrivatorData(CANID, IndexHigh, IndexLow, SubIndexBlock[index], ObjectCommand, value[index]));
            }
        }

        /// <summary>
        /// Pairs each PrivatorIndex of the block, in order, with the value at the same position; a
        /// default block gives an empty array and so adds nothing.
        /// </summary>
        public PrivatorDataBlock(CANID CANID, PrivatorIndexBlock IndexBlock, byte ObjectCommand, object ValueArray)
        {
            this.dataList = new List<PrivatorData>();
            byte[][] value = ConvertByte(ValueArray);
            PrivatorIndex[] privatorIndex = IndexBlock.PrivatorIndex;
            for (int index = 0; index < value.Length && index < privatorIndex.Length; index++)
            {
                this.dataList.Add(new PrivatorData(CANID, privatorIndex[index].IndexHigh, privatorIndex[index].IndexLow, privatorIndex[index].SubIndex, ObjectCommand, value[index]));
            }
        }
        #endregion

        #region PrivatorDataBlock Add Methods

        /// <summary>
        /// Stores only the first converted payload, so an Int32[] argument contributes just its
        /// first element; an unsupported type or empty array gives an empty conversion and value[0]
        /// throws IndexOutOfRangeException.
        /// </summary>
        public void Add(CANID CANID, byte IndexHigh, byte IndexLow, byte SubIndex, byte ObjectCommand, object Value)
        {
            if (this.dataList == null) this.dataList = new List<PrivatorData>();
            byte[][] value = ConvertByte(Value);
            this.dataList.Add(new PrivatorData(CANID, IndexHigh, IndexLow, SubIndex, ObjectCommand, value[0]));
        }

        /// <summary>
        /// Same pairing as the matching constructor, appended after the existing entries.
        /// </summary>
        public void Add(CANID CANID, byte IndexHigh, byte IndexLow, byte StartSubIndex, byte EndSubIndex, byte ObjectCommand, object ValueArray)
        {
            if (this.dataList == null) this.dataList = new List<PrivatorData>();

            byte[][] value = ConvertByte(ValueArray);

            for (int index = 0; index < value.Length && StartSubIndex + index <= EndSubIndex; index++)
            {
                this.dataList.Add(new PrivatorData(CANID, IndexHigh, IndexLow, (byte)(StartSubIndex + index), ObjectCommand, value[index]));
            }
        }

        public void Add(CANID CANID, PrivatorIndexBlock IndexBlock, byte ObjectCommand, object ValueArray)
        {
            if (this.dataList == null) this.dataList = new List<PrivatorData>();

            byte[][] value = ConvertByte(ValueArray);

            PrivatorIndex[] privatorIndex = IndexBlock.PrivatorIndex;
            for (int index = 0; index < value.Length && index < privatorIndex.Length; index++)
            {
                this.dataList.Add(new PrivatorData(CANID, privatorIndex[index].IndexHigh, privatorIndex[index].IndexLow, privatorIndex[index].SubIndex, ObjectCommand, value[index]));
            }
        }

        /// <summary>
        /// A byte[] argument binds here rather than to the object overload, since byte[] is the
        /// more specific type. Payloads longer than 4 bytes are cut to their first 4; shorter ones
        /// are stored as given, not padded.
        /// </summary>
        public void Add(CANID CANID, byte IndexHigh, byte IndexLow, byte SubIndex, byte ObjectCommand, byte[] Value)
        {
            if (this.dataList == null) this.dataList = new List<PrivatorData>();
            if (Value.Length > 4)
            {
                byte[] buffer = new byte[4];
                Array.Copy(Value, 0, buffer, 0, buffer.Length);
                this.dataList.Add(new PrivatorData(CANID, IndexHigh, IndexLow, SubIndex, ObjectCommand, buffer));
            }
            else
            {
                this.dataList.Add(new PrivatorData(CANID, IndexHigh, IndexLow, SubIndex, ObjectCommand, Value));
            }
        }

        public void Add(PrivatorData Value)
        {
            if (this.dataList == null) this.dataList = new List<PrivatorData>();
            this.dataList.Add(Value);
        }

        #endregion

        /// <summary>
        /// Empties the list and drops it, so Length reads 0 until the next Add creates a new list.
        /// </summary>
        public void Clear()
        {
            if (dataList != null) dataList.Clear();
            dataList = null;
        }


        #region PrivatorDataBlock Property

        /// <summary>
        /// Returns a new array on each call, so changing that array leaves the stored list
        /// unchanged.
        /// </summary>
        public PrivatorData[] PrivatorData
        {
            get
            {
                PrivatorData[] returndata = this.dataList == null ? new PrivatorData[0] : this.dataList.ToArray();
                return returndata;
            }
        }

        public int Length
        {
            get
            {
                return this.dataList == null ? 0 : this.dataList.Count;
            }
        }

        /// <summary>
        /// Collects each entry's Data in list order, one row per entry.
        /// </summary>
        public byte[][] Data
        {
            get
            {
                PrivatorData[] privatorData = this.PrivatorData;
                byte[][] returndata = new byte[privatorData.Length][];
                for (int index = 0; index < privatorData.Length; index++)
                {
                    returndata[index] = privatorData[index].Data;
                }
                return returndata;
            }
        }

        public byte[][] Union
        {
            get
            {
                PrivatorData[] privatorData = this.PrivatorData;
                byte[][] returndata = new byte[privatorData.Length][];
                for (int index = 0; index < returndata.Length; index++)
                {
                    returndata[index] = privatorData[index].Union;
                }
                return returndata;
            }
        }

        #endregion

        /// <summary>
        /// Converts an Int32, Single, Int32[] or Single[] into one 4-byte row per number, copying
        /// bytes in memory order through a pointer; on a little-endian machine 1 becomes {1, 0, 0,
        /// 0}. Any other type returns an empty array, and objdata must not be null because GetType
        /// runs before the try.
        /// </summary>
        private unsafe byte[][] ConvertByte(object objdata)
        {
            byte[][] returndata = new byte[0][];
            Type type = objdata.GetType();
            try
            {
                // Dispatch is by the runtime type's simple name, so an Int16, Double or Byte[]
                // falls through to the empty result.
                switch (type.Name)
                {
                    case "Int32":

                        byte* int32Point;

                        Int32 int32Value;

                        // Unboxing into a local lets & take a stack address without a fixed
                        // statement.
                        int32Value = (Int32)objdata;
                        int32Point = (byte*)&int32Value;
                        returndata = new byte[1][];
                        returndata[0] = new byte[4];
                        returndata[0][0] = *int32Point;
                        returndata[0][1] = *(int32Point + 1);
                        returndata[0][2] = *(int32Point + 2);
                        returndata[0][3] = *(int32Point + 3);
                        break;
                    case "Single":
                        byte* singlePoint;

                        Single singleValue;
                        singleValue = (Single)objdata;
                        singlePoint = (byte*)&singleValue;
                        returndata = new byte[1][];
                        returndata[0] = new byte[4];
                        returndata[0][0] = *singlePoint;
                        returndata[0][1] = *(singlePoint + 1);
                        returndata[0][2] = *(singlePoint + 2);
                        returndata[0][3] = *(singlePoint + 3);
                        break;
                    case "Int32[]":
                        byte* int32ArrayPoint;

                        Int32[] int32Array;
                        Int32 int32Item;

                        int32Array = (Int32[])objdata;

                        int32Item = 0;
                        returndata = new byte[int32Array.Length][];

                        for (int index = 0; index < int32Array.Length; index++)
                        {
                            // Each element is copied into a local before its bytes are read, since
                            // taking an array element's address would need a fixed statement.
                            int32Item = int32Array[index];
                            int32ArrayPoint = (byte*)&int32Item;
                            returndata[index] = new byte[4];
                            returndata[index][0] = *int32ArrayPoint;
                            returndata[index][1] = *(int32ArrayPoint + 1);
                            returndata[index][2] = *(int32ArrayPoint + 2);
                            returndata[index][3] = *(int32ArrayPoint + 3);
                        }

                        break;
                    case "Single[]":
                        byte* singleArrayPoint;

                        Single[] singleArray;
                        Single singleItem;

                        singleItem = 0;
                        singleArray = (Single[])objdata;

                        returndata = new byte[singleArray.Length][];

                        for (int index = 0; index < singleArray.Length; index++)
                        {
                            singleItem = singleArray[index];
                            singleArrayPoint = (byte*)&singleItem;
                            returndata[index] = new byte[4];
                            returndata[index][0] = *singleArrayPoint;
                            returndata[index][1] = *(singleArrayPoint + 1);
                            returndata[index][2] = *(singleArrayPoint + 2);
                            returndata[index][3] = *(singleArrayPoint + 3);
                        }

                        break;
                        
                }
            }
            catch 
            {
            }

            return returndata;
        }

        /// <summary>
        /// For each PrivatorIndex in indexblock, in block order, takes the first stored entry whose
        /// index high, index low and subindex all match. Duplicates in the list yield only the
        /// first; an index repeated in the block yields the same entry twice. Example: a block of
        /// subindexes 1 and 5 with only subindex 1 stored gives one entry after the trim below.
        /// </summary>
        public PrivatorData[] GetRagne(PrivatorIndexBlock indexblock)
        {
            Int32 found = 0;
            PrivatorData[] privatorData = new PrivatorData[indexblock.Length];

            for (int arrayindex = 0; arrayindex < indexblock.Length; arrayindex++)
            {
                for (int DataArrayIndex = 0; DataArrayIndex < this.Length; DataArrayIndex++)
                {
                    PrivatorIndex PrivatorIndex = indexblock.GetPrivatorIndex(arrayindex);
                    if (PrivatorIndex.Equals(dataList[DataArrayIndex].PrivatorIndex))
                    {
                        privatorData[found] = dataList[DataArrayIndex];
                        found++;
                        break;
                    }
                }
            }

            if (privatorData.Length > found&&found!=0)
            {
                Array.Resize(ref privatorData, found);
            }

            return privatorData;
        }
    }
}
