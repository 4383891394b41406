/*
 * Builds an ordered list of PrivatorIndex entries, expanding a subindex range or array under one
 * index high/low pair, and hands it out as an array or by position. PrivatorDataBlock pairs its
 * values with these entries in order and uses GetPrivatorIndex in GetRagne to look stored entries
 * back up. The list is created lazily, so a default block reads as empty.
 */
using System.Collections.Generic;

namespace WinDasControl.PrivatorControler
{
    /// <summary>
    /// As a struct, copies share one list: Clear empties it for all of them but nulls only the
    /// calling copy's field.
    /// </summary>
    public struct PrivatorIndexBlock
    {
        List<PrivatorIndex> indexList;

        #region PrivatorIndexBlock Contractions
        /// <summary>
        /// Adds End - Start + 1 entries: Start 2, End 5 gives subindexes 2, 3, 4, 5; End below
        /// Start gives none; 0 to 255 gives 256 without the byte cast wrapping.
        /// </summary>
        public PrivatorIndexBlock(byte IndexHigh, byte IndexLow, byte StartSubIndex, byte EndSubIndex)
        {
            this.indexList = new List<PrivatorIndex>();

            for (int index = 0; index < EndSubIndex - StartSubIndex + 1; index++)
            {
                this.indexList.Add(new PrivatorIndex(IndexHigh, IndexLow, (byte)(StartSubIndex + index)));
            }
        }

        public PrivatorIndexBlock(byte IndexHigh, byte IndexLow, byte[] SubIndexArray)
        {
            this.indexList = new List<PrivatorIndex>();

            for (int index = 0; index < SubIndexArray.Length; index++)
            {
                this.indexList.Add(new PrivatorIndex(IndexHigh, IndexLow, SubIndexArray[index]));
            }

        }
        #endregion

        #region PrivatorIndexBlock Add Methods

        public void Add(byte IndexHigh, byte IndexLow, byte SubIndex)
        {
            if (this.indexList == null) this.indexList = new List<PrivatorIndex>();
            this.indexList.Add(new PrivatorIndex(IndexHigh, IndexLow, SubIndex));
        }

        public void Add(byte IndexHigh, byte IndexLow, byte StartSubIndex, byte EndSubIndex)
        {
            if (this.indexList == null) this.indexList = new List<PrivatorIndex>();
            for (int index = 0; index < EndSubIndex - StartSubIndex + 1; index++)
            {
                this.indexList.Add(new PrivatorIndex(IndexHigh, IndexLow, (byte)(StartSubIndex + index)));
            }
        }

        public void Add(byte IndexHigh, byte IndexLow, byte[] SubIndexArray)
        {
            if (this.indexList == null) this.indexList = new List<PrivatorIndex>();
            for (int index = 0; index < SubIndexArray.Length; index++)
            {
                this.indexList.Add(new PrivatorIndex(IndexHigh, IndexLow, SubIndexArray[index]));
            }
        }

        #endregion

        public void Clear()
        {
            if (indexList != null) indexList.Clear();
            indexList = null;
        }

        #region PrivatorIndexBlock Property

        public PrivatorIndex[] PrivatorIndex
        {
            get
            {
                PrivatorIndex[] data = this.indexList == null ? new PrivatorIndex[0] : this.indexList.ToArray();
                return data;
            }
        }

        #endregion

        public int Length
        {
            get
            {
                return this.indexList == null ? 0 : this.indexList.Count;
            }
        }

        #region PrivatorIndexBlock Method

        /// <summary>
        /// Reads by position with no null check: a default or cleared block throws
        /// NullReferenceException, and a position outside 0..Length-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public PrivatorIndex GetPrivatorIndex(int arrayIndex)
        {
            return this.indexList[arrayIndex];
        }
        #endregion
    }
}
