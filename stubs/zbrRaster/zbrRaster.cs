// Stand-in for the printer maker's rasterizer (zbrRaster). It turns the card image the Series 3
// driver hands it into panel data: one byte of ink density (0 = none, 255 = full) per pixel of the
// 1024 x 640 panel, rows in the order received. Y, M and C come from the B, G and R values through
// the colour LUT, resin K is thresholded, dye K goes through the K LUT, halftoning is ordered
// dithering. The LUT and process-parameter files it reads ship beside it (LUTS.txt, LUTSKD.txt,
// ProcessParams.txt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

public static class zbrRaster
{
    private const int Width = 1024, Height = 640, PanelSize = Width * Height;
    private static readonly object sync = new object();
    private static readonly Dictionary<int, double[]> scaleBias = new Dictionary<int, double[]>();
    private static byte[][] colorLut = { identity(), identity(), identity() };
    private static byte[] kdLut = identity();
    private static int kThreshold = 128;

    public struct IMAGEPARAMS
    {
        /// <summary>Rows the printed image is moved down (negative: up).</summary>
        public float yOffset;
    }

    public enum Panel { Y = 0, M = 1, C = 2, K = 3, O = 4, OY = 5, OM = 6, OC = 7, D = 8 }

    public enum PanelTypes { eK = 16, eKm, eKt, eKtM, eKDiff, eKDiffM, eKHalf, eKHalfM, eKd }

    /// <summary>
    /// Loads the colour LUT (256 lines "Y M C", the output for the input density of the line)
    /// and the dye K LUT (256 lines of one value). Lines starting with '#' are comments.
    /// </summary>
    public static int ZBRSetLUTSFilePaths(byte[] lutsPath, byte[] lutsKDPath)
    {
        List<int[]> rows = readTable(Encoding.ASCII.GetString(lutsPath), 3);
        byte[][] lut = { new byte[256], new byte[256], new byte[256] };
        for (int i = 0; i < 256; i++)
            for (int p = 0; p < 3; p++)
                lut[p][i] = (byte)rows[i][p];
        byte[] kd = readTable(Encoding.ASCII.GetString(lutsKDPath), 1).Select(r => (byte)r[0]).ToArray();
        lock (sync)
        {
            colorLut = lut;
            kdLut = kd;
        }
        return 1;
    }

