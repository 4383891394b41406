/*
 * Drives CANopenPort through Bus, which is built from a link description. The tests use its opened
 * Port, the frames it records as sent (Transmitted) and received (Received), and WaitFor, which
 * blocks until a receive event matches a predicate. The cases are: one SDO request and its answer;
 * reopening after a failed open; a custom link that shifts the id; a frame with a bad checksum
 * being dropped; and node scanning whose waits pump the WinForms message loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CANopen;
using Stubs;
using Xunit;

public class GatewayPortTests
{
    [Fact]
    public void CANopenFrameReachesTheNodeAndItsAnswerIsReceivedUntilReceivingStops()
    {
        using (Bus bus = new Bus("canopen 5"))
        {
            Assert.True(bus.Port.PortIsOpen);
            Assert.Contains("canlink-", bus.Port.PortName);
            bus.Port.ReceiveMessage_Start();
            // A CANopen expedited SDO download of two bytes (command 0x2B) to index 0x2100,
            // subindex 1. It goes out on 0x605, the request COB-ID of node 5 (0x600 + 5).
            byte[] sdo = { 0x2B, 0x00, 0x21, 0x01, 0x10, 0x00, 0x00, 0x00 };
            bus.Port.TransmitMessage(0x605, sdo);

            Assert.Equal(new[] { "605:2B-00-21-01-10-00-00-00" }, bus.Transmitted.Select(Bus.Hex));
            // The answer comes on 0x585 (0x580 + 5) with command 0x60, the download confirmation;
            // the wait on 0x705 then expects node 5's heartbeat.
            Assert.True(bus.WaitFor(e => e.ReceiveID == 0x585));
            MessageEventArgs answer = bus.Received().Single();
            Assert.Equal(8, answer.ReceiveLength);
            Assert.Equal("585:60-00-21-01-00-00-00-00", Bus.Hex(answer));
            Assert.True(bus.WaitFor(e => e.ReceiveID == 0x705));

            bus.Port.ReceiveMessage_Stop();
            // The short sleep lets frames already in flight land before Clear, so the 500 ms
            // window afterwards only sees frames arriving once receiving has stopped.
            Thread.Sleep(50);
            bus.Clear();
            Thread.Sleep(500);
            Assert.Empty(bus.Received(true));

            bus.Port.PortClose();
            Assert.False(bus.Port.PortIsOpen);
            // Closing resets the name to "none" as well as clearing the open flag.
            Assert.Equal("none", bus.Port.PortName);
        }
    }

    [Fact]
    public void PortThatFailedToOpenCanBeOpenedAgain()
    {
        using (GatewayLink link = GatewayLink.Start("custom"))
        using (CANopenPort port = new CANopenPort(CommunicationType.Custom))
        {
            // A wrong port name throws but leaves the port closed and reusable, as the successful
            // open of the right name shows next.
            Assert.ThrowsAny<Exception>(() => port.PortOpen(link.PortName + "-missing"));
            Assert.False(port.PortIsOpen);
            port.PortOpen(link.PortName);
            Assert.True(port.PortIsOpen);
            Assert.Equal(link.PortName, port.PortName);
        }
    }

    [Fact]
    public void CustomFrameComesBackOnTheIdLess0x80()
    {
        using (Bus bus = new Bus("custom", CommunicationType.Custom))
        {
            bus.Port.ReceiveMessage_Start();
            bus.Port.TransmitMessage(0x0602, new byte[] { 0x23, 0x00, 0x21, 0x01, 0xFF, 0x0A, 0x0D, 0x80 });
            Assert.True(bus.WaitFor(e => true));
            // Sent on 0x602 and received on 0x582, since 0x602 - 0x80 = 0x582, with the eight data
            // bytes unchanged.
            Assert.Equal("582:23-00-21-01-FF-0A-0D-80", Bus.Hex(bus.Received().Single()));
        }
    }

    [Fact]
    public void FrameWithAWrongChecksumIsDroppedAndTheNextGoodFrameIsReceived()
    {
        // far end: after a second, a heartbeat frame of 0x701 with a wrong checksum, then a good one of 0x702
        string frames = Path.GetTempFileName();
        File.WriteAllBytes(frames, new byte[] {
            0xF0, 0x85, 0x05, 0x01, 0x07, 0x00, 0x00, 0x05, 0x99, 0xE0,
            0xF0, 0x85, 0x05, 0x02, 0x07, 0x00, 0x00, 0x05, 0x98, 0xE0 });
        try
        {
            using (Bus bus = new Bus(new GatewayLink("\"SYSTEM:sleep 1; cat " + frames + "; sleep 5\"")))
            {
                bus.Port.ReceiveMessage_Start();
                // WaitFor returns at the first received frame; the 200 ms sleep gives a second
                // frame time to arrive, so the check shows the bad frame was not also delivered.
                Assert.True(bus.WaitFor(e => true));
                Thread.Sleep(200);
                Assert.Equal(new[] { "702:05" }, bus.Received(true).Select(Bus.Hex));
            }
        }
        finally
        {
            File.Delete(frames);
        }
    }

    [Fact]
    public void NodeScanCountsARunningNodeAndFlagsASilentOne()
    {
        using (Bus bus = new Bus("canopen 5"))
        {
            bus.Port.ScanNode_Start(0x705, 1);
            // Starting 0x706 a second time adds no entry, so Status holds two.
            bus.Port.ScanNode_Start(0x706, 1);
            bus.Port.ScanNode_Start(0x706, 1);
            Assert.Equal(2, bus.Port.Status.Count);

            // first is read after one second, so the later check shows the count keeps rising
            // rather than only being non-zero.
            DoEvents(1000);
            uint first = bus.Port.Status[0].ReceiveCount;
            DoEvents(1200);
            NodeStatus running = bus.Port.Status.Single(n => n.COB_ID == 0x705);
            NodeStatus silent = bus.Port.Status.Single(n => n.COB_ID == 0x706);
            Assert.True(first > 0 && running.ReceiveCount > first, first + " then " + running.ReceiveCount);
            Assert.False(running.isError);
            Assert.Equal(0u, silent.ReceiveCount);
            Assert.True(silent.isError);

            // Stopping one id removes only its entry, and the running node keeps being counted
            // afterwards.
            bus.Port.ScanNode_Stop(0x706);
            Assert.Equal(new uint[] { 0x705 }, bus.Port.Status.Select(n => n.COB_ID));
            uint beforeStop = running.ReceiveCount;
            DoEvents(1200);
            Assert.True(running.ReceiveCount > beforeStop, beforeStop + " then " + running.ReceiveCount);
            Assert.False(running.isError);
            bus.Port.ScanNode_AllStop();
            Assert.Null(bus.Port.Status);
        }
    }

    /// <summary>
    /// Waits by pumping the WinForms message queue every 10 ms instead of one long Thread.Sleep, so
    /// work delivered as window messages still runs on this thread during the wait.
    /// </summary>
    static void DoEvents(int ms)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        while (DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }
}
