/*
 * Derives two integer gauge limits from sensor readings and writes them to a CAN object
 * dictionary. In Zero mode it zeroes on the current reading. In Range mode it fits a line through
 * two readings captured at the start and end of a known meter range. Start and Stop arm one-shot
 * captures that the next SensorSignal assignment fills. Calibration() turns those readings into
 * MeterLow and MeterHigh according to Type, and ParameterSave runs it and writes both limits
 * through the CANObjectEditor.
 */
using System;

namespace CANopen
{   /// <summary>
    /// 量測範圍的校正回路
    /// </summary>
    public class SensorCalibration
    {
        /// <summary>
        /// 校正模式 Zero歸零  Range量測實際範圍
        /// </summary>
        public enum CalibrationType
        {
            /// <summary>
            /// Rnage is the enum's zero value, so a new instance's Type is Rnage until assigned.
            /// </summary>
            Rnage, Zero
        }
        private bool calc_Start, calc_Stop, trig_Calibration, enable, trig_Start, trig_Stop;
        /// <summary>
        /// CAN物件庫的實例
        /// </summary>
        private CANObjectEditor ODLib;
        /// <summary>
        /// 類比信號
        /// </summary>
        private double InputSig;
        /// <summary>
        /// 紀錄啟動時的類比信號
        /// </summary>
        private double InputStart;
        /// <summary>
        /// 紀錄結束時的類比信號
        /// </summary>
        private double InputStop;

        /// <summary>
        /// 量規範圍起始值
        /// </summary>
        private double meterRange_Start;
        /// <summary>
        /// 量規範圍結束點
        /// </summary>
        private double meterRange_End;
        /// <summary>
        /// 設備類比量範圍下限值
        /// </summary>
        private double signalRange_Low;
        /// <summary>
        /// 設備類比量範圍上限值
        /// </summary>
        private double signalRange_High;
        /// <summary>
        /// 資料傳遞時所需要進行的相乘
        /// </summary>
        private Double multiply;
        /// <summary>
        /// 計算更新後的量規上界
        /// </summary>
        private int meterHigh;
        /// <summary>
        /// 計算更新後的量規下界
        /// </summary>
        private int meterLow;
        /// <summary>
        /// 進行校正時的校正功能
        /// </summary>
        private CalibrationType type;


