// Part of the printer device stand-in (stubs/PrinterDevice): the Series 3 command channel on TCP 9100.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PrinterDevice
{
    /// <summary>
    /// The Series 3 command channel: ESC + command + CR. Only ESC E 2 CR is answered, with the
    /// result of the command before it: its text + ACK, or NAK + a two-digit error code.
    /// "GS panel 32 x y w h " is followed by the panel (one byte per pixel, full 1024-pixel rows,
    /// h rows) and a CR; "DC " by a 4-byte size, the firmware, its XOR checksum and a CR.
    /// </summary>
    internal partial class Device
    {
        private const int ESC = 0x1B, CR = 0x0D;
        private const byte ACK = 0x06, NAK = 0x15;
        private const int UnknownCommand = 99;
        private static readonly string[] panelNames = { "Y", "M", "C", "Kd", "K", "O" };

        // The ribbon's type code (2 is a YMCKO ribbon) and its 200 panels; the magnetic encoder is
        // installed, stripe on the back.
        public int RibbonType = 2;
        private int ribbonRemaining = 200, preFeed, cardNumber;
        private readonly string[] magBuffer = new string[4];
        private Card card;
        public readonly List<Card> Cards = new List<Card>();

        /// <summary>A card in the printer: what was printed on each side and encoded on its stripe.</summary>
        internal class Card
        {
            public int Number, Side;
            public string Pending;
            public readonly List<string>[] Printed = { new List<string>(), new List<string>() };
            public readonly string[] Tracks = new string[4];

            public override string ToString()
            {
                return string.Format("card {0}: front [{1}] back [{2}] tracks [{3}]", Number,
                    string.Join(", ", Printed[0]), string.Join(", ", Printed[1]),
                    string.Join(", ", Enumerable.Range(1, 3).Where(t => Tracks[t] != null).Select(t => t + "=" + Tracks[t])));
            }
        }

        private void serveSeries3(Stream stream, byte[] first, int count)
        {
            int pos = 0;
            Stream input = new BufferedStream(stream, 65536);
            Func<int> next = () => pos < count ? first[pos++] : input.ReadByte();
            string reply = string.Empty;
            int error = 0;

            for (int b = next(); b >= 0; b = next())
            {
                if (b != ESC)
                    continue;

                StringBuilder text = new StringBuilder();
                string payload = null;
                for (int c = next(); c != CR; c = next())
                {
                    if (c < 0)
                        return;
                    text.Append((char)c);
                    string t = text.ToString();
                    if (t == "DC ")
                    {
                        payload = readFirmware(next);
                        break;
                    }
                    string[] gs = t.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (c == ' ' && gs.Length == 7 && gs[0] == "GS")
                    {
                        payload = readPanel(next, gs);
                        break;
                    }
                }

                string command = text.ToString().TrimEnd();
                if (command == "E 2")
                {
                    byte[] answer = error == 0
                        ? Encoding.ASCII.GetBytes(reply).Concat(new[] { ACK }).ToArray()
                        : new[] { NAK }.Concat(Encoding.ASCII.GetBytes(error.ToString("00"))).ToArray();
                    stream.Write(answer, 0, answer.Length);
                    continue;
                }

                Log("S3 " + command + (payload == null ? string.Empty : " " + payload));
                lock (Sync)
                    execute(command, payload, out reply, out error);
                if (error != 0)
                    Log("S3 " + command + ": error " + error);
            }
        }

        /// <summary>Reads the panel after a GS header; returns its summary, or why it is short.</summary>
        private static string readPanel(Func<int> next, string[] gs)
        {
            int size = 1024 * int.Parse(gs[6]), inked = 0, i;
            for (i = 0; i < size; i++)
            {
                int v = next();
                if (v < 0)
                    break;
                if (v != 0)
                    inked++;
            }
            int end = next();
            return string.Format("[{0} bytes, {1} inked{2}]", i, inked, i < size || end != CR ? ", malformed" : string.Empty);
        }

        private static string readFirmware(Func<int> next)
        {
            int size = 0, sum = 0, i;
            for (i = 0; i < 4; i++)
                size = (size << 8) | next();
            for (i = 0; i < size; i++)
                sum ^= next();
            int check = next();
            next();
            return string.Format("[firmware {0} bytes, checksum {1}]", size, check == sum ? "ok" : "bad");
        }

        private Card currentCard()
        {
            if (card == null)
                card = new Card { Number = ++cardNumber };
            return card;
        }

        private void execute(string command, string payload, out string reply, out int error)
        {
            reply = string.Empty;
            error = 0;
            string[] f = command.Split(' ');
            switch (f[0])
            {
                case "?STAT":   // jam, cleaning, cover/encoder, busy, error
                    reply = string.Format("0 0 0 {0} 0", card == null ? 0 : 1);
                    break;
                case "MI":
                    reply = card == null ? "READY" : "PRINTING";
                    break;
                case "V":
                    reply = "CARD3A 01.00.05";
                    break;
                case "%HEAD":
                    reply = "H" + serial();
                    break;
                case "%SERIE":
                    reply = "C" + serial();
                    break;
                case "RIB_VER":
                    reply = "1 2 0";
                    break;
                case "+OEMNAM":
                    reply = "Fabrikam Labs";
                    break;
                case "+RIBOE":
                case "!RIBOEM":
                    reply = "FL";
                    break;
                case "!V":      // 20: encoder installed, 23: stripe location (0 = back)
                    reply = f.Length > 1 && f[1] == "20" ? "1" : "0";
                    break;
                case "!RIBBON":
                    reply = RibbonType.ToString();
                    break;
                case "!RIBLEN":
                    reply = ribbonRemaining.ToString();
                    break;
                case "!CC":
                    reply = CardsPrinted.ToString();
                    break;
                case "+PRF":
                    if (f.Length > 1)
                        preFeed = int.Parse(f[1]);
                    else
                        reply = preFeed.ToString();
                    break;
                case "+OY":
                case "+OYB":
                case "+MONO":
                    reply = "0";
                    break;
                case "SDATA":
                case "MASTER":
                case "SXY":
                case "MIS":
                case "F":
                case "$F":
                case "vF":
                // DC only consumes the firmware bytes that readFirmware counted and checksummed.
                // Nothing is installed, unlike a real firmware download, which replaces the
                // printer's firmware.
                case "DC":
                    break;
                case "JOB":
                    card = new Card { Number = ++cardNumber };
                    break;
                case "&R":
                    Array.Clear(magBuffer, 0, magBuffer.Length);
                    break;
                case "&B":
                    magBuffer[int.Parse(f[1])] = command.Substring(command.IndexOf(' ', 3) + 1);
                    break;
                case "&E*":
                    Array.Copy(magBuffer, currentCard().Tracks, magBuffer.Length);
                    break;
                case "&L":
                    reply = currentCard().Tracks[int.Parse(f[1])] ?? string.Empty;
                    break;
                case "GS":
                    currentCard().Pending = panelNames[int.Parse(f[1])] + payload;
                    break;
                case "IS":
                case "I":
                case "IV":
                    if (card == null || card.Pending == null)
                        error = UnknownCommand;
                    else
                    {
                        card.Printed[card.Side].Add(card.Pending);
                        card.Pending = null;
                    }
                    break;
                case "MF":
                    currentCard().Side ^= 1;
                    break;
                case "MO":
                case "MC":
                    if (card != null)
                    {
                        if (f[0] == "MO")
                        {
                            CardsPrinted++;
                            ribbonRemaining -= card.Printed.Count(side => side.Count > 0);
                            Cards.Add(card);
                        }
                        Log((f[0] == "MO" ? "ejected " : "rejected ") + card);
                        card = null;
                    }
                    break;
                case "R":
                    card = null;
                    Array.Clear(magBuffer, 0, magBuffer.Length);
                    Log("reset");
                    break;
                default:
                    error = UnknownCommand;
                    break;
            }
        }

        /// <summary>The address's four numbers, so each printer has its own serial.</summary>
        private string serial()
        {
            return string.Concat(Address.GetAddressBytes().Select(b => b.ToString("000")));
        }
    }
}
