using System;
using System.Collections.Generic;
using WinDasControl.DasControler;

namespace WinDasControl.PrivatorControler
{
    public struct PrivatorDataBlock
    {
        List<PrivatorData> dataList;

        #region PrivatorDataBlock Contractions
        public PrivatorDataBlock(CANID CANID, byte IndexHigh, byte IndexLow, byte StartSubIndex, byte EndSubIndex, byte ObjectCommand, object ValueArray)
        {
            dataList = new List<PrivatorData>();
            byte[][] value = ConvertByte(ValueArray);
            for (int index = 0; index < value.Length && StartSubIndex + index <= EndSubIndex; index++)
            {
                dataList.Add(new PrivatorData(CANID, IndexHigh, IndexLow, (byte)(StartSubIndex + index), ObjectCommand, value[index]));
            }
        }

        public PrivatorDataBlock(CANID CANID, byte IndexHigh, byte IndexLow, byte[] SubIndexBlock, byte ObjectCommand, object ValueArray)
        {
            this.dataList = new List<PrivatorData>();
            byte[][] value = ConvertByte(ValueArray);
            for (int index = 0; index < value.Length && index < SubIndexBlock.Length; index++)
            {
                this.dataList.Add(new PrivatorData(CANID, IndexHigh, IndexLow, SubIndexBlock[index], ObjectCommand, value[index]));
            }
        }

        public PrivatorDataBlock(CANID CANID, PrivatorIndexBlock IndexBlock, byte ObjectCommand, object ValueArray)
        {
            this.dataList = new List<PrivatorData>();
            byte[][] value = ConvertByte(ValueArray);
            PrivatorIndex[] epecindex = IndexBlock.PrivatorIndex;
            for (int index = 0; index < value.Length && index < epecindex.Length; index++)
            {
                this.dataList.Add(new PrivatorData(CANID, epecindex[index].IndexHigh, epecindex[index].IndexLow, epecindex[index].SubIndex, ObjectCommand, value[index]));
            }
        }
        #endregion

        #region PrivatorDataBlock Add Methods

        public void Add(CANID CANID, byte IndexHigh, byte IndexLow, byte SubIndex, byte ObjectCommand, object Value)
        {
            if (this.dataList == null) this.dataList = new List<PrivatorData>();
            byte[][] value = ConvertByte(Value);
            this.dataList.Add(new PrivatorData(CANID, IndexHigh, IndexLow, SubIndex, ObjectCommand, value[0]));
        }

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

            PrivatorIndex[] epecindex = IndexBlock.PrivatorIndex;
            for (int index = 0; index < value.Length && index < epecindex.Length; index++)
            {
                this.dataList.Add(new PrivatorData(CANID, epecindex[index].IndexHigh, epecindex[index].IndexLow, epecindex[index].SubIndex, ObjectCommand, value[index]));
            }
        }

        public void Add(CANID CANID, byte IndexHigh, byte IndexLow, byte SubIndex, byte ObjectCommand, byte[] Value)
        {
            if (this.dataList == null) this.dataList = new List<PrivatorData>();
            if (Value.Length > 4)
            {
                byte[] Value1 = new byte[4];
                Array.Copy(Value, 0, Value1, 0, Value1.Length);
                this.dataList.Add(new PrivatorData(CANID, IndexHigh, IndexLow, SubIndex, ObjectCommand, Value1));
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

        public void Clear()
        {
            if (dataList != null) dataList.Clear();
            dataList = null;
        }


        #region PrivatorDataBlock Property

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

        public byte[][] Data
        {
            get
            {
                PrivatorData[] edat = this.PrivatorData;
                byte[][] returndata = new byte[edat.Length][];
                for (int index = 0; index < edat.Length; index++)
                {
                    returndata[index] = edat[index].Data;
                }
                return returndata;
            }
        }

        public byte[][] Union
        {
            get
            {
                PrivatorData[] edat = this.PrivatorData;
                byte[][] returndata = new byte[edat.Length][];
                for (int index = 0; index < returndata.Length; index++)
                {
                    returndata[index] = edat[index].Union;
                }
                return returndata;
            }
        }

        #endregion

        private unsafe byte[][] ConvertByte(object objdata)
        {
            byte[][] returndata = new byte[0][];
            Type type = objdata.GetType();
            try
            {
                switch (type.Name)
                {
                    case "Int32":

                        byte* bytepoint1;

                        Int32 i;

                        i = (Int32)objdata;
                        bytepoint1 = (byte*)&i;
                        returndata = new byte[1][];
                        returndata[0] = new byte[4];
                        returndata[0][0] = *bytepoint1;
                        returndata[0][1] = *(bytepoint1 + 1);
                        returndata[0][2] = *(bytepoint1 + 2);
                        returndata[0][3] = *(bytepoint1 + 3);
                        break;
                    case "Single":
                        byte* bytepoint2;

                        Single f;
                        f = (Single)objdata;
                        bytepoint2 = (byte*)&f;
                        returndata = new byte[1][];
                        returndata[0] = new byte[4];
                        returndata[0][0] = *bytepoint2;
                        returndata[0][1] = *(bytepoint2 + 1);
                        returndata[0][2] = *(bytepoint2 + 2);
                        returndata[0][3] = *(bytepoint2 + 3);
                        break;
                    case "Int32[]":
                        byte* bytepoint3;

                        Int32[] i_i;
                        Int32 i_1;

                        i_i = (Int32[])objdata;

                        i_1 = 0;
                        returndata = new byte[i_i.Length][];

                        for (int index = 0; index < i_i.Length; index++)
                        {
                            i_1 = i_i[index];
                            bytepoint3 = (byte*)&i_1;
                            returndata[index] = new byte[4];
                            returndata[index][0] = *bytepoint3;
                            returndata[index][1] = *(bytepoint3 + 1);
                            returndata[index][2] = *(bytepoint3 + 2);
                            returndata[index][3] = *(bytepoint3 + 3);
                        }

                        break;
                    case "Single[]":
                        byte* bytepoint4;

                        Single[] f_f;
                        Single f_1;

                        f_1 = 0;
                        f_f = (Single[])objdata;

                        returndata = new byte[f_f.Length][];

                        for (int index = 0; index < f_f.Length; index++)
                        {
                            f_1 = f_f[index];
                            bytepoint4 = (byte*)&f_1;
                            returndata[index] = new byte[4];
                            returndata[index][0] = *bytepoint4;
                            returndata[index][1] = *(bytepoint4 + 1);
                            returndata[index][2] = *(bytepoint4 + 2);
                            returndata[index][3] = *(bytepoint4 + 3);
                        }

                        break;
                        
                }
            }
            catch 
            {
            }

            return returndata;
        }

        public PrivatorData[] GetRagne(PrivatorIndexBlock indexblock)
        {
            Int32 number1 = 0;
            PrivatorData[] epecdata = new PrivatorData[indexblock.Length];

            for (int arrayindex = 0; arrayindex < indexblock.Length; arrayindex++)
            {
                for (int DataArrayIndex = 0; DataArrayIndex < this.Length; DataArrayIndex++)
                {
                    PrivatorIndex PrivatorIndex = (PrivatorIndex)indexblock.GetPrivatorIndex(arrayindex);
                    if (PrivatorIndex.Equals(dataList[DataArrayIndex].PrivatorIndex))
                    {
                        epecdata[number1] = dataList[DataArrayIndex];
                        number1++;
                        break;
                    }
                }
            }

            if (epecdata.Length > number1&&number1!=0)
            {
                Array.Resize(ref epecdata, number1);
            }

            return epecdata;
        }
    }
}
