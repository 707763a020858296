// Stand-in for the barcode part of the printer maker's graphics SDK (ZMTGraphics.Barcode): the bars
// are made by ZXing.Net's BarcodeWriter and drawn into the ZMotifGraphics card canvas. Settings that
// ZXing has no use for are kept as given.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using ZXing;
using ZXing.Common;
using ZXing.OneD;
using ZXing.PDF417;
using ZXing.QrCode;
using ZXing.Rendering;

namespace ZMTGraphics
{
    public class Barcode
    {
        public enum RotationTypeEnum { Rotate0 = 0, Rotate90 = 1, Rotate180 = 2, Rotate270 = 3 }
        public enum BarcodeTypeEnum { Code39 = 0, Code93 = 1, Code128 = 2, EAN8 = 3, EAN13 = 4, UPCA = 5, UPCE = 6, Pdf417 = 7, QRCode = 8 }
        // Same values as the suite's TEXT_ALIGNMENT: where the human-readable text sits under the bars.
        public enum TextAlignmentEnum { Near = 0, Center = 1, Far = 2 }

        public class Code39And93Props
        {
            public bool Extended { get; set; }
        }

        public class Code128Props
        {
            public enum CharacterSetEnum { Auto = 0, A = 1, B = 2, C = 3 }
            public CharacterSetEnum CharacterSet { get; set; }
        }

        public class EANUPCProps
        {
            public enum UPCENumberSystemEnum { System0 = 0, System1 = 1 }
            public enum SupplementTypeEnum { None = 0, TwoDigits = 2, FiveDigits = 5 }
            public UPCENumberSystemEnum UPCESystem { get; set; }
            public bool DisplayGuardBar { get; set; }
            public bool DisplayLightMarginIndicator { get; set; }
            public double GuardBarHeight { get; set; }
            public string SupplementCode { get; set; }
            public double SupplementSeparation { get; set; }
            public double SupplementTopMargin { get; set; }
            public SupplementTypeEnum SupplementType { get; set; }
        }

        public class Pdf417Props
        {
            public enum CompactionTypeEnum { Auto = 0, Text = 1, Byte = 2, Numeric = 3 }
            public enum ErrorCorrectionLevelEnum { Level0 = 0, Level1, Level2, Level3, Level4, Level5, Level6, Level7, Level8 }
            // Columns x rows of the MicroPDF417 symbol sizes.
            public enum MicroPDF417VersionEnum
            {
                Auto = 0, C1R11, C1R14, C1R17, C1R20, C1R24, C1R28, C2R8, C2R11, C2R14, C2R17, C2R20, C2R23, C2R26,
                C3R6, C3R8, C3R10, C3R12, C3R15, C3R20, C3R26, C3R32, C3R38, C3R44,
                C4R4, C4R6, C4R8, C4R10, C4R12, C4R15, C4R20, C4R26, C4R32, C4R38, C4R44
            }
            public double AspectRatio { get; set; }
            public int Columns { get; set; }
            public int Rows { get; set; }
            public CompactionTypeEnum CompactionType { get; set; }
            public ErrorCorrectionLevelEnum ErrorCorrectionLevel { get; set; }
            public string FileID { get; set; }
            public int SegmentCount { get; set; }
            public int SegmentIndex { get; set; }
            public bool Truncated { get; set; }
            public MicroPDF417VersionEnum MicroPDF417Version { get; set; }
        }

        public class QRCodeProps
        {
            public enum QREncodingTypeEnum { Auto = 0, Numeric = 1, Alphanumeric = 2, Byte = 3, Kanji = 4 }
            public enum ErrorCorrectionLevelEnum { L = 0, M = 1, Q = 2, H = 3 }
            public enum CodeVersionTypeEnum
            {
                Auto = 0, Version1, Version2, Version3, Version4, Version5, Version6, Version7, Version8, Version9, Version10,
                Version11, Version12, Version13, Version14, Version15, Version16, Version17, Version18, Version19, Version20,
                Version21, Version22, Version23, Version24, Version25, Version26, Version27, Version28, Version29, Version30,
                Version31, Version32, Version33, Version34, Version35, Version36, Version37, Version38, Version39, Version40
            }
            public QREncodingTypeEnum EncodingType { get; set; }
            public ErrorCorrectionLevelEnum ErrorCorrectionLevel { get; set; }
            public CodeVersionTypeEnum CodeVersion { get; set; }
            public double ModuleSize { get; set; } = 4;
            public string EncodingName { get; set; }
        }

