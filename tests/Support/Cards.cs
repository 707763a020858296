/*
 * Builds in-memory BMP card images for the print tests. Card draws with GDI+, while MonoCard
 * writes a 1bpp file byte by byte.
 */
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
            using (var bmp = new Bitmap(1024, 640, PixelFormat.Format24bppRgb))
            using (var ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    // A 400 × 200 rectangle at (100, 100) leaves most of the card white.
                    g.FillRectangle(new SolidBrush(fill), 100, 100, 400, 200);
                }
                bmp.Save(ms, ImageFormat.Bmp);
                return ms.ToArray();
            }
        }

        /// <summary>A 1024x640 1bpp card image (BMP, black and white palette): its lower half black.</summary>
        public static byte[] MonoCard()
        {
            // 1024 pixels at 1 bit each is 128 bytes per row, a multiple of 4, so rows need no
            // padding. 128 × 640 = 81920 pixel bytes. The offset is a 14-byte file header, a
            // 40-byte info header and two 4-byte palette entries: 62.
            const int stride = 128, pixelBytes = stride * 640, offset = 14 + 40 + 8;
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                w.Write((short)0x4D42); w.Write(offset + pixelBytes); w.Write(0); w.Write(offset);
                w.Write(40); w.Write(1024); w.Write(640); w.Write((short)1); w.Write((short)1);
                w.Write(0); w.Write(pixelBytes); w.Write(0); w.Write(0); w.Write(2); w.Write(0);
                w.Write(0); w.Write(0xFFFFFF);
                for (int i = 0; i < pixelBytes; i++)
                    w.Write((byte)(i < pixelBytes / 2 ? 0x00 : 0xFF));
                return ms.ToArray();
            }
        }
    }
}
