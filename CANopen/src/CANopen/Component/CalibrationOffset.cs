/*
 * Converts a raw analog reading into two integer gauge limits and writes them into a CAN object
 * dictionary. Reset values and the scaled analog range can be written the same way. The ranges and
 * scaling unit are set through properties. Calibration() maps the current reading onto the meter
 * range and stores each meter end's offset from that point. The overload that takes node and index
 * bytes runs that calculation, then sends both limits through the CANObjectEditor as INT entries,
 * while Reset and AnalogRange skip the calculation.
 */
using System;

namespace CANopen
{
    /// <summary>
    /// 類比量校正、偏差的演算元件
    /// </summary>
    public class CalibrationOffset
    {
        /// <summary>
        /// 引用CANLiberary /OD類別
        /// </summary>
        private CANObjectEditor ODLib;
        /// <summary>
        /// 計算出的量規下限
        /// </summary>
        private int MeterLow;
        /// <summary>
        /// 計算出的量規上限
        /// </summary>
        private int MeterHigh;
        /// <summary>
        /// 輸入類比量
        /// </summary>
        private double InputAnalog;
        /// <summary>
        /// 量規範圍下限
        /// </summary>
        private double meterRange_Low;
        /// <summary>
        /// 量規範圍上限
        /// </summary>
        private double meterRange_High;
        /// <summary>
        /// 類比量範圍下限
        /// </summary>
        private double analogRange_Low;
        /// <summary>
        /// 類比量範圍上限
        /// </summary>
        private double analogRange_High;
        /// <summary>
        /// 縮放單位，資料乘上單位
        /// </summary>
        private double unit;

