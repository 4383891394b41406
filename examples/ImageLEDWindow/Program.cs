/*
 * Builds a 200×135 window holding an ImageLED and a Switch button; Lamp draws the on (lime) and
 * off (dark green) images, and each click flips the LED's Power and prints the resulting state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinDasControl;

namespace ImageLEDWindow
{
    /// <summary>A window with an ImageLED that a button switches on and off.</summary>
    static class Program
    {
        static Bitmap Lamp(Color color)
        {
            // The circle sits 4 pixels in from each edge, so 4 + 56 + 4 fills the 64-pixel square.
            Bitmap image = new Bitmap(64, 64);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(SystemColors.Control);
                using (Brush brush = new SolidBrush(color))
                    g.FillEllipse(brush, 4, 4, 56, 56);
            }
            return image;
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on its UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            ImageLED led = new ImageLED { Location = new Point(68, 12), Size = new Size(64, 64), PwrON_Img = Lamp(Color.Lime), PwrOFF_Img = Lamp(Color.DarkGreen) };
            Button button = new Button { Location = new Point(50, 90), Size = new Size(100, 30), Text = "Switch" };
            button.Click += (s, e) =>
            {
                led.Power = !led.Power;
                // Power is read again after the toggle, so this prints the new state.
                Console.WriteLine("LED " + (led.Power ? "ON" : "OFF"));
            };
            Form form = new Form { Text = "ImageLED", ClientSize = new Size(200, 135) };
            form.Controls.Add(led);
            form.Controls.Add(button);
            Application.Run(form);
        }
    }
}
