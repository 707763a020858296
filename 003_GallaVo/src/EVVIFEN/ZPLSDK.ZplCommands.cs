using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using GallaVo.ObroRio;

namespace EVVIFEN
{
    partial class MELVARIO
    {
        public partial class ZPLSDK : IZBRSDK, IDisposable
        {
            static internal byte[] _ = new byte[32];

            /// <summary>
            /// Shared by every instance, since the job runner makes a new one for each job.
            /// </summary>
            private static long zplActionID = 0;
            private string _dataPath = string.Empty;

            /// <summary>
            /// Maps each byte to one char and back, so ZPL text and binary downloads pass unchanged.
            /// </summary>
            private static readonly Encoding _latin1 = Encoding.GetEncoding(28591);

            private enum ERROR
            {
                SUCCESS = 0, UNKNOWN, SDK_EXCEPTION, DEVICE_NOT_CONNECTED, SOCKET_NOT_CONNECTED, FAILED_READ,
                RIBBON_END, INVALID_RIBBON, CARD_JAM, HOPPER_EMPTY, HOPPER_FULL, DOOR_OPEN, PRINTING
            }

            public short PrintWithMag(int copies, string track1, string track2, string track3, out int actionID)
            {
                return print(copies, _jobData, new string[] { track1, track2, track3 }, out actionID);
            }

            public string GetStatusMessageString(ushort alarm)
            {
                switch ((ERROR)alarm)
                {
                    case ERROR.SUCCESS: return "Ready";
                    case ERROR.SDK_EXCEPTION: return "Driver error";
                    case ERROR.DEVICE_NOT_CONNECTED:
                    case ERROR.SOCKET_NOT_CONNECTED: return "Printer not connected";
                    case ERROR.FAILED_READ: return "No reply from printer";
                    case ERROR.RIBBON_END: return "Ribbon out";
                    case ERROR.INVALID_RIBBON: return "Invalid ribbon";
                    case ERROR.CARD_JAM: return "Card jam";
                    case ERROR.HOPPER_EMPTY: return "Card feeder empty";
                    case ERROR.HOPPER_FULL: return "Output hopper full";
                    case ERROR.DOOR_OPEN: return "Door open";
                    case ERROR.PRINTING: return "Printing";
                    default: return "Unknown error";
                }
            }

            /// <summary>
            /// The printer's settings as XML (^HZA): one setting element per variable.
            /// </summary>
            public void GetConfiguration(out string xmlConfiguration)
            {
                xmlConfiguration = command("^XA^HZA^XZ", true);
            }

            /// <summary>
            /// Takes XML in the shape GetConfiguration returns and sets each setting with SGD setvar.
            /// </summary>
            public void SetConfiguration(string xmlConfiguration)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlConfiguration);
                foreach (XmlElement setting in doc.GetElementsByTagName("setting"))
                {
                    command(string.Format("! U1 setvar \"{0}\" \"{1}\"\r\n", setting.GetAttribute("name"), setting.InnerText), false);
                }
            }

            /// <summary>
            /// Built from the host identification (~HI): model, firmware, dots per mm, memory, options.
            /// </summary>
            public void GetCapabilities(out string xmlCapabilities)
            {
                string[] hi = command("~HI", true).Trim().Split(',');
                xmlCapabilities = new XElement("capabilities", new XElement("model", hi[0]), new XElement("firmware", hi[1]),
                    new XElement("dots_per_mm", hi[2]), new XElement("memory", hi[3]), new XElement("options", hi[4])).ToString();
            }

            /// <summary>
            /// From ~HM (total, maximum and available RAM in KB): ram is what is available now,
            /// additional the total installed.
            /// </summary>
            public void GetAvailableMemory(out int ram, out int additional)
            {
                string[] hm = command("~HM", true).Trim().Split(',');
                ram = int.Parse(hm[2]);
                additional = int.Parse(hm[0]);
            }

            public int GetTotalCardCount()
            {
                return int.Parse(getVar("odometer.total_card_count"));
            }

            /// <summary>
            /// The firmware file goes to the printer as it is, like a job.
            /// </summary>
            public void FirmwareDownload(string filename)
            {
                int err = 0;
                sendData(File.ReadAllBytes(filename), out err);
                if (err != 0)
                    throw new Exception(String.Format("ZPLSDK:FirmwareDownload - sendData error:{0}", err));
            }