        /// <summary>
        /// 初始化元件，並引用CANLiberary /OD類別
        /// </summary>
        /// <param name="epecliblary">引用CANLiberary /OD類別</param>
        public CalibrationOffset(CANObjectEditor epecliblary)
        {
            // With these defaults the meter span is 0, so Calibration() yields 0 for both limits
            // until MeterRange_Low and MeterRange_High are set.
            ODLib = epecliblary;
            CalibrationAnalog = 0;
            MeterRange_Low = 0;
            MeterRange_High = 0;
            AnalogRange_Low = 500;
            AnalogRange_High = 4500;
            Unit = 1;
        }
        /// <summary>
        /// 初始化元件
        /// </summary>
        public CalibrationOffset()
        {
            // ODLib stays null and has no setter, so the write methods (Calibration with
            // arguments, Reset, AnalogRange) throw NullReferenceException on an instance built
            // here; only the calculation and getters work.
            ODLib = null;
            CalibrationAnalog = 0;
            MeterRange_Low = 0;
            MeterRange_High = 0;
            AnalogRange_Low = 500;
            AnalogRange_High = 4500;
            Unit = 1;
        }
        /// <summary>
        /// 取消類別的引用
        /// </summary>
        public void Dispose()
        {
            // Only drops the editor reference; any write method called afterwards dereferences
            // null and throws.
            ODLib = null;
        }
        /// <summary>
        /// 輸入類比量，經過運算成為量規的數值
        /// </summary>
        public double CalibrationAnalog
        {
            get { return InputAnalog; }
            set { InputAnalog = value; }
        }
        /// <summary>
        /// 量規範圍下限
        /// </summary>
        public double MeterRange_Low
        {
            get { return meterRange_Low; }
            set { meterRange_Low = value; }
        }
        /// <summary>
        /// 量規範圍上限
        /// </summary>
        public double MeterRange_High
        {
            get { return meterRange_High; }
            set { meterRange_High = value; }
        }
        /// <summary>
        /// 類比量範圍下限
        /// </summary>
        public double AnalogRange_Low
        {
            get { return analogRange_Low; }
            set { analogRange_Low = value; }
        }
        /// <summary>
        /// 類比量範圍上限
        /// </summary>
        public double AnalogRange_High
        {
            get { return analogRange_High; }
            set { analogRange_High = value; }
        }
        /// <summary>
        /// 縮放單位，資料乘上單位
        /// </summary>
        public double Unit
        {
            get { return unit; }
            set { unit = value; }
        }
        /// <summary>
        /// 取得計算後MeterHigh的數值
        /// </summary>
        /// <returns>根據演算後的量規上限</returns>
        public int GetMeterHigh()
        {
            // Holds the result of the last Calibration() run, 0 before any; changing the
            // properties does not refresh it.
            return MeterHigh;
        }
        /// <summary>
        /// 取得計算後MeterLow的數值
        /// </summary>
        /// <returns>根據演算後的量規下限</returns>
        public int GetMeterLow()
        {
            return MeterLow;
        }
        /// <summary>
        /// 進行量規校正演算
        /// </summary>
        public void Calibration()
        {
            double a, x;
            // Slope in meter units per analog unit: meter 0..100 over analog 500..4500 gives 100 /
            // 4000 = 0.025.
            a = (MeterRange_High - MeterRange_Low) / (AnalogRange_High - AnalogRange_Low);
            // Meter value at the calibration reading: with the numbers above and a reading of
            // 1000, x = (1000 - 500) * 0.025 + 0 = 12.5.
            x = ((CalibrationAnalog - AnalogRange_Low) * a) + MeterRange_Low;
            // Each limit is its meter end minus x, scaled by Unit and rounded with Math.Round's
            // default to-even rule, so (0 - 12.5) gives -12 and (100 - 12.5) gives 88.
            MeterLow = (int)Math.Round((MeterRange_Low - x) * Unit);
            MeterHigh = (int)Math.Round((MeterRange_High - x) * Unit);
        }
        /// <summary>
        /// 將演算後的數據資料，寫入暫存物件資料庫。
        /// </summary>
        /// <param name="NodeID">InputNodeID</param>
        /// <param name="Index_High">控制器的SDO-Index HighByte</param>
        /// <param name="Index_Low">控制器的SDO-Index LowByte</param>
        /// <param name="SubIndex_MeterHigh">控制器的SDO-SubIndex 上限</param>
        /// <param name="SubIndex_MeterLow">控制器的SDO-SubIndex 下限</param>
        public bool Calibration(byte NodeID, byte Index_High, byte Index_Low, byte SubIndex_MeterHigh, byte SubIndex_MeterLow)
        {
            // Recomputes first, so the written limits match the present reading and ranges rather
            // than an earlier run.
            Calibration();
            ObjectDataBlock Data;
            Data = new ObjectDataBlock();
            // The lower limit is queued before the upper; both share the index and differ only in
            // subindex.
            Data.Add(NodeID, Index_High, Index_Low, SubIndex_MeterLow, ObjectDataType.INT, MeterLow);
            Data.Add(NodeID, Index_High, Index_Low, SubIndex_MeterHigh, ObjectDataType.INT, MeterHigh);
            // The returned flag is OD_Write's result, captured before the block is cleared.
            bool written = ODLib.OD_Write(Data, true);
            Data.Clear();
            return written;
        }
        /// <summary>
        /// 校正歸零。
        /// </summary>
        /// <param name="NodeID">InputNodeID</param>
        /// <param name="Index_High">控制器的SDO-Index HighByte</param>
        /// <param name="Index_Low">控制器的SDO-Index LowByte</param>
        /// <param name="SubIndex_MeterHigh">控制器的SDO-SubIndex 上限</param>
        /// <param name="SubIndex_MeterLow">控制器的SDO-SubIndex 下限</param>
        /// <param name="Reset_MeterHigh">上限重設值</param>
        /// <param name="Reset_MeterLow">下限重設值</param>
        public bool Reset(byte NodeID, byte Index_High, byte Index_Low, byte SubIndex_MeterHigh, byte SubIndex_MeterLow, int Reset_MeterHigh, int Reset_MeterLow)
        {
            ObjectDataBlock Data;
            Data = new ObjectDataBlock();
            // Writes the caller's values as given, without running Calibration() and without
            // changing MeterLow or MeterHigh.
            Data.Add(NodeID, Index_High, Index_Low, SubIndex_MeterLow, ObjectDataType.INT, Reset_MeterLow);
            Data.Add(NodeID, Index_High, Index_Low, SubIndex_MeterHigh, ObjectDataType.INT, Reset_MeterHigh);
            bool written = ODLib.OD_Write(Data, true);
            Data.Clear();
            return written;
        }
        /// <summary>
        /// 將類比量的上下範圍，寫入暫存物件資料庫。
        /// </summary>
        /// <param name="NodeID">InputNodeID</param>
        /// <param name="Index_High">控制器的SDO-Index HighByte</param>
        /// <param name="Index_Low">控制器的SDO-Index LowByte</param>
        /// <param name="SubIndex_AnalogHigh">控制器的SDO-SubIndex 類比量上限</param>
        /// <param name="SubIndex_AnalogLow">控制器的SDO-SubIndex 類比量下限</param>
        /// <param name="Unit">類比量的縮放單位。資料乘上單位，為0時視為1</param>
        public bool AnalogRange(byte NodeID, byte Index_High, byte Index_Low, byte SubIndex_AnalogHigh, byte SubIndex_AnalogLow, double Unit)
        {
            // This parameter hides the Unit property, which the method never reads; a zero
            // argument becomes 1, so the range is written unscaled.
            if (Unit == 0)
                Unit = 1;
            // The cast truncates toward zero instead of rounding: with 500..4500 and Unit 0.001,
            // AnalogLow is 0 (from 0.5) and AnalogHigh is 4 (from 4.5).
            int AnalogLow = (int)(AnalogRange_Low * Unit);
            int AnalogHigh = (int)(AnalogRange_High * Unit);
            ObjectDataBlock Data;
            Data = new ObjectDataBlock();
            Data.Add(NodeID, Index_High, Index_Low, SubIndex_AnalogLow, ObjectDataType.INT, AnalogLow);
            Data.Add(NodeID, Index_High, Index_Low, SubIndex_AnalogHigh, ObjectDataType.INT, AnalogHigh);
            bool written = ODLib.OD_Write(Data, true);
            Data.Clear();
            return written;
        }

    }
}
