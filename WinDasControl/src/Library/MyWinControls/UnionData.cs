/*
 * Overlays Int32, UInt32, Single, Int16, UInt16 and the Char Unicod on the same bytes at offset
 * zero, so writing one field reinterprets the rest; the 16-bit views cover only Byte0 and Byte1.
 */
using System;
using System.Runtime.InteropServices;

namespace WinDasControl
{
    [StructLayout(LayoutKind.Explicit)]
    public struct UnionData
    {
        [FieldOffset(0)]
        public byte Byte0;
        [FieldOffset(1)]
        public byte Byte1;
        [FieldOffset(2)]
        public byte Byte2;
        [FieldOffset(3)]
        public byte Byte3;

        [FieldOffset(0)]
        public Int32 Int32;
        [FieldOffset(0)]
        public UInt32 UInt32;
        [FieldOffset(0)]
        public Single Single;
        [FieldOffset(0)]
        public Int16 Int16;
        [FieldOffset(0)]
        public UInt16 UInt16;
        [FieldOffset(0)]
        public Char Unicod;
    }
}
