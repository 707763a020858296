// Stand-in for the printer maker's graphics SDK (ZMTGraphics.ZMotifGraphics): a card-sized canvas drawn
// with System.Drawing and encoded as a BMP (24 bpp colour, 8 bpp gray dye, 1 bpp for the other panels).
// Only the members the suite calls; barcodes are in Barcode.cs.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace ZMTGraphics
{
    public class ZMotifGraphics
    {
        // Values follow the suite's own enums (ORIENTATION, PRINT_TYPE, TEXT_ALIGNMENT,
        // BLLGraphics.PRINTER_MODEL_TYPE, FontStyle), which are cast into these.
        public enum ImageOrientationEnum { Portrait = 0, Landscape = 1 }
        public enum RibbonTypeEnum { Color = 0, MonoUV = 1, MonoK = 2, Overlay = 3, GrayUV = 4, GrayDye = 5, Monok_NoPanels = 6, Inhibit = 7, Helper = 8 }
        public enum PrinterModelTypeEnum { ZXPSeries7 = 0, ZXPSeries8 = 1, ZXPSeries3 = 2 }
        [Flags]
        public enum FontTypeEnum { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }
        public enum TextAlignmentEnum { Near = 0, Center = 1, Far = 2 }
        // Applied to the canvas when it is encoded; the default (0) leaves it as drawn.
        public enum RotationTypeEnum { Rotate180FlipY = (int)RotateFlipType.Rotate180FlipY, RotateNoneFlipY = (int)RotateFlipType.RotateNoneFlipY }

        // Full card panel at 300 dpi, landscape.
        private const int CardWidth = 1024, CardHeight = 640;

        private Bitmap _canvas;
        private Graphics _g;
        private RibbonTypeEnum _ribbon;
        private Color _fill = Color.Transparent;
        private int _brightness, _contrast, _gamma, _saturation, _rScale, _gScale, _bScale;

        public ZMotifGraphics()
        {
            Barcode = new Barcode(this);
        }

        public PrinterModelTypeEnum PrinterModel { get; set; }
        public RotationTypeEnum ImageRotation { get; set; }
        public Barcode Barcode { get; private set; }

        internal Graphics Canvas
        {
            get
            {
                if (_g == null) throw new InvalidOperationException("InitGraphics has not been called.");
                return _g;
            }
        }

        //---------------------------------------------------------------
        // width/height 0 give the card size; the orientation decides which side is the long one.
        public void InitGraphics(int width, int height, ImageOrientationEnum orientation, RibbonTypeEnum ribbonType)
        {
            InitGraphics(width, height, orientation, ribbonType, Color.Transparent.ToArgb());
        }

        public void InitGraphics(int width, int height, ImageOrientationEnum orientation, RibbonTypeEnum ribbonType, int fillColor)
        {
            CloseGraphics();
            int w = width > 0 ? width : CardWidth, h = height > 0 ? height : CardHeight;
            bool landscape = orientation == ImageOrientationEnum.Landscape;
            _canvas = new Bitmap(landscape ? Math.Max(w, h) : Math.Min(w, h), landscape ? Math.Min(w, h) : Math.Max(w, h), PixelFormat.Format24bppRgb);
            _canvas.SetResolution(300f, 300f);
            _g = Graphics.FromImage(_canvas);
            _g.SmoothingMode = SmoothingMode.AntiAlias;
            _g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            _ribbon = ribbonType;
            _fill = Color.FromArgb(fillColor);
            ClearGraphics();
        }

        // Back to the blank card: white, under the fill colour given to InitGraphics.
        public void ClearGraphics()
        {
            if (_g == null) return;
            _g.ResetTransform();
            _g.Clear(Color.White);
            using (SolidBrush b = new SolidBrush(_fill))
                _g.FillRectangle(b, 0, 0, _canvas.Width, _canvas.Height);
        }

        public void CloseGraphics()
        {
            if (_g != null) _g.Dispose();
            if (_canvas != null) _canvas.Dispose();
            _g = null;
            _canvas = null;
        }

        public int IntegerFromColor(Color color)
        {
            return color.ToArgb();
        }

        //---------------------------------------------------------------
        public void DrawTextString(float x, float y, float angle, string text, string fontName, float fontSize, FontTypeEnum fontType, int color)
        {
            using (Font font = cardFont(fontName, fontSize, fontType))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(color)))
            {
                rotateAt(x, y, angle);
                Canvas.DrawString(text, font, brush, 0, 0);
                Canvas.ResetTransform();
            }
        }

        public void DrawTextRect(float x, float y, float width, float height, float angle, TextAlignmentEnum vAlignment, TextAlignmentEnum hAlignment,
            string text, string fontName, float fontSize, FontTypeEnum fontType, int color)
        {
            using (Font font = cardFont(fontName, fontSize, fontType))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(color)))
            using (StringFormat format = new StringFormat { LineAlignment = (StringAlignment)vAlignment, Alignment = (StringAlignment)hAlignment })
            {
                rotateAt(x, y, angle);
                Canvas.DrawString(text, font, brush, new RectangleF(0, 0, width, height), format);
                Canvas.ResetTransform();
            }
        }

        public void DrawLine(float x1, float y1, float x2, float y2, int color, float thickness)
        {
            using (Pen pen = new Pen(Color.FromArgb(color), thickness))
                Canvas.DrawLine(pen, x1, y1, x2, y2);
        }

        public void DrawRectangle(float x, float y, float width, float height, float thickness, int color)
        {
            using (Pen pen = new Pen(Color.FromArgb(color), thickness))
                Canvas.DrawRectangle(pen, x, y, width, height);
        }

        public void DrawFillRectangle(float x, float y, float width, float height, int fillColor)
        {
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(fillColor)))
                Canvas.FillRectangle(brush, x, y, width, height);
        }

        public void DrawRoundedRectangle(float x, float y, float width, float height, float radius, float thickness, int color)
        {
            using (GraphicsPath path = roundedRect(x, y, width, height, radius))
            using (Pen pen = new Pen(Color.FromArgb(color), thickness))
                Canvas.DrawPath(pen, path);
        }

        public void DrawFillRoundedRectangle(float x, float y, float width, float height, float radius, int fillColor)
        {
            using (GraphicsPath path = roundedRect(x, y, width, height, radius))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(fillColor)))
                Canvas.FillPath(brush, path);
        }

        public void DrawEllipse(float x, float y, float width, float height, float thickness, int color)
        {
            using (Pen pen = new Pen(Color.FromArgb(color), thickness))
                Canvas.DrawEllipse(pen, x, y, width, height);
        }

        public void DrawFillEllipse(float x, float y, float width, float height, int fillColor)
        {
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(fillColor)))
                Canvas.FillEllipse(brush, x, y, width, height);
        }

        //---------------------------------------------------------------
        // width/height 0 keep the image's own pixel size. opacity: 0 (not given) draws opaque, a
        // fraction up to 1 is kept as is, a larger number is a percentage.
        public void DrawImage(ref byte[] imageData, float x, float y, int width, int height, float opacity)
        {
            drawImage(imageData, x, y, width, height, opacity, null, null);
        }

        // Pixels whose colour lies between the two colours (per channel, inclusive) are left
        // out, so they do not paint over what is already drawn.
        public void DrawImage(ref byte[] imageData, float x, float y, int width, int height, float opacity, int transparentLow, int transparentHigh)
        {
            drawImage(imageData, x, y, width, height, opacity, Color.FromArgb(transparentLow), Color.FromArgb(transparentHigh));
        }

        public byte[] ImageFileToByteArray(string filename)
        {
            return File.ReadAllBytes(filename);
        }

        public Image ImageFromByteArray(ref byte[] imageData)
        {
            // GDI+ needs the stream for the life of the image, so it is not closed here.
            return new Bitmap(new MemoryStream(imageData));
        }

        // Encodes the canvas (after ImageRotation) as a BMP whose depth suits the ribbon panel.
        public byte[] CreateBitmap(out int dataSize)
        {
            if (_canvas == null) throw new InvalidOperationException("InitGraphics has not been called.");
            _g.Flush();
            using (Bitmap bmp = (Bitmap)_canvas.Clone())
            {
                if (ImageRotation != 0) bmp.RotateFlip((RotateFlipType)ImageRotation);
                int bpp = _ribbon == RibbonTypeEnum.Color ? 24 : (_ribbon == RibbonTypeEnum.GrayDye || _ribbon == RibbonTypeEnum.GrayUV) ? 8 : 1;
                byte[] data = encodeBmp(bmp, bpp);
                dataSize = data.Length;
                return data;
            }
        }

        //---------------------------------------------------------------
        // Image adjustments: each value is a percentage (0 = unchanged) applied to the images
        // drawn afterwards.
        public void AdjustBrightness(int value) { _brightness = value; }
        public void AdjustContrast(int value) { _contrast = value; }
        public void AdjustGamma(int value) { _gamma = value; }
        public void AdjustSaturation(int value) { _saturation = value; }
        public void AdjustColorScale(int red, int green, int blue) { _rScale = red; _gScale = green; _bScale = blue; }

        // Sharpens the encoded image in place (3x3 unsharp mask; amount 0 to 100).
        public void SharpenImage(ref byte[] imageData, int amount)
        {
            using (Bitmap src = decode(imageData))
            {
                int w = src.Width, h = src.Height;
                int[] px = readPixels(src), outPx = (int[])px.Clone();
                float k = amount / 100f;
                for (int yy = 1; yy < h - 1; yy++)
                    for (int xx = 1; xx < w - 1; xx++)
                    {
                        int i = yy * w + xx, c = px[i], r = 0, gr = 0, bl = 0;
                        foreach (int n in new[] { px[i - 1], px[i + 1], px[i - w], px[i + w] })
                        {
                            r += (n >> 16) & 255; gr += (n >> 8) & 255; bl += n & 255;
                        }
                        outPx[i] = (c & unchecked((int)0xFF000000))
                            | clamp(((c >> 16) & 255) + k * (4 * ((c >> 16) & 255) - r)) << 16
                            | clamp(((c >> 8) & 255) + k * (4 * ((c >> 8) & 255) - gr)) << 8
                            | clamp((c & 255) + k * (4 * (c & 255) - bl));
                    }
                writePixels(src, outPx);
                imageData = encodeBmp(src, 24);
            }
        }

        public void CropImage(ref byte[] imageData, int x, int y, int width, int height, ref byte[] croppedImage)
        {
            using (Bitmap src = decode(imageData))
            {
                Rectangle r = Rectangle.Intersect(new Rectangle(x, y, width, height), new Rectangle(0, 0, src.Width, src.Height));
                using (Bitmap dst = src.Clone(r, PixelFormat.Format32bppArgb))
                    croppedImage = encodeBmp(dst, 24);
            }
        }

        //---------------------------------------------------------------
        private void drawImage(byte[] imageData, float x, float y, int width, int height, float opacity, Color? keyLow, Color? keyHigh)
        {
            float factor = opacity <= 0 ? 1f : opacity <= 1 ? opacity : Math.Min(opacity / 100f, 1f);
            using (Bitmap img = decode(imageData))
            {
                int[] px = readPixels(img);
                for (int i = 0; i < px.Length; i++)
                {
                    Color c = adjust(Color.FromArgb(px[i]));
                    if (keyLow.HasValue && inRange(Color.FromArgb(px[i]), keyLow.Value, keyHigh.Value)) c = Color.Transparent;
                    px[i] = Color.FromArgb((int)(c.A * factor), c).ToArgb();
                }
                writePixels(img, px);
                Canvas.DrawImage(img, new RectangleF(x, y, width > 0 ? width : img.Width, height > 0 ? height : img.Height));
            }
        }

        private Color adjust(Color c)
        {
            if (_brightness == 0 && _contrast == 0 && _gamma == 0 && _saturation == 0 && _rScale == 0 && _gScale == 0 && _bScale == 0)
                return c;
            float[] v = { c.R * (1 + _rScale / 100f), c.G * (1 + _gScale / 100f), c.B * (1 + _bScale / 100f) };
            float gray = 0.299f * v[0] + 0.587f * v[1] + 0.114f * v[2];
            for (int i = 0; i < 3; i++)
            {
                float t = gray + (v[i] - gray) * (1 + _saturation / 100f);
                t = (t - 128f) * (1 + _contrast / 100f) + 128f + 255f * _brightness / 100f;
                t = Math.Max(0f, Math.Min(255f, t));
                v[i] = 255f * (float)Math.Pow(t / 255f, 1.0 / (1 + _gamma / 100.0));
            }
            return Color.FromArgb(c.A, clamp(v[0]), clamp(v[1]), clamp(v[2]));
        }

        private static bool inRange(Color c, Color lo, Color hi)
        {
            return c.R >= lo.R && c.R <= hi.R && c.G >= lo.G && c.G <= hi.G && c.B >= lo.B && c.B <= hi.B;
        }

        private static int clamp(float v)
        {
            return v < 0 ? 0 : v > 255 ? 255 : (int)(v + 0.5f);
        }

        // Point sizes on the 300 dpi card, in pixels (the same under every GDI+).
        internal static Font cardFont(string fontName, float points, FontTypeEnum fontType)
        {
            return new Font(fontName, points * 300f / 72f, (FontStyle)fontType, GraphicsUnit.Pixel);
        }

        private void rotateAt(float x, float y, float angle)
        {
            Canvas.TranslateTransform(x, y);
            if (angle != 0) Canvas.RotateTransform(angle);
        }

        private static GraphicsPath roundedRect(float x, float y, float width, float height, float radius)
        {
            GraphicsPath path = new GraphicsPath();
            float d = Math.Min(2 * radius, Math.Min(width, height));
            if (d <= 0)
            {
                path.AddRectangle(new RectangleF(x, y, width, height));
                return path;
            }
            path.AddArc(x, y, d, d, 180, 90);
            path.AddArc(x + width - d, y, d, d, 270, 90);
            path.AddArc(x + width - d, y + height - d, d, d, 0, 90);
            path.AddArc(x, y + height - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }

        // Decodes any image GDI+ reads into a 32 bpp copy that owns its pixels.
        private static Bitmap decode(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            using (Image src = Image.FromStream(ms))
            {
                Bitmap bmp = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb);
                bmp.SetResolution(300f, 300f);
                using (Graphics g = Graphics.FromImage(bmp))
                    g.DrawImage(src, 0, 0, src.Width, src.Height);
                return bmp;
            }
        }

        private static int[] readPixels(Bitmap bmp)
        {
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] px = new int[bmp.Width * bmp.Height];
            for (int row = 0; row < bmp.Height; row++)
                Marshal.Copy(bd.Scan0 + row * bd.Stride, px, row * bmp.Width, bmp.Width);
            bmp.UnlockBits(bd);
            return px;
        }

        private static void writePixels(Bitmap bmp, int[] px)
        {
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int row = 0; row < bmp.Height; row++)
                Marshal.Copy(px, row * bmp.Width, bd.Scan0 + row * bd.Stride, bmp.Width);
            bmp.UnlockBits(bd);
        }

        // Writes a bottom-up Windows BMP: 24 bpp, 8 bpp gray palette, or 1 bpp (0 black, 1 white).
        private static byte[] encodeBmp(Bitmap bmp, int bpp)
        {
            int w = bmp.Width, h = bmp.Height, stride = ((w * bpp + 31) / 32) * 4;
            int palette = bpp == 24 ? 0 : (1 << bpp) * 4, offset = 54 + palette;
            byte[] data = new byte[offset + stride * h];
            BinaryWriter bw = new BinaryWriter(new MemoryStream(data));
            bw.Write((byte)'B'); bw.Write((byte)'M'); bw.Write(data.Length); bw.Write(0); bw.Write(offset);
            bw.Write(40); bw.Write(w); bw.Write(h); bw.Write((short)1); bw.Write((short)bpp); bw.Write(0); bw.Write(stride * h);
            bw.Write(11811); bw.Write(11811); bw.Write(palette / 4); bw.Write(0);
            for (int i = 0; i < palette / 4; i++)
            {
                byte v = (byte)(bpp == 1 ? i * 255 : i);
                bw.Write(v); bw.Write(v); bw.Write(v); bw.Write((byte)0);
            }
            int[] px = readPixels(bmp);
            for (int row = 0; row < h; row++)
            {
                int line = offset + (h - 1 - row) * stride;
                for (int col = 0; col < w; col++)
                {
                    int c = px[row * w + col], r = (c >> 16) & 255, g = (c >> 8) & 255, b = c & 255;
                    int gray = (r * 299 + g * 587 + b * 114) / 1000;
                    if (bpp == 24)
                    {
                        data[line + col * 3] = (byte)b; data[line + col * 3 + 1] = (byte)g; data[line + col * 3 + 2] = (byte)r;
                    }
                    else if (bpp == 8)
                        data[line + col] = (byte)gray;
                    else if (gray >= 128)
                        data[line + col / 8] |= (byte)(0x80 >> (col % 8));
                }
            }
            return data;
        }
    }
}
