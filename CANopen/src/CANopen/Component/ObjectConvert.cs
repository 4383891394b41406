/*
 * Converts between numeric values and raw byte arrays, packs and unpacks eight flags in a byte,
 * and marshals formatted objects to and from byte buffers. The numeric conversions read or write
 * the value's own storage through unsafe pointers. Because of that, byte order is the machine's
 * native order, and the assembly must allow unsafe code. The byte-to-value methods accept arrays
 * of any length, zero-filling missing bytes and ignoring extras.
 */
using System;
using System.Runtime.InteropServices;

namespace CANopen
{
    /// <summary>
    /// 資料型別與Byte之間的轉換
    /// </summary>
    public static class ObjectConvert
    {
        /// <summary>
        /// BytesToInt32
        /// </summary>
        public static Int32 BytesToInt32(Byte[] putByte)
        {
            Int32 type = 0;
            int size = 0;
            Byte[] getByte = new Byte[4];
            // Copies at most four bytes: a two-byte input leaves bytes 2 and 3 zero, longer inputs
            // contribute only their first four, and a null array throws at Length.
            if (putByte.Length < getByte.Length)
                size = putByte.Length;
            else if (putByte.Length >= getByte.Length)
                size = getByte.Length;
            for (int i = 0; i < size; i++)
            {
                getByte[i] = putByte[i];
            }
            unsafe
            {
                // Writes into the integer's storage in memory order, so on a little-endian machine
                // {0x01, 0x02, 0x00, 0x00} becomes 0x0201 = 513.
                byte* b = (byte*)(&type);
                b[0] = getByte[0];
                b[1] = getByte[1];
                b[2] = getByte[2];
                b[3] = getByte[3];
            }
            return type;
        }
        /// <summary>
        /// BytesToUInt32
        /// </summary>
        public static UInt32 BytesToUInt32(Byte[] putByte)
        {
            UInt32 type = 0;

            int size = 0;
            Byte[] getByte = new Byte[4];

            // Same truncation and zero-fill as BytesToInt32, but read as unsigned, so four 0xFF
            // bytes give 4294967295 instead of -1.
            if (putByte.Length < getByte.Length)
                size = putByte.Length;
            else if (putByte.Length >= getByte.Length)
                size = getByte.Length;

            for (int i = 0; i < size; i++)
            {
                getByte[i] = putByte[i];
            }
            unsafe
            {
                byte* b = (byte*)(&type);
                b[0] = getByte[0];
                b[1] = getByte[1];
                b[2] = getByte[2];
                b[3] = getByte[3];
            }
            return type;
        }
        /// <summary>
        /// BytesToUInt16
        /// </summary>
        public static UInt16 BytesToUInt16(Byte[] putByte)
        {
            UInt16 type = 0;

            int size = 0;
            Byte[] getByte = new Byte[2];

            // Only two bytes are used; a one-byte input fills the lowest-address byte and leaves
            // the other zero.
            if (putByte.Length < getByte.Length)
                size = putByte.Length;
            else if (putByte.Length >= getByte.Length)
                size = getByte.Length;

            for (int i = 0; i < size; i++)
            {
                getByte[i] = putByte[i];
            }
            unsafe
            {
                byte* b = (byte*)(&type);
                b[0] = getByte[0];
                b[1] = getByte[1];
            }
            return type;
        }
        /// <summary>
        /// BytesToInt16
        /// </summary>
        public static Int16 BytesToInt16(Byte[] putByte)
        {
            Int16 type = 0;

            int size = 0;
            Byte[] getByte = new Byte[2];

            // Signed read: on a little-endian machine {0xFF, 0xFF} gives -1 here but 65535 from
            // BytesToUInt16.
            if (putByte.Length < getByte.Length)
                size = putByte.Length;
            else if (putByte.Length >= getByte.Length)
                size = getByte.Length;

            for (int i = 0; i < size; i++)
            {
                getByte[i] = putByte[i];
            }
            unsafe
            {
                byte* b = (byte*)(&type);
                b[0] = getByte[0];
                b[1] = getByte[1];
            }
            return type;
        }

