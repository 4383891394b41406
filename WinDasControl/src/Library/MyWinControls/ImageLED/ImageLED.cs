/*
 * A WinForms control that shows an on/off state by stretching one of two images over its whole
 * area. Power selects the image and repaints; disabling the control forces the state off and
 * blocks changes until it is enabled again. The control disposes both assigned images along with
 * itself, so they should not be shared with other users.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WinDasControl
{
	public class ImageLED : UserControl
	{
        private bool LedFlag   =  false;
        private Image ONImage  = null;
        private Image OFFImage = null;
		public ImageLED()
		{
            AutoScaleMode = AutoScaleMode.Inherit;
		}
        //读/写  属性:标记状态(true/false) 操作标记
        public bool Power
        {
             get
             {
               return LedFlag; 
             }
             set
             {
                // Skipping an equal value avoids a needless repaint; the Enabled check keeps a
                // disabled LED off, in line with OnEnabledChanged.
                if(value == LedFlag || !this.Enabled) return;

                LedFlag = value;
                this.Invalidate();
             }
        }

        //读/写 属性:"ON"标记图片
        public Image PwrON_Img
        {
             get
             {
               return ONImage; 
             }
             set
             {
               // There is no Invalidate here, so a new image appears only on the next repaint.
               ONImage = value;
             }
        }

        //读/写 属性:"OFF"标记图片
        public Image PwrOFF_Img
        {
             get
             {
               return OFFImage; 
             }
             set
             {
               OFFImage = value;
             }
        }

        protected override void OnEnabledChanged(EventArgs e)  //使能状态改变 事件处理
        {
               base.OnEnabledChanged(e);
               // Re-enabling does not restore the earlier state; Power stays false until it is set
               // again.
               if(!this.Enabled)  
               {
                  LedFlag = false;
                  this.Invalidate();
               }
        }
        protected override void Dispose(bool disposing)
        {
               LedFlag = false;
               if(ONImage != null)
               {
                  ONImage.Dispose();
                  ONImage = null;
               }
               if(OFFImage != null)
               {
                  OFFImage.Dispose();
                  OFFImage = null;
               }
               base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)  //描绘事件
        {
            // Images are drawn only when both are set; otherwise the base painting runs, still
            // without a background erase.
            if((ONImage != null) && (OFFImage != null))
            {
				if(LedFlag) 
				{
					e.Graphics.DrawImage(ONImage,0,0,this.Size.Width,this.Size.Height);
				}
				else if(!LedFlag)
				{
					e.Graphics.DrawImage(OFFImage,0,0,this.Size.Width,this.Size.Height);
				}
            }
            else
            {
               base.OnPaint(e);
            }
        }
        /// <summary>
        /// Left empty so the background is never erased before the image is drawn.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
	}
}