            // A ZPL printer has no laminator, transfer station, sensors list, job list or card reject.
            public int GetCardsLaminated() { return 0; }
            public void GetTransferTempOffsets(out int topSnglOffset, out int botSnglOffset, out int topDblOffset, out int botDblOffset)
            {
                topSnglOffset = botSnglOffset = topDblOffset = botDblOffset = 0;
            }
            public void GetCleaningIntervals(out int feederPath, out int atmPath, out int transferPath)
            {
                feederPath = atmPath = transferPath = 0;
            }
            public void GetSensorStates(out object sensorStates) { sensorStates = null; }
            public void GetSensorValues(out object sensorValues) { sensorValues = null; }
            public void GetJobList(out object jobList) { jobList = null; }
            public bool RejectCard() { return false; }

            /// <summary>
            /// Builds one card job. Each image layer is downloaded as a PNG object (~DY) named after
            /// its side and placed in the format (^FO, ^IM); a layer that already holds ZPL gives the
            /// body of its format, and what stands before its ^XA goes ahead of the format. Tracks
            /// 1 to 3 are encoded with ^ME, their data escaped with ^FH.
            /// </summary>
            private byte[] buildJob(int copies, JOBDATA[] layers, string[] tracks)
            {
                MemoryStream job = new MemoryStream();
                StringBuilder format = new StringBuilder("^XA^PQ" + copies);
                for (int i = 0; layers != null && i < layers.Length; i++)
                {
                    byte[] data = layers[i].jobData;
                    if (data == null)
                        continue;
                    if (isZpl(data))
                    {
                        string zpl = _latin1.GetString(data);
                        if (zpl.IndexOf("^XA", StringComparison.OrdinalIgnoreCase) < 0)
                            zpl = "^XA" + zpl;
                        int start = zpl.IndexOf("^XA", StringComparison.OrdinalIgnoreCase);
                        int end = zpl.LastIndexOf("^XZ", StringComparison.OrdinalIgnoreCase);
                        if (end < start)
                            end = zpl.Length;
                        write(job, zpl.Substring(0, start));
                        format.Append(zpl, start + 3, end - start - 3);
                    }
                    else
                    {
                        string name = (layers[i].side == (short)SIDE.Back ? "BACK" : "FRONT") + i;
                        byte[] png = toPng(data);
                        write(job, string.Format("~DYR:{0},B,P,{1},,", name, png.Length));
                        job.Write(png, 0, png.Length);
                        format.AppendFormat("^FO{0},{1}^IMR:{2}.PNG^FS", layers[i].x, layers[i].y, name);
                    }
                }
                for (int t = 0; tracks != null && t < tracks.Length; t++)
                {
                    if (!string.IsNullOrEmpty(tracks[t]))
                        format.AppendFormat("^ME{0}^FH^FD{1}^FS", t + 1,
                            tracks[t].Replace("_", "_5F").Replace("^", "_5E").Replace("~", "_7E"));
                }
                write(job, format.Append("^XZ").ToString());
                return job.ToArray();
            }

            private static bool isZpl(byte[] data)
            {
                foreach (byte b in data)
                {
                    if (!char.IsWhiteSpace((char)b))
                        return b == '^' || b == '~';
                }
                return false;
            }

            private static byte[] toPng(byte[] image)
            {
                using (MemoryStream input = new MemoryStream(image))
                using (Image img = Image.FromStream(input))
                using (MemoryStream png = new MemoryStream())
                {
                    img.Save(png, ImageFormat.Png);
                    return png.ToArray();
                }
            }

            private static void write(Stream stream, string text)
            {
                byte[] bytes = _latin1.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            }

            /// <summary>
            /// SGD getvar: the reply is the value in double quotes.
            /// </summary>
            private string getVar(string name)
            {
                return command(string.Format("! U1 getvar \"{0}\"\r\n", name), true).Trim().Trim('"');
            }

            /// <summary>
            /// Sends a command and returns the reply when one is read; a device not connected, or a
            /// send or read error, throws.
            /// </summary>
            private string command(string cmd, bool readResp)
            {
                int err = 0;
                string resp = string.Empty;
                if (!connected)
                    err = (int)ERROR.DEVICE_NOT_CONNECTED;
                else
                    sendCommand(cmd, out resp, readResp, out err);
                if (err != 0)
                {
                    string msg = string.Format("ZPLSDK:command {0} - ipAddr:{1}, Error:{2}", cmd.Trim(), _prnAlias, err);
                    Logger.WriteToLog(msg, Logger.LogLevel.Error);
                    throw new Exception(msg);
                }
                return resp;
            }
        }
    }
}
