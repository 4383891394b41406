/*
 * Checks CANObjectEditor.OD_Write against a Bus whose node 5 answers. With acknowledgement
 * awaited, each entry goes out as an SDO download and is confirmed before the next is sent. An
 * abort stops the rest of the block, and a node that never answers fails after about AckTimeout.
 */
using System.Diagnostics;
using System.Linq;
using CANopen;
using Xunit;

public class ObjectEditorTests
{
    [Fact]
    public void OD_WriteIsAcknowledgedAbortedOrTimesOut()
    {
        using (Bus bus = new Bus("canopen 5"))
        {
            CANObjectEditor editor = new CANObjectEditor(bus.Port);
            ObjectDataBlock block = new ObjectDataBlock();
            block.Add(5, 0x21, 0x00, 1, ObjectDataType.INT, (object)300);
            block.Add(5, (ushort)0x2100, (ushort)2, ObjectDataType.DINT, (object)-2);

            Assert.True(editor.OD_Write(block, true));
            // 300 is 0x012C, sent little-endian as 2C-01; each request gets a 0x60 confirmation on
            // 0x585.
            Assert.Equal(new[] { "605:2B-00-21-01-2C-01-00-00", "605:23-00-21-02-FE-FF-FF-FF" }, bus.Transmitted.Select(Bus.Hex));
            Assert.Equal(new[] { "585:60-00-21-01-00-00-00-00", "585:60-00-21-02-00-00-00-00" }, bus.Received().Select(Bus.Hex));

            // the device type 0x1000 is read-only: the node aborts, and the entry after it is not sent
            bus.Clear();
            ObjectDataBlock readOnly = new ObjectDataBlock();
            readOnly.Add(5, (ushort)0x1000, (ushort)0, ObjectDataType.DINT, (object)1);
            readOnly.Add(5, (ushort)0x2100, (ushort)3, ObjectDataType.DINT, (object)1);
            Assert.False(editor.OD_Write(readOnly, true));
            // Command 0x80 is an SDO abort; its code, little-endian 0x06010002, is the CANopen
            // code for writing a read-only object, and only the first request was transmitted.
            Assert.Equal(new[] { "585:80-00-10-00-02-00-01-06" }, bus.Received().Select(Bus.Hex));
            Assert.Single(bus.Transmitted);

            // node 9 does not run: no answer within the bounded wait, unless no answer is awaited
            ObjectDataBlock silent = new ObjectDataBlock();
            silent.Add(9, (ushort)0x2100, (ushort)1, ObjectDataType.DINT, (object)1);
            Stopwatch watch = Stopwatch.StartNew();
            Assert.False(editor.OD_Write(silent, true));
            // The lower bound allows 50 ms of timer jitter, and the upper bound leaves a second
            // for scheduling.
            Assert.InRange(watch.ElapsedMilliseconds, CANObjectEditor.AckTimeout - 50, CANObjectEditor.AckTimeout + 1000);
            // Without waiting, the write counts as done once sent, here on 0x609, the request id
            // of node 9.
            Assert.True(editor.OD_Write(silent, false));
            Assert.Equal("609:23-00-21-01-01-00-00-00", Bus.Hex(bus.Transmitted.Last()));
        }
    }
}
