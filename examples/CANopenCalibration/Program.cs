using System;
using System.Globalization;
using CANopen;
using Stubs;

namespace CANopenCalibration
{
    /// <summary>
    /// Calibrates a sensor on a CANopen node of the gateway stand-in, and writes the limits to its index 0x2100
    /// (subindex 1 the low limit, 2 the high one).
    /// Usage: CANopenCalibration.exe NodeID AnalogLow MeterLow AnalogHigh MeterHigh Unit
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 6)
            {
                Console.WriteLine("Usage: CANopenCalibration.exe NodeID AnalogLow MeterLow AnalogHigh MeterHigh Unit");
                return 1;
            }
            byte node = byte.Parse(args[0]);
            double[] values = Array.ConvertAll(args, a => double.Parse(a, CultureInfo.InvariantCulture));

            // the host's part: the gateway stand-in with the node running, and Mono's DataReceived
            using (GatewayLink link = GatewayLink.Start("canopen " + node))
            using (CANopenPort port = new CANopenPort(link.PortName, CommunicationType.CANopen))
            using (new DataReceivedPump(port))
            {
                port.MessageTransmitted += (s, e) => Console.WriteLine("TX {0:X3}: {1}", e.ReceiveID, BitConverter.ToString(e.ReceiveData));
                port.MessageReceive += (s, e) => Console.WriteLine("RX {0:X3}: {1}", e.ReceiveID, BitConverter.ToString(e.ReceiveData));
                port.ReceiveMessage_Start();

                CalibrationRange calibration = new CalibrationRange(new CANObjectEditor(port));
                calibration.CalibrationAnalog_Low = values[1];
                calibration.CalibrationMeter_Low = values[2];
                calibration.CalibrationAnalog_High = values[3];
                calibration.CalibrationMeter_High = values[4];
                calibration.Unit = values[5];
                calibration.Calibration(node, 0x21, 0x00, 2, 1);
                port.ReceiveMessage_Stop();

                Console.WriteLine("Meter low {0}, meter high {1} (analog range {2} to {3})",
                    calibration.GetMeterLow(), calibration.GetMeterHigh(), calibration.AnalogRange_Low, calibration.AnalogRange_High);
            }
            return 0;
        }
    }
}