    /// <summary>
    /// Reads "name value" lines; KThreshold is the density from which resin K prints. Returns 1
    /// when the file was read, 0 otherwise.
    /// </summary>
    public static int ZBRReadProcessParams(byte[] path)
    {
        try
        {
            foreach (string line in File.ReadAllLines(Encoding.ASCII.GetString(path)))
            {
                string[] f = line.Split(new[] { ' ', '\t', '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 2 && f[0] == "KThreshold")
                    kThreshold = int.Parse(f[1]);
            }
            return 1;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    public static void ZBRResetAllUserScalesBiases()
    {
        lock (sync)
            scaleBias.Clear();
    }

    /// <summary>Density d of the panel becomes d * scale + bias * 255.</summary>
    public static void ZBRSetUserScaleBias(int panel, double scale, double bias)
    {
        lock (sync)
            scaleBias[panel] = new[] { scale, bias };
    }

    /// <summary>Y panel from 24 bpp pixels (R, G, B). The ink-removal output stays empty.</summary>
    public static int ZBRRasterize1(byte[] rgb, ref IMAGEPARAMS imgParams, ref IntPtr yBuf, out int ySize,
        ref IntPtr nullBuf, out int nullSize, bool useLuts, ref bool tacAtOn, bool useBias, int r1, int r2, int r3)
    {
        nullSize = 0;
        ySize = output(colorPanel(rgb, 0, (int)Panel.Y, imgParams), yBuf);
        return 1;
    }

    /// <summary>M and C panels from 24 bpp pixels (none without them), O from the overlay levels.</summary>
    public static int ZBRRasterize2(byte[] rgb, byte[] overlay, ref IMAGEPARAMS imgParams, ref IntPtr mBuf, out int mSize,
        ref IntPtr cBuf, out int cSize, ref IntPtr oBuf, out int oSize)
    {
        mSize = cSize = oSize = 0;
        if (rgb != null)
        {
            mSize = output(colorPanel(rgb, 1, (int)Panel.M, imgParams), mBuf);
            cSize = output(colorPanel(rgb, 2, (int)Panel.C, imgParams), cBuf);
        }
        if (overlay != null)
            oSize = output(panel(i => i < overlay.Length ? overlay[i] : 0, (int)Panel.O, imgParams), oBuf);
        return 1;
    }

    /// <summary>Resin K from one byte per pixel (0 = black): full ink where the density reaches KThreshold.</summary>
    public static int ZBRRasterizeKr(byte[] mono, ref IMAGEPARAMS imgParams, ref IntPtr kBuf, out int kSize, ref bool tacAtOn,
        bool useLuts, int panelType, bool useBias, int r1, int r2, int r3, bool useAdjPrevMethod)
    {
        byte[] k = panel(i => i < mono.Length ? 255 - mono[i] : 0, panelType, imgParams);
        for (int i = 0; i < k.Length; i++)
            k[i] = (byte)(k[i] >= kThreshold ? 255 : 0);
        kSize = output(k, kBuf);
        return 1;
    }

    /// <summary>Dye K through the K LUT, from one byte (isMono) or three bytes per gray pixel.</summary>
    public static int ZBRRasterizeKd(byte[] gray, ref IMAGEPARAMS imgParams, ref IntPtr kBuf, out int kSize, bool isMono)
    {
        int step = isMono ? 1 : 3;
        byte[] lut = kdLut;
        kSize = output(panel(i => i * step < gray.Length ? lut[255 - gray[i * step]] : 0, (int)PanelTypes.eKd, imgParams), kBuf);
        return 1;
    }

    /// <summary>
    /// Ordered (4 x 4) dithering of 24 bpp gray pixels into 1 bpp rows padded to 4 bytes, most
    /// significant bit first, 1 = white. nBytes is the size written.
    /// </summary>
    public static int ZBRHalfToneMono(byte[] gray24, int height, int width, out int nBytes, ref IntPtr dst)
    {
        int[] bayer = { 0, 8, 2, 10, 12, 4, 14, 6, 3, 11, 1, 9, 15, 7, 13, 5 };
        int rows = Math.Abs(height), stride = ((width + 31) / 8) & ~3;
        byte[] bits = new byte[stride * rows];
        for (int y = 0; y < rows; y++)
            for (int x = 0; x < width; x++)
                if (gray24[(y * width + x) * 3] * 16 / 256 > bayer[(y % 4) * 4 + x % 4])
                    bits[y * stride + x / 8] |= (byte)(0x80 >> (x % 8));
        Marshal.Copy(bits, 0, dst, bits.Length);
        nBytes = bits.Length;
        return 1;
    }

    /// <summary>
    /// Expands each bit (most significant first) to bytesPerPixel bytes: 255 for a set bit,
    /// 0 otherwise. Returns 0 for empty input.
    /// </summary>
    public static int ZBRConvert1BPPTo1Byte(byte[] src, int length, ref IntPtr dst, out int size, int bytesPerPixel)
    {
        byte[] outBytes = new byte[length * 8 * bytesPerPixel];
        for (int i = 0; i < length * 8; i++)
            if ((src[i / 8] & (0x80 >> (i % 8))) != 0)
                for (int b = 0; b < bytesPerPixel; b++)
                    outBytes[i * bytesPerPixel + b] = 255;
        Marshal.Copy(outBytes, 0, dst, outBytes.Length);
        size = outBytes.Length;
        return length > 0 ? 1 : 0;
    }

    private static byte[] colorPanel(byte[] rgb, int plane, int panelId, IMAGEPARAMS imgParams)
    {
        // Y from blue (plane 0), M from green (1), C from red (2).
        byte[] lut = colorLut[plane];
        return panel(i => i * 3 + 2 < rgb.Length ? lut[255 - rgb[i * 3 + 2 - plane]] : 0, panelId, imgParams);
    }

    /// <summary>
    /// Builds a 1024 x 640 panel from the density of each source pixel, moved by yOffset rows,
    /// with the panel's user scale and bias applied.
    /// </summary>
    private static byte[] panel(Func<int, int> density, int panelId, IMAGEPARAMS imgParams)
    {
        double[] sb;
        lock (sync)
            if (!scaleBias.TryGetValue(panelId, out sb))
                sb = new[] { 1.0, 0.0 };
        int shift = (int)Math.Round(imgParams.yOffset) * Width;
        byte[] p = new byte[PanelSize];
        for (int i = 0; i < PanelSize; i++)
        {
            int src = i - shift;
            if (src >= 0 && src < PanelSize)
                p[i] = (byte)Math.Max(0, Math.Min(255, density(src) * sb[0] + sb[1] * 255));
        }
        return p;
    }

    private static int output(byte[] data, IntPtr dst)
    {
        Marshal.Copy(data, 0, dst, data.Length);
        return data.Length;
    }

    private static List<int[]> readTable(string path, int columns)
    {
        List<int[]> rows = File.ReadAllLines(path)
            .Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#"))
            .Select(l => l.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray())
            .ToList();
        if (rows.Count != 256 || rows.Any(r => r.Length != columns))
            throw new InvalidDataException(path + ": expected 256 lines of " + columns + " values");
        return rows;
    }

    private static byte[] identity()
    {
        return Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
    }
}
