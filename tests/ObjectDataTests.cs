/*
 * Checks how ObjectDataBlock turns index, subindex, type and value into CANopen SDO download
 * frames (Union) and data (Data), and how entries are found by index or by an ObjectIndexBlock
 * range. It also checks HeartBit state decoding, the ObjectConvert byte conversions, and the event
 * argument classes.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using CANopen;
using Xunit;

public class ObjectDataTests
{
    [Fact]
    public void ObjectDataBlockBuildsEntriesWithTheCommandOfTheirType()
    {
        ObjectDataBlock block = new ObjectDataBlock();
        // The index is given as high byte 0x20 and low byte 0x00, i.e. 0x2000, subindex 1. The
        // frame is 0x23 (four-byte download), then the index little-endian 00-20, the subindex,
        // then the value little-endian 04-03-02-01.
        block.Add(5, 0x20, 0x00, 1, ObjectDataType.DINT, (object)0x01020304);
        block.Add(5, (ushort)0x2000, (ushort)2, ObjectDataType.REAL, (object)1.5f);
        // The range is subindex 1 to 3 but the array has two values, so only two entries are made.
        // INT uses command 0x2B, and -2 is written sign-extended as FE-FF-FF-FF.
        block.Add(5, (ushort)0x2001, (ushort)1, (ushort)3, ObjectDataType.INT, new short[] { 1, -2 });
        // Six USINT bytes make one entry with command 0x2F whose data keeps only the first four
        // bytes; the entry counts 1 + 1 + 2 + 1 give Length 5.
        block.Add(5, 0x20, 0x02, 1, ObjectDataType.USINT, new byte[] { 1, 2, 3, 4, 5, 6 });

        Assert.Equal(5, block.Length);
        Assert.Equal(new[] {
            "23-00-20-01-04-03-02-01",
            "23-00-20-02-" + BitConverter.ToString(BitConverter.GetBytes(1.5f)),
            "2B-01-20-01-01-00-00-00",
            "2B-01-20-02-FE-FF-FF-FF",
            "2F-02-20-01-01-02-03-04" }, block.Union.Select(b => BitConverter.ToString(b)));
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, block.Data[4]);

        Assert.Equal(1.5f, block.Find(0x2000, 2).GetDataToSingle());
        Assert.False(block.Find(0x2000, 2).isEmpty);
        Assert.True(block.Find(0x3000, 0).isEmpty);

        ObjectIndexBlock range = new ObjectIndexBlock();
        range.Add(5, 0x20, 0x01, 1, 2);
        // GetRagne returns, in order, the block's entries for 0x2001 subindexes 1 to 2.
        ObjectData[] found = block.GetRagne(range);
        Assert.Equal(new[] { 1, -2 }, found.Select(d => d.GetDataToInt32()));
        // Equals matches the found entry to the stored one and tells the two found entries apart.
        Assert.True(found[1].Equals(block.ObjectDataArray[3]));
        Assert.False(found[0].Equals(found[1]));
    }

    [Fact]
    public void EmptyBlocksJaggedValuesAndShortBuffers()
    {
        ObjectDataBlock block = new ObjectDataBlock();
        block.Clear();
        Assert.Equal(0, block.Length);
        Assert.Empty(block.ObjectDataArray);
        Assert.True(block.Find(0x2000, 1).isEmpty);

        // byte[][] values, one entry each, only as far as the end subindex; short buffers are filled up to 4 bytes
        block.Add(5, 0x20, 0x00, 1, 2, ObjectDataType.INT, new byte[][] { new byte[] { 1, 2 }, new byte[] { 3, 4 }, new byte[] { 5, 6 } });
        block.Add(5, (ushort)0x2001, (ushort)0, ObjectDataType.USINT, (object)new byte[] { 7 });
        Assert.Equal(new[] { "2B-00-20-01-01-02-00-00", "2B-00-20-02-03-04-00-00", "2F-01-20-00-07-00-00-00" },
            block.Union.Select(b => BitConverter.ToString(b)));
        // Bytes 01-02-00-00 read little-endian give 0x0201.
        Assert.Equal(0x0201, block.ObjectDataArray[0].GetDataToInt32());

        ObjectData real = new ObjectData(5, (ushort)0x2000, (ushort)1, ObjectDataType.REAL, 1.5f);
        Assert.Equal(1.5, real.GetDataToDouble());
        ObjectData empty = ObjectData.Empty;
        // The Data setter keeps at most four bytes, including on ObjectData.Empty.
        empty.Data = new byte[] { 1, 2, 3, 4, 5, 6 };
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, empty.Data);
    }

    [Theory]
    [InlineData(0, HeartState.Init)]
    [InlineData(4, HeartState.Stoppend)]
    [InlineData(5, HeartState.Operational)]
    [InlineData(127, HeartState.Pre_OP)]
    [InlineData(255, HeartState.Disconnect)]
    public void HeartBitDecodesTheHeartbeatByte(byte heartbyte, HeartState state)
    {
        HeartBit heart = new HeartBit(5);
        heart.SetHeartByte(heartbyte);
        Assert.Equal(state, heart.State);
    }

    /// <summary>
    /// Sequential layout fixes the field order, so the marshalled bytes convert back into the same
    /// fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    class Pair
    {
        public short A;
        public int B;
    }

    [Fact]
    public void ObjectConvertTurnsValuesIntoBytesAndBack()
    {
        Assert.Equal(new byte[] { 0xFE, 0xFF, 0xFF, 0xFF }, ObjectConvert.Int32ToBytes(-2));
        // Only the first four bytes are read and the fifth is ignored; on the next line, two bytes
        // 01-02 give 0x0201.
        Assert.Equal(-2, ObjectConvert.BytesToInt32(new byte[] { 0xFE, 0xFF, 0xFF, 0xFF, 0x01 }));
        Assert.Equal(0x0201u, ObjectConvert.BytesToUInt32(new byte[] { 0x01, 0x02 }));
        Assert.Equal((short)-2, ObjectConvert.BytesToInt16(ObjectConvert.Int16ToBytes(-2)));
        Assert.Equal((ushort)0xABCD, ObjectConvert.BytesToUInt16(ObjectConvert.UInt16ToBytes(0xABCD)));
        Assert.Equal(2.5f, ObjectConvert.BytesToSingle(BitConverter.GetBytes(2.5f)));
        Assert.Equal(0x81, ObjectConvert.BooleansToByte(ObjectConvert.ByteToBooleans(0x81)));
        // Element i sets bit i, so true at 0 and 2 gives 1 + 4 = 5.
        Assert.Equal(5, ObjectConvert.BooleansToByte(new[] { true, false, true }));

        byte[] bytes = ObjectConvert.ObjectToByte(new Pair { A = 7, B = -1 });
        Pair back = (Pair)ObjectConvert.ByteToObject(bytes, new Pair());
        Assert.Equal(7, back.A);
        Assert.Equal(-1, back.B);
    }

    [Fact]
    public void EventArgsCarryTheReceivedObjectsAndAClampedProgress()
    {
        ObjectData[] objects = { new ObjectData(5, (ushort)0x2100, (ushort)1, ObjectDataType.DINT, 9) };
        ODEventArgs od = new ODEventArgs(objects);
        Assert.Equal(1, od.ReceiveObjectDataBlock.Length);
        // Each received entry is the index little-endian, the subindex, then four data bytes:
        // 00-21, 01, 09-00-00-00.
        Assert.Equal(new byte[] { 0x00, 0x21, 0x01, 9, 0, 0, 0 }, od.receiveData[0]);

        // Progress is capped at 100 and raised to 0 from below, except -1, which is kept as it is.
        Assert.Equal(new[] { 100, 0, -1, 50 }, new[] { 150, -5, -1, 50 }.Select(v => new ProgressEventArgs(v).ProgressValue));
    }
}