        /// <summary>
        /// 初始啟動
        /// </summary>
        /// <param name="epecliblary">CAN物件庫的實例</param>
        public SensorCalibration(CANObjectEditor epecliblary)
        {
            ODLib = epecliblary;
            SensorSignal = 0;
            MeterRange_Start = 0;
            MeterRange_End = 0;
            SignalRange_Low = 500;
            // Multiply is not assigned here and starts at 0, which scales any finite computed
            // limit to 0 until it is set.
            SignalRange_High = 4500;
        }
        /// <summary>
        /// 釋放實例
        /// </summary>
        public void Dispose()
        {
            ODLib = null;
        }
        /// <summary>
        /// 使能 進行開關
        /// </summary>
        public bool Enable
        {
            get { return enable; }
            set
            {
                enable = value;
                // Disabling discards both captures; the capture logic in SensorSignal does not
                // read this flag.
                if (!value)
                {
                    InputStart = 0;
                    InputStop = 0;
                }
            }
        }
        /// <summary>
        /// 將目前的信號記憶為量規起始點
        /// </summary>
        public bool Start
        {
            get { return calc_Start; }
            set
            {
                calc_Start = value;
                // Setting Start true re-arms the capture, so the next SensorSignal value becomes
                // InputStart even if one was already taken.
                if (value)
                    if (trig_Start)
                        trig_Start = false;
                // Any assignment to Start clears Stop, and any to Stop clears Start, so at most
                // one capture is armed at a time.
                if (calc_Stop) calc_Stop = false;
            }
        }
        /// <summary>
        /// 將目前的信號記憶為量規結束點
        /// </summary>
        public bool Stop
        {
            get { return calc_Stop; }
            set
            {
                calc_Stop = value;
                if (calc_Start) calc_Start = false;
                // Any assignment to Stop re-arms its capture, whereas Start re-arms only when set
                // true.
                if (trig_Stop)
                    trig_Stop = false;
            }
        }
        /// <summary>
        /// 設施類比信號
        /// </summary>
        public double SensorSignal
        {
            get { return InputSig; }
            set
            {
                InputSig = value;
                // Each arming captures once: the first value after Start is set true is kept in
                // InputStart, and later values only update InputSig until Start is set again; Stop
                // works the same for InputStop.
                if (Start && !trig_Start)
                {
                    InputStart = value;
                    trig_Start = true;
                }
                if (Stop && !trig_Stop)
                {
                    InputStop = value;
                    trig_Stop = true;
                }
            }
        }
        /// <summary>
        /// 量規範圍起始定義值
        /// </summary>
        public double MeterRange_Start
        {
            get { return meterRange_Start; }
            set { meterRange_Start = value; }
        }
        /// <summary>
        /// 量規範圍結束定義值
        /// </summary>
        public double MeterRange_End
        {
            get { return meterRange_End; }
            set { meterRange_End = value; }
        }
        /// <summary>
        ///  設備類比量範圍下限值
        /// </summary>
        public double SignalRange_Low
        {
            get { return signalRange_Low; }
            set { signalRange_Low = value; }
        }
        /// <summary>
        /// 設備類比量範圍上限值
        /// </summary>
        public double SignalRange_High
        {
            get { return signalRange_High; }
            set { signalRange_High = value; }
        }
        /// <summary>
        /// 資料傳遞時所需要進行的相乘
        /// </summary>
        public Double Multiply
        {
            get { return multiply; }
            set { multiply = value; }
        }
        /// <summary>
        /// 計算後的量規上界
        /// </summary>
        public int MeterHigh
        {
            get { return meterHigh; }
            set { meterHigh = value; }
        }
        /// <summary>
        /// 計算後的量規下界
        /// </summary>
        public int MeterLow
        {
            get { return meterLow; }
            set { meterLow = value; }
        }
        /// <summary>
        /// 使用何種校正方式進行校正
        /// </summary>
        public CalibrationType Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// 進行量規工程換算
        /// </summary>
        public void Calibration()
        {
            double a, x;
            switch (Type)
            {
                case CalibrationType.Zero:
                    // Same mapping as CalibrationOffset: meter 0..100 over signal 500..4500,
                    // reading 1000 and Multiply 1 give MeterLow -12 and MeterHigh 88.
                    a = (MeterRange_End - MeterRange_Start) / (SignalRange_High - SignalRange_Low);
                    x = (InputSig - SignalRange_Low) * a + MeterRange_Start;
                    MeterLow = (int)Math.Round((MeterRange_Start - x) * Multiply);
                    MeterHigh = (int)Math.Round((MeterRange_End - x) * Multiply);
                    break;
                case CalibrationType.Rnage:
                    // Treats the captures as points (InputStart, MeterRange_Start) and (InputStop,
                    // MeterRange_End): captures 1000 and 3000 with meter 0..100 give slope a =
                    // 0.05 and intercept x = -50.
                    a = (MeterRange_End - MeterRange_Start) / (InputStop - InputStart);
                    x = MeterRange_Start - (InputStart * a);

                    // Evaluates that line at the device's signal limits: with 500..4500 and
                    // Multiply 1, MeterLow = round(25 - 50) = -25 and MeterHigh = round(225 - 50)
                    // = 175.
                    MeterLow = (int)Math.Round((((SignalRange_Low) * (a)) + x) * Multiply);
                    MeterHigh = (int)Math.Round((((SignalRange_High) * (a)) + x) * Multiply);
                    break;
            }

        }
        /// <summary>
        /// 將校正後的量規數據，寫入暫存物件資料庫。
        /// </summary>
        /// <param name="NodeID">InputNodeID</param>
        /// <param name="Index">控制器的SDO-Index</param>
        /// <param name="SubIndex_MeterLow">控制器的SDO-SubIndex 下限</param>
        /// <param name="SubIndex_MeterHigh">控制器的SDO-SubIndex 上限</param>
        /// <param name="DataType">寫入的資料型別</param>
        public bool ParameterSave(UInt32 NodeID, UInt16 Index, UInt16 SubIndex_MeterLow, UInt16 SubIndex_MeterHigh, ObjectDataType DataType)
        {
            // Equal captures, including both 0 after Enable is set false, would divide the Range
            // slope by zero, so nothing is written and false is returned.
            if (Type == CalibrationType.Rnage && InputStop == InputStart)
                return false;
            Calibration();
            ObjectDataBlock Data;
            Data = new ObjectDataBlock();
            // Low is queued before high at one index with the caller's data type; the method
            // returns OD_Write's result, and after Dispose the null ODLib makes this throw.
            Data.Add(NodeID, Index, SubIndex_MeterLow, DataType, MeterLow);
            Data.Add(NodeID, Index, SubIndex_MeterHigh, DataType, MeterHigh);
            bool written = ODLib.OD_Write(Data, true);
            Data.Clear();
            return written;
        }
    }
}
