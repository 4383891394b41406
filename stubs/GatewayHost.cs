// Stand-ins for the host's part of the serial link, used by the tests and the CANopen example:
// - GatewayLink starts socat with a pseudo-terminal at a path, its far end a command such as the gateway
//   stand-in (Gateway.exe), and stops that socat, by its own process id, on Dispose.
// - DataReceivedPump raises SerialPort.DataReceived for a CANopenPort, as .NET Framework does on Windows:
//   Mono's SerialPort never raises it (its internal OnDataReceived is never called), so this polls the
//   port's SerialPort (private field serialPort) and calls OnDataReceived while bytes wait to be read.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using CANopen;

namespace Stubs
{
    public sealed class GatewayLink : IDisposable
    {
        private readonly Process socat;

        public GatewayLink(string farEnd)
        {
            PortName = Path.Combine(Path.GetTempPath(), "canlink-" + Guid.NewGuid().ToString("N"));
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + PortName + " " + farEnd) { UseShellExecute = false });
            for (int i = 0; i < 100 && !File.Exists(PortName); i++)
                Thread.Sleep(50);
        }

        /// <summary>socat's far end running the gateway stand-in next to this program, in canopen or custom mode.</summary>
        public static GatewayLink Start(string mode)
        {
            string gateway = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Gateway.exe");
            return new GatewayLink("EXEC:\"mono " + gateway + " " + mode + "\"");
        }

        public string PortName { get; private set; }

        public void Dispose()
        {
            if (!socat.HasExited)
                socat.Kill();
            socat.WaitForExit();
            File.Delete(PortName);
        }
    }

    public sealed class DataReceivedPump : IDisposable
    {
        private static readonly FieldInfo serialPortField = typeof(CANopenPort).GetField("serialPort", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo onDataReceived = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
        private static readonly object chars = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null);
        private readonly Thread thread;
        private volatile bool running = true;

        public DataReceivedPump(CANopenPort port)
        {
            thread = new Thread(() =>
            {
                while (running)
                {
                    try
                    {
                        SerialPort serialPort = (SerialPort)serialPortField.GetValue(port);
                        if (serialPort != null && serialPort.IsOpen && serialPort.BytesToRead > 0)
                            onDataReceived.Invoke(serialPort, new[] { chars });
                    }
                    catch (Exception)
                    {
                        // the port was closed while it was polled
                    }
                    Thread.Sleep(2);
                }
            }) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            running = false;
            thread.Join();
        }
    }
}
