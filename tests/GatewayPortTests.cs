using System;
using System.Collections.Generic;
using System.Threading;
using CANopen;
using Stubs;
using Xunit;

public class GatewayPortTests
{
    [Fact]
    public void Smoke()
    {
        using (GatewayLink link = GatewayLink.Start("canopen 5"))
        {
            CANopenPort port = new CANopenPort(link.PortName, CommunicationType.CANopen);
            List<MessageEventArgs> got = new List<MessageEventArgs>();
            port.MessageReceive += (s, e) => { lock (got) got.Add(e); };
            using (new DataReceivedPump(port))
            {
                port.ReceiveMessage_Start();
                port.TransmitMessage(0x605, new byte[] { 0x2B, 0x00, 0x21, 0x01, 0x10, 0x00, 0x00, 0x00 });
                Thread.Sleep(1000);
                port.PortClose();
            }
            lock (got) foreach (var e in got) Console.WriteLine(e.ReceiveID.ToString("X") + " " + BitConverter.ToString(e.ReceiveData));
            Assert.NotEmpty(got);
        }
    }
}