        private const string Code39Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
        private readonly ZMotifGraphics _graphics;

        internal Barcode(ZMotifGraphics graphics)
        {
            _graphics = graphics;
        }

        public Font Font { get; set; }
        public double BarRatio { get; set; }
        // BarWidth (narrow bar, in dots) and BarHeight are used where DrawBarcode gets no size.
        public double BarWidth { get; set; } = 2;
        public double BarHeight { get; set; } = 100;
        public double QuietZoneWidth { get; set; } = 10;
        public bool DisplayCode { get; set; }
        public RotationTypeEnum Rotation { get; set; }
        public int BackColor { get; set; } = Color.White.ToArgb();
        public int BarColor { get; set; } = Color.Black.ToArgb();
        public int ForeColor { get; set; } = Color.Black.ToArgb();
        public BarcodeTypeEnum BarcodeType { get; set; }
        public string ValueToEncode { get; set; }
        public TextAlignmentEnum CodeAlignment { get; set; } = TextAlignmentEnum.Center;
        public bool AddChecksum { get; set; }
        public bool DisplayChecksum { get; set; }
        public Code39And93Props Code39And93Properties { get; } = new Code39And93Props();
        public Code128Props Code128Properties { get; } = new Code128Props();
        public EANUPCProps EanUpcProperties { get; } = new EANUPCProps();
        public Pdf417Props Pdf417Properties { get; } = new Pdf417Props();
        public QRCodeProps QRCodeProperties { get; } = new QRCodeProps();

        //----------------------------------------------------
        // Draws ValueToEncode into the box at x, y (after rotation it fills width x height; a size
        // of 0 is worked out from BarWidth/BarHeight or ModuleSize). The last argument is unused.
        public void DrawBarcode(float x, float y, float width, float height, int flags)
        {
            string value = ValueToEncode ?? string.Empty;
            string text = value;
            if (BarcodeType == BarcodeTypeEnum.Code39 && AddChecksum)
            {
                int sum = 0;
                foreach (char c in value.ToUpperInvariant()) sum += Code39Chars.IndexOf(c);
                value += Code39Chars[sum % 43];
                if (DisplayChecksum) text = value;
            }
            else if (BarcodeType == BarcodeTypeEnum.UPCE && value.Length == 6)
            {
                value = (int)EanUpcProperties.UPCESystem + value;
            }

            bool twoD = BarcodeType == BarcodeTypeEnum.Pdf417 || BarcodeType == BarcodeTypeEnum.QRCode;
            BarcodeWriter writer = new BarcodeWriter { Format = format(), Options = options() };
            writer.Renderer = new BitmapRenderer { Foreground = Color.FromArgb(BarColor), Background = Color.FromArgb(BackColor) };
            Font given = Font ?? SystemFonts.DefaultFont;
            bool sideways = Rotation == RotationTypeEnum.Rotate90 || Rotation == RotationTypeEnum.Rotate270;
            int w = (int)(sideways ? height : width), h = (int)(sideways ? width : height);
            int textH = DisplayCode && !twoD ? (int)Math.Ceiling(given.SizeInPoints * 300f / 72f * 1.2f) : 0;
            double module = Math.Max(1, twoD && BarcodeType == BarcodeTypeEnum.QRCode ? QRCodeProperties.ModuleSize : BarWidth);
            if (w <= 0 || h <= 0)
            {
                BitMatrix m = writer.Encode(value);
                if (w <= 0) w = (int)(m.Width * module);
                if (h <= 0) h = twoD ? (int)(m.Height * module) : (int)BarHeight + textH;
            }
            writer.Options.Width = w;
            writer.Options.Height = Math.Max(1, h - textH);

            using (Bitmap bars = writer.Write(value))
            using (Bitmap box = new Bitmap(w, h))
            {
                using (Graphics g = Graphics.FromImage(box))
                {
                    g.Clear(Color.FromArgb(BackColor));
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    g.DrawImage(bars, 0, 0, bars.Width, bars.Height);
                    if (textH > 0)
                    {
                        using (Font font = ZMotifGraphics.cardFont(given.FontFamily.Name, given.SizeInPoints, (ZMotifGraphics.FontTypeEnum)given.Style))
                        using (SolidBrush brush = new SolidBrush(Color.FromArgb(ForeColor)))
                        using (StringFormat sf = new StringFormat { Alignment = (StringAlignment)CodeAlignment })
                        {
                            g.DrawString(text, font, brush, new RectangleF(0, h - textH, w, textH), sf);
                        }
                    }
                }
                box.RotateFlip(new[] { RotateFlipType.RotateNoneFlipNone, RotateFlipType.Rotate90FlipNone,
                    RotateFlipType.Rotate180FlipNone, RotateFlipType.Rotate270FlipNone }[(int)Rotation & 3]);
                InterpolationMode old = _graphics.Canvas.InterpolationMode;
                _graphics.Canvas.InterpolationMode = InterpolationMode.NearestNeighbor;
                _graphics.Canvas.DrawImage(box, x, y, box.Width, box.Height);
                _graphics.Canvas.InterpolationMode = old;
            }
        }

