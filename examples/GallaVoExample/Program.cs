// Example of the GallaVo library doing the Print Manager's part: with the configuration and a
// database made from Schema.xml it adds a printer read from a running printer (stubs/PrinterDevice),
// a queue holding that printer, and a job with a front image and magnetic tracks; it processes the
// job (the card goes to the printer), polls its status until it is done and prints the job's
// record and the printer's counters.
// Usage: MONO_IOMAP=all mono GallaVoExample.exe <printer address>
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using GallaVo;
using GallaVo.ObroRio;

namespace GallaVoExample
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: GallaVoExample.exe <printer address>");
                return 1;
            }
            string printer = args[0], name = "Example " + printer, queue = "Example";
            Install();

            // The printer is added from what the device reports; the queue holds it.
            var prn = new PRINTER_REC();
            using (var p = new ZBRFW.BLLPrinter())
            {
                if (!p.PrinterAliasExists(name, printer))
                    p.Add(printer, name, "ZXP Series 8");
                p.GetRec(printer, ref prn);
            }
            Console.WriteLine("Printer {0}: {1}, model {2}, {3} cards printed when added", printer, prn.printerName, prn.model, prn.cardsPrinted);
            using (var q = new ZBRFW.BLLQueue())
            {
                if (!q.Exists(queue))
                    q.Add(queue, QUEUE_SEQUENCE.RoundRobin, "ZXP_SERIES_8", 1, "", "", "", "", true, MAG_ENCODING_TYPE.ISO, false, false, false);
                q.AttachPrinter(queue, printer);
                var rec = new QUEUE_REC();
                q.GetRec(queue, ref rec);
                Console.WriteLine("Queue {0}: port {1}, model {2}, sides {3}", rec.queueName, rec.port, rec.model, rec.sides);
            }

            // The job: front side image and three magnetic tracks, committed when the BLLJob is disposed.
            int id;
            using (var job = new ZBRFW.BLLJob())
            {
                id = job.AddJob(queue, job.GetNextZPSActionID(), Guid.NewGuid().ToString(), 2, JOB_SOURCE.Magazine, JOB_DESTINATION.Eject, 1, 1, 30, true, false, false, 0, true, "127.0.0.1");
                job.AddJobSide(id, SIDE.Front, ORIENTATION.Landscape, ROTATION.Rotate_0, SHARPNESS.Normal, KMODE.None);
                job.AddJobData(id, 1, SIDE.Front, PRINT_TYPE.Color, 0, OPACITY.Transparent, 0, 0, 0, false, false, 0, Card(), -255);
                job.AddJobMag(id, 1, SIDE.Front, "EXAMPLE CARD", MAG_ENCODING_TYPE.ISO, MAG_DATA_FORMAT.Ascii, MAG_COERCIVITY.HighCo, false);
                job.AddJobMag(id, 2, SIDE.Front, "1234567890", MAG_ENCODING_TYPE.ISO, MAG_DATA_FORMAT.Ascii, MAG_COERCIVITY.HighCo, false);
                job.AddJobMag(id, 3, SIDE.Front, "42", MAG_ENCODING_TYPE.ISO, MAG_DATA_FORMAT.Ascii, MAG_COERCIVITY.HighCo, false);
            }
            Console.WriteLine("Job {0} added to queue {1}", id, queue);

            using (var job = new ZBRFW.BLLJob())
            {
                // Each Process call serves the next queue in turn, as the host's loop does.
                var rec = new JOB_REC();
                for (int i = 0; i < 20 && string.IsNullOrEmpty(rec.startDate); i++)
                {
                    int processed;
                    string processedQueue;
                    JOB_PROCESS_STATE state;
                    job.Process(out processed, out processedQueue, out state);
                    job.GetJobRec(id, ref rec);
                    Console.WriteLine("Process: job {0}, queue {1}", processed, processedQueue);
                }

                var status = new JOB_STATUS();
                for (int i = 0; i < 120 && string.IsNullOrEmpty(rec.completeDate) && string.IsNullOrEmpty(rec.deleteDate); i++)
                {
                    Thread.Sleep(500);
                    int polled;
                    job.Status(out polled);
                    job.GetJobStatus(id, ref status);
                    job.GetJobRec(id, ref rec);
                    Console.WriteLine("Status: {0}, error {1}", status.printingStatus, status.errorCode);
                }
                var pj = new PRINT_JOB_REC();
                job.GetPrintJobRec(id, ref pj);
                Console.WriteLine("Job {0}: queue {1}, printer {2} action {3}, copies {4}, sides {5}, mag {6}, received {7}, started {8}, completed {9}, deleted {10}",
                    rec.zpsActionID, rec.queueName, pj.printerAlias, pj.printerActionID, rec.copies, rec.sides, rec.mag, rec.receivedDate, rec.startDate, rec.completeDate, rec.deleteDate);
            }
            using (var ops = new ZBRFW.BLLPrinterOps(printer, "ZXP_SERIES_8", 5f))
            {
                PRINTER_STATUS st;
                ops.GetPrinterStatus(out st);
                Console.WriteLine("Printer {0}: {1} cards printed, status {2}, error {3}", printer, ops.GetTotalCardCount(), st.status, st.error);
            }
            return 0;
        }

        /// <summary>
        /// Installs the shipped configuration.xml, Schema.xml (data/) and the rasterizer's files
        /// where GallaVo reads them when they are absent, and creates the database and the job
        /// data folder when absent.
        /// </summary>
        static void Install()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fabrikam Labs", "Enterprise", "ZXP");
            string common = Path.Combine(root, "Common"), database = Path.Combine(root, "Database");
            Directory.CreateDirectory(common);
            Directory.CreateDirectory(database);
            if (!File.Exists(Path.Combine(common, "configuration.xml")) && !File.Exists(Path.Combine(common, "configuration.bin")))
                File.Copy(Path.Combine(dir, "data", "configuration.xml"), Path.Combine(common, "configuration.xml"));
            if (!File.Exists(Path.Combine(database, "Schema.xml")))
                File.Copy(Path.Combine(dir, "data", "Schema.xml"), Path.Combine(database, "Schema.xml"));
            foreach (string f in new[] { "LUTS.txt", "LUTSKD.txt", "ProcessParams.txt" })
                if (!File.Exists(Path.Combine(common, f)))
                    File.Copy(Path.Combine(dir, f), Path.Combine(common, f));

            string type, cs, work, group, level;
            ZBRFW.BLLXML.GetConfig(out type, out cs, out work, out group, out level);
            string file = new System.Data.SQLite.SQLiteConnectionStringBuilder(cs).DataSource;
            if (!File.Exists(file))
            {
                using (var mgr = new ZBRFW.BLLDBMgr())
                    mgr.CreateDB(cs);
                Console.WriteLine("Created database {0}", file);
            }
            new ZBRFW.ZBRFile().CreateDataDirectory();
        }

        /// <summary>The card's front: a bitmap with a coloured band and a name.</summary>
        static byte[] Card()
        {
            using (var bmp = new Bitmap(1024, 640, PixelFormat.Format24bppRgb))
            using (var ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.SteelBlue, 0, 0, 1024, 160);
                    g.DrawString("Example Card", new Font(FontFamily.GenericSansSerif, 48), Brushes.Black, 60, 300);
                }
                bmp.Save(ms, ImageFormat.Bmp);
                return ms.ToArray();
            }
        }
    }
}
