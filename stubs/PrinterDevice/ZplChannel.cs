// Part of the printer device stand-in (stubs/PrinterDevice): the ZPL side of TCP 9100.
// It answers ~HS, ~HM, ~HI, ^HZA and SGD getvar, takes setvar, ~JR, ~JA, object downloads (~DY)
// and card formats (^XA ... ^XZ: images recalled with ^IM, magnetic tracks with ^ME, copies with
// ^PQ), counts the cards and prints what it received to the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;

namespace PrinterDevice
{
    internal partial class Device
    {
        // ZPL state, guarded by Sync.
        public readonly Dictionary<string, string> ZplVars = new Dictionary<string, string>
        {
            { "device.product_name", "ZPL Card Printer" },
            { "appl.name", "V1.0.0" },
            { "device.unique_id", "ZPL0000001" },
            { "internal_wired.mac_addr", "02:00:00:00:91:00" },
            { "device.friendly_name", "card printer" },
        };
        public readonly Dictionary<string, byte[]> ZplObjects = new Dictionary<string, byte[]>();
        public readonly List<string> ZplCards = new List<string>();
        public int ZplOpenFormats;
    }

    internal static class ZplChannel
    {
        const int TotalKB = 8192;
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        // One card format being received.
        class Format
        {
            public int Copies = 1, Track, Graphics;
            public bool Hex, HostQuery;
            public readonly List<string> Lines = new List<string>();
        }

        public static void Serve(Stream stream, byte[] first, int count, Device device)
        {
            byte[] buf = new byte[Math.Max(count, 65536)];
            Array.Copy(first, buf, count);
            int len = count;
            Format format = null;
            try
            {
                while (true)
                {
                    int used;
                    while (len > 0 && (used = Step(buf, len, stream, device, ref format)) > 0)
                    {
                        len -= used;
                        Buffer.BlockCopy(buf, used, buf, 0, len);
                    }
                    if (len == buf.Length)
                        Array.Resize(ref buf, buf.Length * 2);
                    int n = stream.Read(buf, len, buf.Length - len);
                    if (n <= 0)
                        break;
                    len += n;
                }
            }
            catch (IOException) { }
            finally
            {
                if (format != null)
                    lock (device.Sync) device.ZplOpenFormats--;
            }
        }

        // Handles the command at the start of buf and returns the bytes it took, or 0 when more are needed.
        static int Step(byte[] buf, int len, Stream stream, Device device, ref Format format)
        {
            int i = 0;
            while (i < len && (buf[i] <= ' '))
                i++;
            if (i > 0)
                return i;
            char c = (char)buf[0];
            if (c == '!')
            {
                int eol = Array.IndexOf(buf, (byte)'\n', 0, len);
                if (eol < 0)
                    return 0;
                Sgd(Latin1.GetString(buf, 0, eol).Trim(), stream, device);
                return eol + 1;
            }
            if (c != '^' && c != '~')
            {
                while (i < len && buf[i] != '^' && buf[i] != '~' && buf[i] != '!')
                    i++;
                device.Log(string.Format("ZPL: {0} bytes of other data", i));
                return i;
            }
            if (len < 3)
                return 0;
            string cmd = Latin1.GetString(buf, 0, 3).ToUpperInvariant();
            if (cmd == "~DY")
                return Download(buf, len, device);
            int end = 3;
            if (Array.IndexOf(new[] { "^XA", "^XZ", "^FS", "~HS", "~HM", "~HI", "~JR", "~JA" }, cmd) < 0)
            {
                while (end < len && buf[end] != '^' && buf[end] != '~')
                    end++;
                if (end == len)
                    return 0;
            }
            Command(cmd, Latin1.GetString(buf, 3, end - 3).Trim(), stream, device, ref format);
            return end;
        }

        static void Command(string cmd, string arg, Stream stream, Device device, ref Format format)
        {
            lock (device.Sync)
            {
                if (cmd == "~HS" || cmd == "~HM" || cmd == "~HI")
                    device.Log("ZPL: " + cmd);
                switch (cmd)
                {
                    case "~HS":
                        Reply(stream, string.Format("030,0,0,1024,000,0,0,0,000,0,0,0\r\n001,0,0,{0},0,2,6,0,00000000,1,000\r\n1234,0\r\n",
                            device.ZplOpenFormats > 0 ? 1 : 0));
                        return;
                    case "~HM":
                        int used = 0;
                        foreach (byte[] o in device.ZplObjects.Values)
                            used += (o.Length + 1023) / 1024;
                        Reply(stream, string.Format("{0},{0},{1}\r\n", TotalKB, TotalKB - used));
                        return;
                    case "~HI":
                        Reply(stream, string.Format("{0},{1},12,{2}KB,M\r\n", device.ZplVars["device.product_name"], device.ZplVars["appl.name"], TotalKB));
                        return;
                    case "~JR":
                        device.ZplObjects.Clear();
                        device.Log("ZPL: reset");
                        return;
                    case "~JA":
                        device.Log("ZPL: cancel all");
                        if (format != null)
                            device.ZplOpenFormats--;
                        format = null;
                        return;
                    case "^XA":
                        if (format == null)
                            device.ZplOpenFormats++;
                        format = new Format();
                        return;
                }
                if (format == null)
                {
                    device.Log(string.Format("ZPL: {0}{1} outside a format", cmd, arg));
                    return;
                }
                switch (cmd)
                {
                    case "^XZ":
                        Finish(format, stream, device);
                        device.ZplOpenFormats--;
                        format = null;
                        break;
                    case "^PQ":
                        int copies;
                        // Only the first ^PQ parameter, the total quantity, is used. The pause
                        // count, replicate count and override flag that ZPL allows after it are
                        // ignored here.
                        if (int.TryParse(arg.Split(',')[0], out copies))
                            format.Copies = copies;
                        break;
                    case "^HZ":
                        format.HostQuery |= arg.StartsWith("A", StringComparison.OrdinalIgnoreCase);
                        break;
                    case "^IM":
                        format.Lines.Add(Image(arg, device));
                        break;
                    case "^ME":
                        int.TryParse(arg, out format.Track);
                        break;
                    // The argument of ^FH is ignored, and Unhex always treats '_' as the escape
                    // character. In ZPL, ^FH can name a different hexadecimal indicator, and
                    // underscore is only the default.
                    case "^FH":
                        format.Hex = true;
                        break;
                    case "^FD":
                        if (format.Hex)
                            arg = Unhex(arg);
                        format.Lines.Add(format.Track > 0 ? string.Format("track {0}: {1}", format.Track, arg) : "field: " + arg);
                        break;
                    case "^FS":
                        format.Track = 0;
                        format.Hex = false;
                        break;
                    case "^GF":
                        format.Graphics++;
                        format.Lines.Add("graphic field");
                        break;
                }
            }
        }