        private BarcodeFormat format()
        {
            switch (BarcodeType)
            {
                case BarcodeTypeEnum.Code39: return BarcodeFormat.CODE_39;
                case BarcodeTypeEnum.Code93: return BarcodeFormat.CODE_93;
                case BarcodeTypeEnum.Code128: return BarcodeFormat.CODE_128;
                case BarcodeTypeEnum.EAN8: return BarcodeFormat.EAN_8;
                case BarcodeTypeEnum.EAN13: return BarcodeFormat.EAN_13;
                case BarcodeTypeEnum.UPCA: return BarcodeFormat.UPC_A;
                case BarcodeTypeEnum.UPCE: return BarcodeFormat.UPC_E;
                case BarcodeTypeEnum.Pdf417: return BarcodeFormat.PDF_417;
                case BarcodeTypeEnum.QRCode: return BarcodeFormat.QR_CODE;
            }
            throw new ArgumentException("Unsupported barcode type: " + BarcodeType);
        }

        private EncodingOptions options()
        {
            EncodingOptions o;
            if (BarcodeType == BarcodeTypeEnum.Code128)
            {
                Code128EncodingOptions c = new Code128EncodingOptions();
                if (Code128Properties.CharacterSet != Code128Props.CharacterSetEnum.Auto)
                    c.ForceCodeset = (Code128EncodingOptions.Codesets)Enum.Parse(typeof(Code128EncodingOptions.Codesets), Code128Properties.CharacterSet.ToString());
                o = c;
            }
            else if (BarcodeType == BarcodeTypeEnum.Pdf417)
            {
                Pdf417Props p = Pdf417Properties;
                PDF417EncodingOptions c = new PDF417EncodingOptions
                {
                    Compact = p.Truncated,
                    Compaction = (ZXing.PDF417.Internal.Compaction)Enum.Parse(typeof(ZXing.PDF417.Internal.Compaction), p.CompactionType.ToString(), true),
                    ErrorCorrection = (ZXing.PDF417.Internal.PDF417ErrorCorrectionLevel)Enum.Parse(typeof(ZXing.PDF417.Internal.PDF417ErrorCorrectionLevel), "L" + (int)p.ErrorCorrectionLevel),
                };
                if (p.Columns > 0 || p.Rows > 0)
                    c.Dimensions = new ZXing.PDF417.Internal.Dimensions(p.Columns > 0 ? p.Columns : 1, p.Columns > 0 ? p.Columns : 30,
                        p.Rows > 0 ? p.Rows : 3, p.Rows > 0 ? p.Rows : 90);
                if (p.AspectRatio > 0) c.ImageAspectRatio = (float)p.AspectRatio;
                o = c;
            }
            else if (BarcodeType == BarcodeTypeEnum.QRCode)
            {
                QRCodeProps q = QRCodeProperties;
                QrCodeEncodingOptions c = new QrCodeEncodingOptions
                {
                    ErrorCorrection = (ZXing.QrCode.Internal.ErrorCorrectionLevel)typeof(ZXing.QrCode.Internal.ErrorCorrectionLevel).GetField(q.ErrorCorrectionLevel.ToString()).GetValue(null),
                };
                if (q.CodeVersion != QRCodeProps.CodeVersionTypeEnum.Auto) c.QrVersion = (int)q.CodeVersion;
                if (!string.IsNullOrEmpty(q.EncodingName)) c.CharacterSet = q.EncodingName;
                o = c;
            }
            else
            {
                o = new EncodingOptions();
            }
            o.PureBarcode = true;
            o.Margin = (int)QuietZoneWidth;
            return o;
        }
    }
}
