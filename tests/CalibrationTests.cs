/*
 * Runs the calibration classes against CANopen node 5 through Bus, and checks both the limits they
 * compute and the SDO frames sent and answered. Frames are compared as ID:hex text, with 605 the
 * request and 585 the node's answer. Each check clears the recorded traffic so the next step sees
 * only its own frames.
 */
using System.Linq;
using CANopen;
using Xunit;

public class CalibrationTests
{
    // Each calibration writes its limits to node 5, index 0x2100: the low one on subindex 1, the high one on 2.
    static void AssertWritten(Bus bus, string low, string high)
    {
        // A frame such as 2B-00-21-01-E7-FF-FF-FF reads as command 2B, index 0x2100 low byte
        // first, subindex 1, and -25 as four little-endian bytes. The low limit must be sent
        // before the high one.
        Assert.Equal(new[] { "605:" + low, "605:" + high }, bus.Transmitted.Select(Bus.Hex));
        // Received leaves heartbeats out, so only the two confirmations, 60 with zero data,
        // remain.
        Assert.Equal(new[] { "585:60-00-21-01-00-00-00-00", "585:60-00-21-02-00-00-00-00" }, bus.Received().Select(Bus.Hex));
        bus.Clear();
    }

    [Fact]
    public void CalibrationRangeWritesTheMeterLimitsAndItsResetAndAnalogRange()
    {
        using (Bus bus = new Bus("canopen 5"))
        {
            CalibrationRange range = new CalibrationRange(new CANObjectEditor(bus.Port));
            range.CalibrationMeter_High = 100;
            range.AnalogRange_Low = 400;
            range.AnalogRange_High = 4600;
            range.Unit = 10;
            Assert.True(range.Calibration(5, 0x21, 0x00, 2, 1));
            Assert.Equal(-25, range.GetMeterLow());
            // These are the values sent: -25 as E7-FF-FF-FF and 1025, which is 0x0401, as
            // 01-04-00-00.
            Assert.Equal(1025, range.GetMeterHigh());
            AssertWritten(bus, "2B-00-21-01-E7-FF-FF-FF", "2B-00-21-02-01-04-00-00");

            // The bytes show 7 going to subindex 2 and -7 to subindex 1.
            Assert.True(range.Reset(5, 0x21, 0x00, 2, 1, 7, -7));
            AssertWritten(bus, "2B-00-21-01-F9-FF-FF-FF", "2B-00-21-02-07-00-00-00");

            Assert.True(range.AnalogRange(5, 0x21, 0x00, 2, 1, 0));
            // The analog range goes out unchanged: 400 is 0x0190 and 4600 is 0x11F8.
            AssertWritten(bus, "2B-00-21-01-90-01-00-00", "2B-00-21-02-F8-11-00-00");

            // the node refuses a write to its device type 0x1000: the calibration says so
            Assert.False(range.Calibration(5, 0x10, 0x00, 2, 1));
            // The node answers 80 with abort code 0x06010002, a write to a read-only object, and
            // that answer is the only one received.
            Assert.Equal(new[] { "585:80-00-10-01-02-00-01-06" }, bus.Received().Select(Bus.Hex));
        }
    }

    [Fact]
    public void CalibrationOffsetWritesTheLimitsAroundTheMeasuredSignal()
    {
        using (Bus bus = new Bus("canopen 5"))
        {
            CalibrationOffset offset = new CalibrationOffset(new CANObjectEditor(bus.Port));
            offset.CalibrationAnalog = 2600;
            offset.MeterRange_High = 100;
            offset.Unit = 10;
            Assert.True(offset.Calibration(5, 0x21, 0x00, 2, 1));
            Assert.Equal(-525, offset.GetMeterLow());
            Assert.Equal(475, offset.GetMeterHigh());
            // -525 is 0xFFFFFDF3 and 475 is 0x01DB, two limits 1000 apart.
            AssertWritten(bus, "2B-00-21-01-F3-FD-FF-FF", "2B-00-21-02-DB-01-00-00");
        }
    }

    [Fact]
    public void SensorCalibrationZeroAndRangeModes()
    {
        using (Bus bus = new Bus("canopen 5"))
        {
            SensorCalibration sensor = new SensorCalibration(new CANObjectEditor(bus.Port));
            sensor.MeterRange_End = 100;
            sensor.Multiply = 10;
            sensor.Type = SensorCalibration.CalibrationType.Zero;
            sensor.SensorSignal = 2600;
            Assert.True(sensor.ParameterSave(5, 0x2100, 1, 2, ObjectDataType.DINT));
            Assert.Equal(new[] { -525, 475 }, new[] { sensor.MeterLow, sensor.MeterHigh });
            // With DINT, ParameterSave sends command 23, a four-byte SDO write, where
            // CalibrationRange sent 2B.
            AssertWritten(bus, "23-00-21-01-F3-FD-FF-FF", "23-00-21-02-DB-01-00-00");

            // Range: the signal at Start and the signal at Stop are the two ends of the meter range
            sensor.Type = SensorCalibration.CalibrationType.Rnage;
            sensor.Start = true;
            sensor.SensorSignal = 1000;
            sensor.SensorSignal = 1500;
            sensor.Stop = true;
            sensor.SensorSignal = 3000;
            sensor.SensorSignal = 3500;
            sensor.ParameterSave(5, 0x2100, 1, 2, ObjectDataType.DINT);
            Assert.Equal(new[] { -250, 1750 }, new[] { sensor.MeterLow, sensor.MeterHigh });
            // -250 is written as 06-FF-FF-FF and 1750, which is 0x06D6, as D6-06-00-00.
            AssertWritten(bus, "23-00-21-01-06-FF-FF-FF", "23-00-21-02-D6-06-00-00");
        }
    }

    [Fact]
    public void EpecCalibrationsWriteThroughEpecCANopen()
    {
        using (Bus bus = new Bus("canopen 5"))
        {
            // The node is fixed inside EpecCANopen, so the Epec calibrations take only index and
            // subindex arguments.
            EpecCANopen.EpecCANUploader.EpecCANopen epec = new EpecCANopen.EpecCANUploader.EpecCANopen(bus.Port, 5);
            WinDasControl.EpecControler.CalibrationOffset offset = new WinDasControl.EpecControler.CalibrationOffset(epec);
            offset.SensorValue_High = 100;
            offset.Sensor_Value = 60;
            offset.Unit = 10;
            Assert.True(offset.Calibration(0x21, 0x00, 2, 1));
            Assert.Equal(new[] { -100, 900 }, new[] { offset.GetMeterLow(), offset.GetMeterHigh() });
            AssertWritten(bus, "23-00-21-01-9C-FF-FF-FF", "23-00-21-02-84-03-00-00");

            WinDasControl.EpecControler.CalibrationP2P p2p = new WinDasControl.EpecControler.CalibrationP2P(epec);
            p2p.Point1_Analog = 1000;
            p2p.Point2_Analog = 3000;
            p2p.Point2_Value = 100;
            p2p.AnalogRange_Low = 500;
            p2p.AnalogRange_High = 4500;
            p2p.Unit = 10;
            Assert.True(p2p.Calibration(0x21, 0x00, 2, 1));
            Assert.Equal(new[] { -250, 1750 }, new[] { p2p.GetMeterLow(), p2p.GetMeterHigh() });
            // Points at 1000 and 3000 give the same limits and frames as the Range mode of
            // SensorCalibration.
            AssertWritten(bus, "23-00-21-01-06-FF-FF-FF", "23-00-21-02-D6-06-00-00");
        }
    }
}
