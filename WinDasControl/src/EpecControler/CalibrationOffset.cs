namespace WinDasControl.EpecControler
{
    using System;
    using EpecCANopen.EpecCANUploader;
    using WinDasControl.DasControler;
    using WinDasControl.PrivatorControler;

    /// <summary>
    /// Turns a voltage reading taken at one temperature into zero and full-scale meter values, and
    /// writes them to a sensor object. The four input voltages and the unit must be set before
    /// calling Calibration.
    /// </summary>
    public sealed class CalibrationOffset : IDisposable
    {
        // CANopen-ObjectDirectory 접근 라이브러리
        private EpecCANopen ODLib;

        // 온도에 따라 변동되는 전압 (직접입력)
        double sensor_Value;
        // 온도하한에서의 전압 (직접입력)
        double sensorValue_Low;
        // 온도상한에서의 전압 (직접입력)
        double sensorValue_High;
        // 센서하한에서의 Analog값 (직접입력)
        double sensorAnalog_Low;
        // 센서상한에서의 Analog값 (직접입력)
        double sensorAnalog_High;
        // 단위
        double unit;
        // Zero Point에 대한 미터링값
        int MeterLow;
        // Full Scale에 대한 미터링값
        int MeterHigh;

        bool epecNewCreate;

        /// <summary>
        /// The library is borrowed from the caller. Because epecNewCreate stays false, Dispose only
        /// drops the reference and never disposes the library.
        /// </summary>
        public CalibrationOffset(EpecCANopen epecliblary)
        {
            ODLib = epecliblary;
            epecNewCreate = false;
        }

        #region Degtructor
        public void Dispose()
        {
            sensor_Value = 0;
            sensorValue_Low = 0;
            sensorValue_High = 0;
            sensorAnalog_Low = 0;
            sensorAnalog_High = 0;
            unit = 0;

            if (epecNewCreate) ODLib.Dispose();
            ODLib = null;
        }
        #endregion

        #region Proeprty
        /// <summary>
        /// 온도에 따라 변동되는 전압 (직접입력)
        /// </summary>
        public double Sensor_Value
        {
            set { sensor_Value = value; }
            get { return sensor_Value; }
        }
        /// <summary>
        /// 온도하한에서의 전압 (직접입력)
        /// </summary>
        public double SensorValue_Low
        {
            set { sensorValue_Low = value; }
            get { return sensorValue_Low; }
        }
        /// <summary>
        /// 온도상한에서의 전압 (직접입력)
        /// </summary>
        public double SensorValue_High
        {
            set { sensorValue_High = value; }
            get { return sensorValue_High; }
        }
        /// <summary>
        /// 센서하한에서의 Analog값 (직접입력)
        /// </summary>
        public double SensorAnalog_Low
        {
            set { sensorAnalog_Low = value; }
            get { return sensorAnalog_Low; }
        }
        /// <summary>
        /// 센서상한에서의 Analog값 (직접입력)
        /// </summary>
        public double SensorAnalog_High
        {
            set { sensorAnalog_High = value; }
            get { return sensorAnalog_High; }
        }
        /// <summary>
        /// 단위
        /// </summary>
        public double Unit
        {
            set { unit = value; }
            get { return unit; }
        }
        /// <summary>
        /// FullScale에 대한 미터링값
        /// </summary>
        /// <returns></returns>
        public int GetMeterHigh() { return MeterHigh; }
        /// <summary>
        /// ZeroPoint에 대한 미터링값
        /// </summary>
        /// <returns></returns>
        public int GetMeterLow() { return MeterLow; }
        #endregion

        /// <summary>
        /// 계산된 값으로 전압 변동에 대한 미터링기준인 최대미터링값과 최소미터링값을 얻는다.
        /// </summary>
        public void Calibration()
        {
            // When High equals Low this is 0/0, which gives NaN, and the NaN carries through to
            // both meter values.
            double pVoltageUnit = (sensorValue_High - sensorValue_Low) /
                (sensorValue_High - sensorValue_Low);
            // This is the midpoint of the low and high voltages. For example, with Low 1 and High
            // 5 the midpoint is 3.
            double pVoltageCenter = ((sensorValue_High - sensorValue_Low) / 2) +
                sensorValue_Low;

            // This is how far the measured voltage sits from the midpoint. For example, Low 1,
            // High 5 and sensor 3.5 give (3.5 - 3) * 1 = 0.5.
            double pChangedUnitValue =
                (sensor_Value - pVoltageCenter) *
                pVoltageUnit;

            // Both bounds are shifted by the same amount and then scaled by unit. Continuing the
            // example with unit 100: MeterLow = (1 - 0.5) * 100 = 50 and MeterHigh = (5 - 0.5) *
            // 100 = 450. Math.Round rounds halves to the even neighbour.
            MeterLow = (int)Math.Round((sensorValue_Low - pChangedUnitValue) * unit);
            MeterHigh = (int)Math.Round((sensorValue_High - pChangedUnitValue) * unit);
        }

        /// <summary>
        /// 계산된 값으로 전압 변동에 대한 미터링기준인 최대미터링값과 최소미터링값을 Sensor Object에 설정한다.
        /// </summary>
        /// <param name="Index_High"></param>
        /// <param name="Index_Low"></param>
        /// <param name="SubIndex_MeterHigh"></param>
        /// <param name="SubIndex_MeterLow"></param>
        public bool Calibration(byte Index_High, byte Index_Low,
            byte SubIndex_MeterHigh, byte SubIndex_MeterLow)
        {
            // Recomputes MeterLow and MeterHigh, so the values written always match the current
            // properties.
            Calibration();

            PrivatorDataBlock param = new PrivatorDataBlock();

            // Entries are written in the order they are added, so the low value goes out before
            // the high value. Both are 32-bit writes to the same index.
            param.Add(CANID.Empty, Index_High, Index_Low, SubIndex_MeterLow,
                    (byte)PrivatorObjectCommand.ObjectWrite_32Bit, MeterLow);

            param.Add(CANID.Empty, Index_High, Index_Low, SubIndex_MeterHigh,
               (byte)PrivatorObjectCommand.ObjectWrite_32Bit, MeterHigh);

            // Waits for the node to acknowledge. The result is passed back unchanged.
            bool written = ODLib.OD_Write(param, true);

            param.Clear();
            return written;
        }

        /// <summary>
        /// 제로/풀스캘일 미터링 값을 리셋한다.
        /// </summary>
        /// <param name="Index_High"></param>
        /// <param name="Index_Low"></param>
        /// <param name="SubIndex_MeterHigh"></param>
        /// <param name="SubIndex_MeterLow"></param>
        /// <param name="Reset_MeterHigh"></param>
        /// <param name="Reset_MeterLow"></param>
        public bool Reset(byte Index_High, byte Index_Low,
            byte SubIndex_MeterHigh, byte SubIndex_MeterLow,
            int Reset_MeterHigh, int Reset_MeterLow)
        {
            PrivatorDataBlock param = new PrivatorDataBlock();

            param.Add(CANID.Empty, Index_High, Index_Low, SubIndex_MeterLow,
                (byte)PrivatorObjectCommand.ObjectWrite_32Bit, Reset_MeterLow);

            param.Add(CANID.Empty, Index_High, Index_Low, SubIndex_MeterHigh,
                (byte)PrivatorObjectCommand.ObjectWrite_32Bit, Reset_MeterHigh);

            bool written = ODLib.OD_Write(param, true);

            param.Clear();
            return written;
        }

        /// <summary>
        /// 신호 명확성을 위해 임의의 Sensor 기준을 추가한다.
        /// </summary>
        /// <param name="Index_High"></param>
        /// <param name="Index_Low"></param>
        /// <param name="SubIndex_AnalogHigh"></param>
        /// <param name="SubIndex_AnalogLow"></param>
        /// <param name="Unit"></param>
        public bool AnalogRange(byte Index_High, byte Index_Low,
            byte SubIndex_AnalogHigh,
            byte SubIndex_AnalogLow,
            double Unit)
        {
            // A unit of 0 is treated as 1, so the raw analog values are written as they are.
            if (Unit == 0) Unit = 1;
            // The cast truncates toward zero, whereas Calibration uses Math.Round. For example,
            // 2.7 with unit 1 is written as 2.
            int pAnalog_Low = (int)(this.sensorAnalog_Low * Unit);
            int pAnalog_High = (int)(this.sensorAnalog_High * Unit);

            PrivatorDataBlock param = new PrivatorDataBlock();

            param.Add(CANID.Empty, Index_High, Index_Low, SubIndex_AnalogLow,
                (byte)PrivatorObjectCommand.ObjectWrite_32Bit, pAnalog_Low);

            param.Add(CANID.Empty, Index_High, Index_Low, SubIndex_AnalogHigh,
                (byte)PrivatorObjectCommand.ObjectWrite_32Bit, pAnalog_High);

            bool written = ODLib.OD_Write(param, true);

            param.Clear();
            return written;
        }
    }
}
