using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Tests
{
    public static class Cards
    {
        /// <summary>A 1024x640 card image (BMP): white with a filled rectangle.</summary>
        public static byte[] Card(Color fill)
        {
            // 24 bits per pixel, so the BMP carries no alpha. The 400×200 rectangle at (100,100)
            // puts ink on every panel.
            using (var bmp = new Bitmap(1024, 640, PixelFormat.Format24bppRgb))
            using (var ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(new SolidBrush(fill), 100, 100, 400, 200);
                }
                bmp.Save(ms, ImageFormat.Bmp);
                return ms.ToArray();
            }
        }
    }
}
