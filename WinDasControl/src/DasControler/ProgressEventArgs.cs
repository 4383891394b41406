using System;

namespace WinDasControl.DasControler
{
    /// <summary>
    /// 進度條事件 Argument
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        private int progressvalue;

        /// <summary>
        /// 進度條事件 Argument
        /// </summary>
        /// <param name="changevalue">進度條數值</param>
        public ProgressEventArgs(int changevalue)
        {
            // The value is stored as given. No range is enforced here.
            progressvalue = changevalue;
        }

        /// <summary>
        /// 進度條數值
        /// </summary>
        public int ProgressValue
        {
            get
            {
                return progressvalue;
            }
        }
    }
}
