/*
 * Holds a read-only triple of index high byte, index low byte and subindex, set only by the
 * constructor; PrivatorDataBlock.GetRagne matches stored entries against these triples through
 * Equals.
 */
namespace WinDasControl.PrivatorControler
{
    public struct PrivatorIndex
    {
        byte indexLow;
        byte indexHigh;
        byte subIndex;
        public PrivatorIndex(byte IndexHigh, byte IndexLow, byte SubIndex)
        {
            this.indexLow = IndexLow;
            this.indexHigh = IndexHigh;
            this.subIndex = SubIndex;
        }

        public byte IndexLow
        {
            get
            {
                return indexLow;
            }
        }

        public byte IndexHigh
        {
            get
            {
                return indexHigh;
            }
        }

        public byte SubIndex
        {
            get
            {
                return subIndex;
            }
        }

        /// <summary>
        /// True only when all three bytes match. This overload takes a PrivatorIndex and does not
        /// override object.Equals, and no == operator is defined.
        /// </summary>
        public bool Equals(PrivatorIndex Privatorindex)
        {
            if ((this.indexHigh == Privatorindex.indexHigh) && (this.indexLow == Privatorindex.indexLow) && (this.subIndex == Privatorindex.subIndex))
            {
               
                
               
                    return true;
                
            }
            else
                    return false;
           

        }

       
    }
}
