using System;
using System.Collections.Generic;
using System.Linq;
using CANopen;
using Stubs;

/// <summary>A CANopenPort on the gateway stand-in, recording what it transmits and receives.</summary>
sealed class Bus : IDisposable
{
    readonly GatewayLink link;
    readonly DataReceivedPump pump;
    readonly List<MessageEventArgs> transmitted = new List<MessageEventArgs>();
    readonly List<MessageEventArgs> received = new List<MessageEventArgs>();

    /// <summary>In canopen mode it returns once the stand-in is up: a node's heartbeat has come.</summary>
    public Bus(string mode, CommunicationType type = CommunicationType.CANopen) : this(GatewayLink.Start(mode), type)
    {
        if (type != CommunicationType.CANopen)
            return;
        Port.ReceiveMessage_Start();
        WaitFor(e => e.ReceiveID >= 0x700, 10000);
        Port.ReceiveMessage_Stop();
        // Waits 20 ms for frames still being delivered, then clears, so each test starts with
        // empty lists.
        System.Threading.Thread.Sleep(20);
        Clear();
    }

    public Bus(GatewayLink link, CommunicationType type = CommunicationType.CANopen)
    {
        this.link = link;
        Port = new CANopenPort(link.PortName, type);
        // The handlers and the readers run on different threads, so both lists are locked.
        Port.MessageTransmitted += (s, e) => { lock (transmitted) transmitted.Add(e); };
        Port.MessageReceive += (s, e) => { lock (received) received.Add(e); };
        pump = new DataReceivedPump(Port);
    }

    public CANopenPort Port { get; private set; }

    public MessageEventArgs[] Transmitted { get { lock (transmitted) return transmitted.ToArray(); } }

    /// <summary>What was received, heartbeats (0x700..0x77F) left out unless asked for.</summary>
    public MessageEventArgs[] Received(bool heartbeats = false)
    {
        lock (received)
            return received.Where(e => heartbeats || e.ReceiveID < 0x700 || e.ReceiveID > 0x77F).ToArray();
    }

    public void Clear()
    {
        lock (transmitted) transmitted.Clear();
        lock (received) received.Clear();
    }

    /// <summary>Waits up to the timeout for a received message that matches.</summary>
    public bool WaitFor(Func<MessageEventArgs, bool> match, int timeoutMs = 3000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
        while (DateTime.Now < end)
        {
            if (Received(true).Any(match))
                return true;
            System.Threading.Thread.Sleep(10);
        }
        return false;
    }

    public static string Hex(MessageEventArgs e)
    {
        return e.ReceiveID.ToString("X3") + ":" + BitConverter.ToString(e.ReceiveData);
    }

    public void Dispose()
    {
        Port.Dispose();
        pump.Dispose();
        link.Dispose();
    }
}
