namespace WinDasControl.EpecControler
{
    using System;
    using EpecCANopen.EpecCANUploader;
    using WinDasControl.DasControler;
    using WinDasControl.PrivatorControler;

    /// <summary>
    /// Two-point linear calibration. Two (analog, value) pairs define a line, and the analog range
    /// endpoints are mapped through that line to get the meter values.
    /// </summary>
    public sealed class CalibrationP2P : IDisposable
    {
        // CANopen-ObjectDirectory 접근 라이브러리
        EpecCANopen ODLib;

        // Pressure Transmitter 연결시 Low 전압
        double pnt1_Analog;
        // Pressure Transmitter 연결시 High 전압
        double pnt2_Analog;
        // 약속된 값인 Low
        double pnt1_Value;
        // 약속된 값인 High
        double pnt2_Value;
        // Scail
        double analog_Low;
        double analog_High;
        double unit;
        int MeterLow;
        int MeterHigh;

        bool epecNewCreate;

        /// <summary>
        /// The library is borrowed from the caller. Because epecNewCreate stays false, Dispose
        /// never disposes it.
        /// </summary>
        public CalibrationP2P(EpecCANopen epecliblary)
        {
            ODLib = epecliblary;
            epecNewCreate = false;
        }

        #region Degtructor
        public void Dispose()
        {
            pnt1_Analog = 0;
            pnt2_Analog = 0;
            pnt1_Value = 0;
            pnt2_Value = 0;
            analog_Low = 0;
            unit = 0;

            if (epecNewCreate) ODLib.Dispose();
            ODLib = null;
        }
        #endregion

        #region Proeprty
        /// <summary>
        /// 압력변환기가 연결된 상태에서의 Analog 전압
        /// </summary>
        public double Point1_Analog
        {
            set { pnt1_Analog = value; }
            get { return pnt1_Analog; }
        }
        /// <summary>
        /// 압력변환기가 연결된 상태에서의 Analog 압력
        /// </summary>
        public double Point1_Value
        {
            set { pnt1_Value = value; }
            get { return pnt1_Value; }
        }
        /// <summary>
        /// 압력변환기가 연결된 상태에서의 Analog 전압
        /// </summary>
        public double Point2_Analog
        {
            set { pnt2_Analog = value; }
            get { return pnt2_Analog; }
        }
        /// <summary>
        /// 압력변환기가 연결된 상태에서의 Analog 압력
        /// </summary>
        public double Point2_Value
        {
            set { pnt2_Value = value; }
            get { return pnt2_Value; }
        }
        /// <summary>
        /// 사용할 최소 1차 전압
        /// </summary>
        public double AnalogRange_Low
        {
            set { analog_Low = value; }
            get { return analog_Low; }
        }
        /// <summary>
        /// 사용할 최대 1차 전압
        /// </summary>
        public double AnalogRange_High
        {
            set { analog_High = value; }
            get { return analog_High; }
        }
        /// <summary>
        /// ZeroPoint~기준값까지의 프로퍼티 단위값
        /// </summary>
        public double Unit { set { unit = value; } }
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
            // pnt1_Analog and pnt2_Analog must differ, or the division gives an infinity or NaN.
            // For example, points (1 V, 0) and (5 V, 100) give a gain of 100 / 4 = 25.
            double GainValue = (pnt2_Value - pnt1_Value) / (pnt2_Analog - pnt1_Analog);
            // Offset is the intercept at 0 V. In the example: 0 - 1 * 25 = -25.
            double Offset = pnt1_Value - (pnt1_Analog * GainValue);

            // Each analog endpoint is mapped onto the line and then scaled by unit. With range
            // 1..5 V and unit 10: MeterLow = (25 - 25) * 10 = 0 and MeterHigh = (125 - 25) * 10 =
            // 1000.
            MeterLow = (int)Math.Round(
                (analog_Low * GainValue + Offset) * unit);

            MeterHigh = (int)Math.Round(
                (analog_High * GainValue + Offset) * unit);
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
            // Recomputes the meter values from the current properties before writing them.
            Calibration();

            PrivatorDataBlock param = new PrivatorDataBlock();

            // The low value is queued first, so it is written before the high value.
            param.Add(CANID.Empty, Index_High, Index_Low, SubIndex_MeterLow,
                    (byte)PrivatorObjectCommand.ObjectWrite_32Bit, MeterLow);

            param.Add(CANID.Empty, Index_High, Index_Low, SubIndex_MeterHigh,
               (byte)PrivatorObjectCommand.ObjectWrite_32Bit, MeterHigh);

            // Blocks until the node acknowledges. Returns the editor's result.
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
            // A unit of 0 falls back to 1.
            if (Unit == 0) Unit = 1;
            // The cast truncates toward zero rather than rounding. For example, 4.8 with unit 1 is
            // written as 4.
            int pAnalog_Low = (int)(this.analog_Low * Unit);
            int pAnalog_High = (int)(this.analog_High * Unit);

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
