/*
 * Checks ImageLED by rendering it into a bitmap with DrawToBitmap and sampling the centre pixel,
 * comparing it with solid 4x4 on and off images.
 */
using System.Drawing;
using WinDasControl;
using Xunit;

public class ImageLEDTests
{
    static Bitmap Filled(Color color)
    {
        Bitmap image = new Bitmap(4, 4);
        using (Graphics g = Graphics.FromImage(image))
            g.Clear(color);
        return image;
    }

    static Color Drawn(ImageLED led)
    {
        using (Bitmap shot = new Bitmap(led.Width, led.Height))
        {
            led.DrawToBitmap(shot, new Rectangle(0, 0, led.Width, led.Height));
            // Because the images are a single solid colour, the centre pixel alone tells which
            // image was drawn.
            return shot.GetPixel(led.Width / 2, led.Height / 2);
        }
    }

    [Fact]
    public void DrawsItsOnOrOffImageAndTurnsOffWhileDisabled()
    {
        using (ImageLED led = new ImageLED { Size = new Size(20, 20), PwrON_Img = Filled(Color.Lime), PwrOFF_Img = Filled(Color.Gray) })
        {
            Assert.Equal(Color.Gray.ToArgb(), Drawn(led).ToArgb());
            led.Power = true;
            Assert.Equal(Color.Lime.ToArgb(), Drawn(led).ToArgb());

            // Disabling forces Power off; while disabled, setting Power to true is ignored and the
            // off image stays drawn.
            led.Enabled = false;
            Assert.False(led.Power);
            led.Power = true;
            Assert.False(led.Power);
            Assert.Equal(Color.Gray.ToArgb(), Drawn(led).ToArgb());
        }
    }
}
