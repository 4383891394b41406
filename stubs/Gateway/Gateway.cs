// Stand-in for the serial CAN gateway and the CAN nodes on its bus (a device these machines lack).
// It runs on the far end of a pseudo-terminal, reading the host's bytes on stdin and answering on stdout:
//   socat pty,raw,echo=0,link=PATH EXEC:"mono Gateway.exe canopen 5 6"
//   socat pty,raw,echo=0,link=PATH EXEC:"mono Gateway.exe custom"
// canopen N...: the nodes N run. Each F0 84 frame's checksum is checked. An SDO write (2F/2B/27/23) to
//   0x600+N is stored in node N's dictionary and answered on 0x580+N with 60 idxL idxH sub 00 00 00 00;
//   a write to 0x1000 (device type, read-only) is answered with the abort 80 idxL idxH sub 02 00 01 06.
//   Every 100 ms each node sends the heartbeat 05 on 0x700+N. All frames sent use the F0 85 receive flag.
// custom: each valid frame F0 idL idH data(8) crc E0 is answered with the same 8 bytes on ID - 0x80,
//   as the DAS unit answers 0x0602 on 0x0582.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

static class Gateway
{
    static readonly Stream output = Console.OpenStandardOutput();
    static readonly Dictionary<Tuple<uint, ushort, byte>, byte[]> dictionary = new Dictionary<Tuple<uint, ushort, byte>, byte[]>();
    static List<uint> nodes;

    static int Main(string[] args)
    {
        bool custom = args.Length > 0 && args[0] == "custom";
        nodes = args.Skip(1).Select(uint.Parse).ToList();
        if (!custom)
            new Thread(Heartbeats) { IsBackground = true }.Start();

        Stream input = Console.OpenStandardInput();
        List<byte> frame = new List<byte>();
        int b;
        while ((b = input.ReadByte()) >= 0)
        {
            if (frame.Count == 0 && b != 0xF0)
                continue;
            frame.Add((byte)b);
            if (!custom && frame.Count == 2 && b != 0x84)
            {
                frame.Clear();
                continue;
            }
            int length = custom ? 13 : frame.Count > 2 ? frame[2] + 5 : int.MaxValue;
            if (frame.Count < length)
                continue;
            byte[] bytes = frame.ToArray();
            frame.Clear();
            if (bytes[length - 1] != 0xE0 || bytes[length - 2] != Sum(bytes, 1, length - 3))
                continue;
            if (custom)
                Send(CustomFrame((uint)(bytes[1] | bytes[2] << 8) - 0x80, bytes.Skip(3).Take(8).ToArray()));
            else
                Sdo(BitConverter.ToUInt32(bytes, 3), bytes.Skip(7).Take(length - 9).ToArray());
        }
        return 0;
    }

    static void Sdo(uint id, byte[] data)
    {
        uint node = id - 0x600;
        if (id < 0x600 || !nodes.Contains(node) || data.Length < 8 || !new byte[] { 0x2F, 0x2B, 0x27, 0x23 }.Contains(data[0]))
            return;
        ushort index = (ushort)(data[1] | data[2] << 8);
        byte[] answer;
        if (index == 0x1000)
        {
            answer = new byte[] { 0x80, data[1], data[2], data[3], 0x02, 0x00, 0x01, 0x06 };
        }
        else
        {
            lock (dictionary)
                dictionary[Tuple.Create(node, index, data[3])] = data.Skip(4).ToArray();
            answer = new byte[] { 0x60, data[1], data[2], data[3], 0, 0, 0, 0 };
        }
        Send(CANopenFrame(0x580 + node, answer));
    }

    static void Heartbeats()
    {
        while (true)
        {
            foreach (uint node in nodes)
                Send(CANopenFrame(0x700 + node, new byte[] { 0x05 }));
            Thread.Sleep(100);
        }
    }

    static byte[] CANopenFrame(uint id, byte[] data)
    {
        byte[] frame = new byte[data.Length + 9];
        frame[0] = 0xF0;
        frame[1] = 0x85;
        frame[2] = (byte)(data.Length + 4);
        BitConverter.GetBytes(id).CopyTo(frame, 3);
        data.CopyTo(frame, 7);
        return Close(frame);
    }

    static byte[] CustomFrame(uint id, byte[] data)
    {
        byte[] frame = new byte[13];
        frame[0] = 0xF0;
        frame[1] = (byte)id;
        frame[2] = (byte)(id >> 8);
        data.CopyTo(frame, 3);
        return Close(frame);
    }

    static byte[] Close(byte[] frame)
    {
        frame[frame.Length - 2] = Sum(frame, 1, frame.Length - 3);
        frame[frame.Length - 1] = 0xE0;
        return frame;
    }

    static byte Sum(byte[] bytes, int from, int to)
    {
        int sum = 0;
        for (int i = from; i <= to; i++)
            sum += bytes[i];
        return (byte)sum;
    }

    static void Send(byte[] frame)
    {
        lock (output)
        {
            output.Write(frame, 0, frame.Length);
            output.Flush();
        }
    }
}
