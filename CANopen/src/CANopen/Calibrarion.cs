/*
 * Turns a two-point calibration into integer meter values for the two ends of an analog input
 * range, and writes them, or values the caller gives, to a node's object dictionary. Both
 * constructors set the same defaults: calibration and range points 500 and 4500, meter points 0
 * and unit 1. Calibration() fills MeterLow and MeterHigh, which GetMeterLow and GetMeterHigh
 * return. The writing methods build a two-entry block and pass it to CANObjectEditor.OD_Write,
 * waiting for acknowledgement.
 */
using System;

namespace CANopen
{
  public class CalibrationRange
  {
    /// <summary>
    /// Used by the writing methods; when it is null, as after the parameterless constructor or
    /// Dispose, they return false.
    /// </summary>
    private CANObjectEditor ODLib;
    /// <summary>
    /// Results of the last Calibration call; both stay 0 until it runs.
    /// </summary>
    private int MeterLow;
    private int MeterHigh;
    private double calibrationAnalogLow;
    private double calibrationMeterLow;
    private double calibrationAnalogHigh;
    private double calibrationMeterHigh;
    private double analogRangeLow;
    private double analogRangeHigh;
    private double unit;

    public CalibrationRange(CANObjectEditor Objectliblary)
    {
      this.ODLib = Objectliblary;
      this.CalibrationAnalog_Low = 500.0;
      this.CalibrationAnalog_High = 4500.0;
      this.CalibrationMeter_Low = 0.0;
      this.CalibrationMeter_High = 0.0;
      this.AnalogRange_Low = 500.0;
      this.AnalogRange_High = 4500.0;
      this.Unit = 1.0;
    }

    public CalibrationRange()
    {
      this.ODLib = null;
      this.CalibrationAnalog_Low = 500.0;
      this.CalibrationAnalog_High = 4500.0;
      this.CalibrationMeter_Low = 0.0;
      this.CalibrationMeter_High = 0.0;
      this.AnalogRange_Low = 500.0;
      this.AnalogRange_High = 4500.0;
      this.Unit = 1.0;
    }

    public void Dispose() => this.ODLib = null;

    /// <summary>類比電流輸入低點，預設500</summary>
    public double CalibrationAnalog_Low
    {
      get => this.calibrationAnalogLow;
      set => this.calibrationAnalogLow = value;
    }

    /// <summary>量測低點，預設為0</summary>
    public double CalibrationMeter_Low
    {
      get => this.calibrationMeterLow;
      set => this.calibrationMeterLow = value;
    }

    /// <summary>類比電流輸入高點預設4500</summary>
    public double CalibrationAnalog_High
    {
      get => this.calibrationAnalogHigh;
      set => this.calibrationAnalogHigh = value;
    }

    /// <summary>量測高點</summary>
    public double CalibrationMeter_High
    {
      get => this.calibrationMeterHigh;
      set => this.calibrationMeterHigh = value;
    }

    /// <summary>ＡD輸入範圍下限</summary>
    public double AnalogRange_Low
    {
      get => this.analogRangeLow;
      set => this.analogRangeLow = value;
    }

    /// <summary>ＡD輸入範圍上限</summary>
    public double AnalogRange_High
    {
      get => this.analogRangeHigh;
      set => this.analogRangeHigh = value;
    }

    /// <summary>單位大小</summary>
    public double Unit
    {
      get => this.unit;
      set => this.unit = value;
    }

    /// <summary>取 ＡD輸入範圍上限 計算之結果</summary>
    public int GetMeterHigh() => this.MeterHigh;

    /// <summary>取 ＡD輸入範圍下限 計算之結果</summary>
    public int GetMeterLow() => this.MeterLow;

