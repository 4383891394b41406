/*
 * Event arguments carrying a progress value whose range is limited by the constructor.
 */
using System;

namespace CANopen
{
  public class ProgressEventArgs : EventArgs
  {
    private int progressvalue;

    /// <summary>Event fire速度範圍0~100/-1</summary>
    /// <param name="changevalue">設定Progress</param>
    public ProgressEventArgs(int changevalue)
    {
      // Values above 100 become 100 and values below -1 become 0, so -1 passes through unchanged;
      // 150 gives 100, and -5 gives 0.
      if (changevalue > 100)
        changevalue = 100;
      else if (changevalue < -1)
        changevalue = 0;
      this.progressvalue = changevalue;
    }

    /// <summary>取進度值</summary>
    public int ProgressValue => this.progressvalue;
  }
}