        // ^XZ: a format that asked ^HZA is answered with the settings; any other with content is a card.
        static void Finish(Format format, Stream stream, Device device)
        {
            if (format.HostQuery)
            {
                device.Log("ZPL: ^HZA");
                StringBuilder xml = new StringBuilder("<?xml version=\"1.0\"?>\r\n<configuration>\r\n");
                foreach (KeyValuePair<string, string> v in device.ZplVars)
                    xml.AppendFormat("<setting name=\"{0}\">{1}</setting>\r\n", SecurityElement.Escape(v.Key), SecurityElement.Escape(v.Value));
                Reply(stream, xml.Append("</configuration>\r\n").ToString());
                return;
            }
            if (format.Lines.Count == 0)
                return;
            device.CardsPrinted += format.Copies;
            string card = string.Format("ZPL card x{0} (total {1}):\n  {2}", format.Copies, device.CardsPrinted, string.Join("\n  ", format.Lines));
            device.ZplCards.Add(card);
            device.Log(card);
        }

        // ~DYd:f,b,x,t,w,data: t bytes of data follow the fifth comma.
        static int Download(byte[] buf, int len, Device device)
        {
            int commas = 0, i = 3;
            while (i < len && commas < 5)
            {
                if (buf[i++] == ',')
                    commas++;
            }
            if (commas < 5)
                return 0;
            string[] head = Latin1.GetString(buf, 3, i - 4).Split(',');
            int size = int.Parse(head[3]);
            // The data is copied as t raw bytes whatever format letter head[1] gives. In ZPL,
            // format A sends the data encoded as text rather than as raw bytes, and this stub does
            // not decode it.
            if (len < i + size)
                return 0;
            byte[] data = new byte[size];
            Array.Copy(buf, i, data, 0, size);
            string name = head[0].ToUpperInvariant() + (head[2].ToUpperInvariant() == "P" ? ".PNG" : ".GRF");
            lock (device.Sync)
                device.ZplObjects[name] = data;
            device.Log(string.Format("ZPL: object {0}, {1} bytes", name, size));
            return i + size;
        }

        // Describes a recalled object: its side (from its name) and, for a PNG, its size and colour type.
        static string Image(string name, Device device)
        {
            name = name.ToUpperInvariant();
            byte[] png;
            if (!device.ZplObjects.TryGetValue(name, out png))
                return "missing object " + name;
            string side = name.Substring(name.IndexOf(':') + 1).StartsWith("BACK") ? "back" : "front";
            if (png.Length < 26 || png[1] != 'P')
                return string.Format("{0}: {1}", side, name);
            int width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            int height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            return string.Format("{0}: {1} {2}x{3} {4}", side, name, width, height, (png[25] & 2) != 0 || png[25] == 3 ? "colour" : "grey");
        }

        // SGD: ! U1 getvar "name" answers "value"; ! U1 setvar "name" "value" sets it.
        static void Sgd(string line, Stream stream, Device device)
        {
            string[] parts = line.Split('"');
            string verb = parts[0].Trim().ToLowerInvariant();
            lock (device.Sync)
            {
                if (verb.EndsWith("getvar") && parts.Length > 1)
                {
                    device.Log("ZPL: getvar " + parts[1]);
                    string value;
                    if (parts[1] == "odometer.total_card_count")
                        value = device.CardsPrinted.ToString();
                    else if (!device.ZplVars.TryGetValue(parts[1], out value))
                        value = "?";
                    Reply(stream, "\"" + value + "\"\r\n");
                }
                else if (verb.EndsWith("setvar") && parts.Length > 3)
                {
                    device.ZplVars[parts[1]] = parts[3];
                    device.Log(string.Format("ZPL: {0} = {1}", parts[1], parts[3]));
                }
                else
                    device.Log("ZPL: unknown " + line);
            }
        }

        static string Unhex(string text)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '_' && i + 2 < text.Length)
                {
                    sb.Append((char)Convert.ToInt32(text.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                    sb.Append(text[i]);
            }
            return sb.ToString();
        }

        static void Reply(Stream stream, string text)
        {
            byte[] bytes = Latin1.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }
}