    /// <summary>做電流校正</summary>
    public void Calibration()
    {
      // Fits a line through the two calibration points and evaluates it at the range ends.
      // Example: analog 500 and 4500 with meter 0 and 2000 give gain 0.5 and offset -250, so
      // MeterLow is 0 and MeterHigh is 2000. With Unit 10 they become 0 and 20000. With the
      // default meter points, both 0, the gain is 0 and both results are 0.
      double gain = (this.CalibrationMeter_High - this.CalibrationMeter_Low) / (this.CalibrationAnalog_High - this.CalibrationAnalog_Low);
      double offset = this.CalibrationMeter_Low - this.CalibrationAnalog_Low * gain;
      // Math.Round rounds halves to the nearest even number by default, so 2.5 becomes 2 and 3.5
      // becomes 4.
      this.MeterLow = (int) Math.Round((this.AnalogRange_Low * gain + offset) * this.Unit);
      this.MeterHigh = (int) Math.Round((this.AnalogRange_High * gain + offset) * this.Unit);
    }

    /// <summary>
    /// 做電流校正並將計算結果寫入ObjectDictionary對應的index，需初始化時有給予ObjectDictionary Library
    /// </summary>
    /// <param name="NodeID">CANopen Node ID</param>
    /// <param name="Index_High">Index High Byte</param>
    /// <param name="Index_Low">Index Low Byte</param>
    /// <param name="SubIndex_MeterHigh">Sub Index</param>
    /// <param name="SubIndex_MeterLow">Sub Index</param>
    public bool Calibration(
      byte NodeID,
      byte Index_High,
      byte Index_Low,
      byte SubIndex_MeterHigh,
      byte SubIndex_MeterLow)
    {
      // The results are computed before the null check, so GetMeterLow and GetMeterHigh change
      // even when nothing is written.
      this.Calibration();
      if (this.ODLib == null)
        return false;
      ObjectDataBlock Block = new ObjectDataBlock();
      // The low value is written before the high one. Both are typed INT, so the 16-bit write
      // command is used, and OD_Write stops at the first entry that is not acknowledged.
      Block.Add(NodeID, Index_High, Index_Low, SubIndex_MeterLow, ObjectDataType.INT, this.MeterLow);
      Block.Add(NodeID, Index_High, Index_Low, SubIndex_MeterHigh, ObjectDataType.INT, this.MeterHigh);
      bool written = this.ODLib.OD_Write(Block, true);
      Block.Clear();
      return written;
    }

    /// <summary>
    /// 單位為0.01微米
    /// </summary>
    public bool Reset(
      byte NodeID,
      byte Index_High,
      byte Index_Low,
      byte SubIndex_MeterHigh,
      byte SubIndex_MeterLow,
      int Reset_MeterHigh,
      int Reset_MeterLow)
    {
      // Writes the caller's values as given, with no calculation and no change to MeterLow or
      // MeterHigh.
      if (this.ODLib == null)
        return false;
      ObjectDataBlock Block = new ObjectDataBlock();
      Block.Add(NodeID, Index_High, Index_Low, SubIndex_MeterLow, ObjectDataType.INT, Reset_MeterLow);
      Block.Add(NodeID, Index_High, Index_Low, SubIndex_MeterHigh, ObjectDataType.INT, Reset_MeterHigh);
      bool written = this.ODLib.OD_Write(Block, true);
      Block.Clear();
      return written;
    }

    /// <summary>
    /// 單位為0.01微米
    /// </summary>
    public bool AnalogRange(
      byte NodeID,
      byte Index_High,
      byte Index_Low,
      byte SubIndex_AnalogHigh,
      byte SubIndex_AnalogLow,
      double Unit)
    {
      // A zero unit is treated as 1, so the range is not written as zeros.
      if (Unit == 0.0)
        Unit = 1.0;
      // The cast truncates toward zero instead of rounding as Calibration does; 500 with Unit 1.5
      // gives 750, and 4500.7 with Unit 1 gives 4500.
      int analogLow = (int) (this.AnalogRange_Low * Unit);
      int analogHigh = (int) (this.AnalogRange_High * Unit);
      if (this.ODLib == null)
        return false;
      ObjectDataBlock Block = new ObjectDataBlock();
      Block.Add(NodeID, Index_High, Index_Low, SubIndex_AnalogLow, ObjectDataType.INT, analogLow);
      Block.Add(NodeID, Index_High, Index_Low, SubIndex_AnalogHigh, ObjectDataType.INT, analogHigh);
      bool written = this.ODLib.OD_Write(Block, true);
      Block.Clear();
      return written;
    }
  }
}
