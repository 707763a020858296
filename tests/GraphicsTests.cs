using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GallaVo;
using GallaVo.ObroRio;
using Xunit;
using ZXing;

public class GraphicsTests
{
    [Fact]
    public void BLLGraphics_DrawsTextShapesImageAndBarcodeIntoTheCardBitmap()
    {
        byte[] logo;
        using (Bitmap b = new Bitmap(40, 40))
        using (MemoryStream ms = new MemoryStream())
        {
            using (Graphics g = Graphics.FromImage(b)) g.Clear(Color.Lime);
            b.Save(ms, ImageFormat.Png);
            logo = ms.ToArray();
        }

        byte[] card;
        using (ZBRFW.BLLGraphics graphics = new ZBRFW.BLLGraphics())
        {
            graphics.InitGraphics(0, 0, ORIENTATION.Landscape, PRINT_TYPE.Color);
            graphics.DrawFillRectangle(10, 10, 100, 50, Color.Red);
            graphics.DrawRectangle(150, 10, 80, 60, 4, Color.Blue);
            graphics.DrawText(20, 100, 0, "ID 42", new Font(FontFamily.GenericSansSerif, 20), Color.Black);
            graphics.DrawImage(logo, 300, 10, 0, 0, 0);
            graphics.IBarcode.BarcodeType = (int)ZMTGraphics.Barcode.BarcodeTypeEnum.Code128;
            graphics.IBarcode.ValueToEncode = "CARD-0042";
            graphics.IBarcode.DrawBarcode(400, 300, 500, 150);
            card = graphics.CreateBitmap();
        }

        using (Bitmap bmp = new Bitmap(new MemoryStream(card)))
        {
            Assert.Equal(new Size(1024, 640), bmp.Size);
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(50, 30).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(150, 40).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(190, 40).ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), bmp.GetPixel(320, 30).ToArgb());
            int ink = 0;
            for (int x = 20; x < 250; x++)
                for (int y = 100; y < 180; y++)
                    if (bmp.GetPixel(x, y).GetBrightness() < 0.3f) ink++;
            Assert.True(ink > 200, "text pixels: " + ink);
            Result decoded = new BarcodeReader().Decode(bmp.Clone(new Rectangle(380, 280, 540, 190), bmp.PixelFormat));
            Assert.Equal("CARD-0042", decoded?.Text);
            Assert.Equal(BarcodeFormat.CODE_128, decoded.BarcodeFormat);
        }
    }
}