        /// <summary>
        /// 將四個位元byte 轉成單精度
        /// </summary>
        public static Single BytesToSingle(Byte[] putByte)
        {
            Single type = 0;
            int size = 0;
            Byte[] getByte = new Byte[4];
            if (putByte.Length < getByte.Length)
                size = putByte.Length;
            else if (putByte.Length >= getByte.Length)
                size = getByte.Length;
            for (int i = 0; i < size; i++)
            {
                getByte[i] = putByte[i];
            }
            // The bytes are taken as the float's raw bit pattern, not converted numerically:
            // little-endian {0x00, 0x00, 0x80, 0x3F} gives 1.0f.
            unsafe
            {
                byte* b = (byte*)(&type);
                b[0] = getByte[0];
                b[1] = getByte[1];
                b[2] = getByte[2];
                b[3] = getByte[3];
            }
            return type;
        }
        /// <summary>
        /// 將8個位元的bool[]轉成一個Byte輸出
        /// </summary>
        /// <param name="data">要轉的八個數值</param>
        public static Byte BooleansToByte(bool[] data)
        {
            byte result = 0;
            byte[] Index = new byte[] { 1, 2, 4, 8, 16, 32, 64, 128 };
            // Element i sets bit i, so {true, false, true} gives 1 + 4 = 5; entries past the
            // eighth are ignored and an empty array gives 0.
            for (int i = 0; i < data.Length; i++)
            {
                if (i >= Index.Length)
                    break;
                if (data[i])
                    result += Index[i];
            }
            return result;
        }
        /// <summary>
        /// 將輸入的Byte的8個位元切開，輸出成八個Bit的數值
        /// </summary>
        public static bool[] ByteToBooleans(byte data)
        {
            // Element 0 is the least significant bit; each mask yields an int, and
            // Convert.ToBoolean maps any nonzero int to true.
            return new bool[] {
                Convert.ToBoolean(data & 0x01),
                Convert.ToBoolean(data & 0x02),
                Convert.ToBoolean(data & 0x04),
                Convert.ToBoolean(data & 0x08),
                Convert.ToBoolean(data & 0x10),
                Convert.ToBoolean(data & 0x20),
                Convert.ToBoolean(data & 0x40),
                Convert.ToBoolean(data & 0x80),            
            };
        }
        /// <summary>
        /// 將4位元的整數的，轉成4位元的Byte[4]
        /// </summary>
        public static Byte[] Int32ToBytes(Int32 putByte)
        {
            Byte[] getByte = new Byte[4];
            unsafe
            {
                // Copies the bytes in memory order, the inverse of BytesToInt32 on the same
                // machine.
                byte* b = (byte*)(&putByte);
                getByte[0] = b[0];
                getByte[1] = b[1];
                getByte[2] = b[2];
                getByte[3] = b[3];
            }
            return getByte;
        }
        /// <summary>
        /// 將4位元的無號整數，轉成4位元的Byte[4]
        /// </summary>
        public static Byte[] UInt32ToBytes(UInt32 putByte)
        {
            Byte[] getByte = new Byte[4];
            unsafe
            {
                byte* b = (byte*)(&putByte);
                getByte[0] = b[0];
                getByte[1] = b[1];
                getByte[2] = b[2];
                getByte[3] = b[3];
            }
            return getByte;
        }
        /// <summary>
        /// 將2Byte位元的整數的，轉成2Byte位元的Byte[2]
        /// </summary>
        public static Byte[] Int16ToBytes(Int16 putByte)
        {
            Byte[] getByte = new Byte[2];
            unsafe
            {
                byte* b = (byte*)(&putByte);
                getByte[0] = b[0];
                getByte[1] = b[1];
            }
            return getByte;
        }
        /// <summary>
        /// 將2Byte位元的無號整數，轉成2Byte位元的Byte[2]
        /// </summary>
        public static Byte[] UInt16ToBytes(UInt16 putByte)
        {
            Byte[] getByte = new Byte[2];
            unsafe
            {
                byte* b = (byte*)(&putByte);
                getByte[0] = b[0];
                getByte[1] = b[1];
            }
            return getByte;
        }
        /// <summary>
        ///  將單精度的前2Byte轉換成Byte[2]
        /// </summary>
        public static Byte[] SingleToBytes(Single putByte)
        {
            // Returns only the two lowest-address bytes of the four-byte float; BytesToSingle
            // given this output zero-fills the other two.
            Byte[] getByte = new Byte[2];
            unsafe
            {
                byte* b = (byte*)(&putByte);
                getByte[0] = b[0];
                getByte[1] = b[1];
            }
            return getByte;
        }


        /// <summary>
        /// 物件與位元轉換
        /// </summary>
        public static Object ByteToObject(Byte[] by, Object ob)
        {
            //宣告的記憶體區段資料
            GCHandle handleData = GCHandle.Alloc(by, GCHandleType.Pinned);
            //取得指向記憶體區段的指標
            IntPtr ptrInput = handleData.AddrOfPinnedObject();

            // Fills the existing object in place from the pinned bytes; this overload needs a
            // class with sequential or explicit layout, and the array length is not compared with
            // Marshal.SizeOf here.
            Marshal.PtrToStructure(ptrInput, ob);
            // Unpinning lets the garbage collector move the array again; the returned object is
            // the instance passed in.
            handleData.Free();
            return ob;
        }
        /// <summary>
        /// 這是物件與位元轉換
        /// </summary>
        public static unsafe Byte[] ObjectToByte(Object st)
        {
            // Sized to the object's unmanaged layout, which can differ from its managed size.
            byte[] a = new byte[Marshal.SizeOf(st)];
            fixed (byte* p = a)
            {
                // fixed pins the buffer for the copy; false tells StructureToPtr not to free prior
                // contents of the destination, here a fresh zeroed array.
                Marshal.StructureToPtr(st, (IntPtr)p, false);
            }
            return a;
        }
    }
}
