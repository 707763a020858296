using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using PMInterface;
using Xunit;

namespace Tests
{
    public sealed class PrintManagerFixture : IDisposable
    {
        public const string Addr = "127.0.0.77";
        public const int Port = 9200;
        readonly StandInProcess _pm = new StandInProcess("PrintManager.exe", Addr, Port.ToString());
        public PrintManagerFixture() { StandInProcess.WaitForPort(Addr, Port); }
        public void Dispose() { _pm.Dispose(); }
    }

    public class PMInterfaceTests : IClassFixture<PrintManagerFixture>
    {
        const string Addr = PrintManagerFixture.Addr;
        readonly PrintMgr.Interface _pm = new PrintMgr.Interface(Addr, PrintManagerFixture.Port);

        /// <summary>
        /// Format string in which {0} becomes the template name. The text field holds the non-ASCII
        /// "Müller" and lines end in CRLF, so the read-back comparison checks an exact round trip.
        /// It has three field nodes: text, graphic and track.
        /// </summary>
        const string Template = "<?xml version='1.0'?>\r\n<template name='{0}'>\r\n<text field='name' x='10'>Müller</text>\r\n<graphic field='photo' />\r\n<track field='t1' />\r\n</template>\r\n";

        string StoreTemplate(string name)
        {
            string file = Path.Combine(Path.GetTempPath(), name + ".xml");
            File.WriteAllText(file, string.Format(Template, name));
            Assert.Equal("0", _pm.StoreTemplateByFilename(file).errCode);
            return name;
        }

        [Fact]
        public void QueuesAndPrintersComeFromTheDataFile()
        {
            QUEUE_DETAIL[] q = null;
            PRINTER_DETAIL[] p = null;
            Assert.Equal(2, _pm.RequestQueues(ref q));
            Assert.Equal(new[] { "Badges", "Visitors" }, q.Select(x => x.queueName));
            Assert.Equal(9201, q[0].port);
            Assert.True(q[0].mag && q[0].contactless && !q[1].mag);
            Assert.Equal(2, q[0].sides);
            Assert.Equal("Holographic", q[0].laminateTop);
            Assert.Equal(2, _pm.RequestPrinters(ref p));
            Assert.Equal("127.0.0.2", p[0].ipAddr);
            Assert.Equal("Badges", p[0].queueName);
            Assert.Equal(165.5m, p[0].filmTopTemp);
            Assert.Equal(480, p[0].ribbonPanelsRemaining);
            Assert.True(p[0].online);
        }

        [Fact]
        public void TemplateIsStoredListedReadAndDeleted()
        {
            string name = StoreTemplate("StoreT");
            ArrayList list;
            _pm.RequestTemplateList(out list);
            Assert.Contains(name, list.Cast<string>());
            Assert.Equal(string.Format(Template, name), _pm.RequestTemplateData(name));
            // Storing under a name already in use is expected to return errCode "ErrCode" plus a
            // detail message, not throw.
            RESPONSE again = _pm.StoreTemplate(name, "<template name='StoreT' />");
            Assert.Equal("ErrCode", again.errCode);
            Assert.Contains("already exists", again.detail);
            Assert.Equal("0", _pm.DeleteTemplate(name).errCode);
            _pm.RequestTemplateList(out list);
            Assert.DoesNotContain(name, list.Cast<string>());
            // A second delete of the same name fails with "ErrCode".
            Assert.Equal("ErrCode", _pm.DeleteTemplate(name).errCode);
        }

        [Fact]
        public void ImageIsStoredListedReadAndDeleted()
        {
            // 70000 bytes, more than 65535, where byte i is i cast to byte (0..255 repeating), so
            // the round trip covers a large payload whose content shows any shifted or dropped
            // chunk.
            byte[] image = Enumerable.Range(0, 70000).Select(i => (byte)i).ToArray();
            Assert.Equal("0", _pm.StoreImage("photoI", image, IMAGE_TYPE.PNG).errCode);
            ArrayList list;
            _pm.RequestImageList(out list);
            Assert.Contains("photoI", list.Cast<string>());
            Assert.Equal(image, _pm.RequestImageData("photoI"));
            Assert.Equal("0", _pm.DeleteImage("photoI").errCode);
            Assert.Equal("ErrCode", _pm.DeleteImage("photoI").errCode);
        }

        [Fact]
        public void DataDocumentFromTemplateBecomesAJobWithStatus()
        {
            string name = StoreTemplate("DataT");
            TEMPLATE_DETAIL[] detail = null;
            // Returns the number of field nodes (3), listed in document order.
            Assert.Equal(3, _pm.BuildTemplateDetailList(_pm.RequestTemplateData(name), ref detail));
            Assert.Equal(new[] { "text", "graphic", "track" }, detail.Select(d => d.node));
            // Only the text and graphic fields get data; the ampersand has to arrive escaped in
            // the XML data document.
            detail[0].data = "Ada & Co";
            detail[1].data = "/tmp/photo.bmp";
            RESPONSE resp = _pm.SubmitDataDocument(_pm.BuildDataDocument(name, false, DATA_FORMAT.XML, detail), DATA_FORMAT.XML);
            Assert.Equal("0", resp.errCode);

            JOB_STATUS_DETAIL one = new JOB_STATUS_DETAIL();
            // The single-job overload takes the actionID as a string, but the returned detail
            // holds it as an int.
            _pm.RequestJobStatus(true, resp.actionID, ref one);
            Assert.Equal(int.Parse(resp.actionID), one.actionID);
            Assert.Equal("Badges", one.queueName);
            Assert.Equal("127.0.0.2", one.ipAddr);
            Assert.Equal("done", one.printingStatus);
            Assert.NotEqual("", one.completeDate);

            JOB_STATUS_DETAIL[] all = null;
            // Lists completed jobs, passing the time one hour ago in the sortable "s" format
            // (yyyy-MM-ddTHH:mm:ss) and null for the next filter.
            _pm.RequestJobStatus(JOB_STATUS_TYPE.COMPLETED, false, DateTime.Now.AddHours(-1).ToString("s"), null, ref all);
            Assert.Contains(one.actionID, all.Select(j => j.actionID));
        }

        [Fact]
        public void HeldCsvDocumentCommandAndJobDocumentAreTakenIn()
        {
            string name = StoreTemplate("CsvT");
            TEMPLATE_DETAIL[] detail = null;
            _pm.BuildTemplateDetailList(_pm.RequestTemplateData(name), ref detail);
            RESPONSE held = _pm.SubmitDataDocument(_pm.BuildDataDocument(name, true, DATA_FORMAT.CSV, detail), DATA_FORMAT.CSV);
            Assert.Equal("0", held.errCode);
            JOB_STATUS_DETAIL[] list = null;
            Assert.Equal(1, _pm.RequestJobStatus(JOB_STATUS_TYPE.HELD, false, null, null, ref list));
            Assert.Equal(held.actionID, list[0].actionID.ToString());
            // The command and job documents are only checked for a non-empty actionID.
            Assert.NotEqual("", _pm.SubmitCommand("<command>reset</command>").actionID);
            Assert.NotEqual("", _pm.SubmitJobDocument("<job template='" + name + "' />").actionID);
        }

        [Fact]
        public void WrongRequestsGiveTheCodesOwnErrors()
        {
            // Bad names and an address with an octet of 300 raise ArgumentException with these
            // exact messages. A missing template or job comes back inside the response instead: an
            // empty actionID with detail text, or errorCode 1.
            Assert.Equal("No Name", Assert.Throws<ArgumentException>(() => _pm.DeleteTemplate("")).Message);
            Assert.Equal("No Image Name", Assert.Throws<ArgumentException>(() => _pm.StoreImage("", new byte[1], IMAGE_TYPE.BMP)).Message);
            Assert.Equal("Invalid IP Address", Assert.Throws<ArgumentException>(() => _pm.DeletePrinter("127.0.0.300")).Message);
            TEMPLATE_DETAIL[] detail = { new TEMPLATE_DETAIL { node = "text", field = "name", data = "x" } };
            RESPONSE resp = _pm.SubmitDataDocument(_pm.BuildDataDocument("NoSuchTemplate", false, DATA_FORMAT.XML, detail), DATA_FORMAT.XML);
            Assert.Equal("", resp.actionID);
            Assert.Equal("Template NoSuchTemplate not found", resp.detail);
            JOB_STATUS_DETAIL one = new JOB_STATUS_DETAIL();
            _pm.RequestJobStatus(false, "99999", ref one);
            Assert.Equal(1, one.errorCode);
            Assert.Equal("Job 99999 not found", one.errorDetail);
        }

        [Fact]
        public void QueueAndPrinterAreDeleted()
        {
            const string addr = "127.0.0.78";
            using (new StandInProcess("PrintManager.exe", addr, "9200"))
            {
                StandInProcess.WaitForPort(addr, 9200);
                PrintMgr.Interface pm = new PrintMgr.Interface(addr, 9200);
                Assert.Equal("0", pm.DeleteQueue("Visitors").errCode);
                Assert.Equal("0", pm.DeletePrinter("127.0.0.3").errCode);
                // Deleting the same printer again fails.
                Assert.Equal("ErrCode", pm.DeletePrinter("127.0.0.3").errCode);
                QUEUE_DETAIL[] q = null;
                PRINTER_DETAIL[] p = null;
                Assert.Equal(1, pm.RequestQueues(ref q));
                Assert.Equal(1, pm.RequestPrinters(ref p));
            }
        }

        [Fact]
        public void ReplyCutShortEndsWithNoResponseData()
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint below.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            Task.Run(() =>
            {
                using (Socket s = server.AcceptSocket())
                {
                    // The 4-byte header promises 100 bytes, but only 10 are sent before the socket
                    // closes, so Response has to notice the stream ended 90 bytes short.
                    s.Send(BitConverter.GetBytes(100));
                    s.Send(new byte[10]);
                }
            });
            SocketClass sock = new SocketClass();
            sock.SocketSetByServer("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
            int size;
            Task<byte[]> read = Task.Run(() => sock.Response(out size));
            // Racing against a 10-second delay turns a hang into a failed assert instead of a
            // blocked test run.
            Assert.True(Task.WhenAny(read, Task.Delay(10000)).Result == read, "Response hangs");
            // Task.Result wraps the thrown exception in an AggregateException, so its message is
            // read from InnerException.
            Assert.Equal("No response data", Assert.Throws<AggregateException>(() => read.Result).InnerException.Message);
            server.Stop();
        }

        [Fact]
        public void AttributeIsReadFromFirstMatchingNode()
        {
            PrintMgr.XML xml = new PrintMgr.XML();
            // With two t nodes the first one wins ("B", not "C"); a node without the attribute
            // yields an empty string.
            Assert.Equal("B", xml.AttributeGet("<a><t name='B'/><t name='C'/></a>", "t", "name"));
            Assert.Equal("", xml.AttributeGet("<a><t/></a>", "t", "name"));
        }
    }

    /// <summary>PrintMgr.Job through GallaVo (BLLPrinterOps, model zxp_series_8) against the printer stand-in
    /// (the device fixture also installs the rasterizer's LUT files that a Series 7/8 print reads).</summary>
    [Collection("Database")]
    public class PrintMgrJobTests : IClassFixture<PrinterDeviceFixture>
    {
        const string Addr = PrinterDeviceFixture.Series8;
        readonly PrinterDeviceFixture _device;

        /// <summary>
        /// Keeps the fixture so the test can ask for the last card the device recorded at this
        /// address.
        /// </summary>
        public PrintMgrJobTests(PrinterDeviceFixture device) { _device = device; }

        [Fact]
        public void CardIsPrintedWithMagAndCompletes()
        {
            byte[] front;
            // A blank 1024×640 bitmap encoded as BMP bytes is used as the front image.
            using (var bmp = new System.Drawing.Bitmap(1024, 640))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                front = ms.ToArray();
            }
            PrintMgr.Job job = new PrintMgr.Job(Addr, 9100, 30f);
            int actionID = job.Print("PVC", front, null, true, "TRACK ONE", "1234", "");
            Assert.NotEqual(0, actionID);
            Assert.Contains(actionID, job.JobList.Cast<int>());
            bool done = false;
            // Polls up to 60 times at 500 ms, about 30 s. The assignment inside the condition
            // leaves the last result in done, and the loop exits as soon as it turns true.
            for (int i = 0; i < 60 && !(done = job.IsJobComplete(actionID)); i++)
            {
                Thread.Sleep(500);
            }
            Assert.True(done);
            // The two track strings passed to Print appear in the device's record as tracks 1 and
            // 2.
            Assert.Contains("tracks [1=TRACK ONE, 2=1234]", _device.LastCard(Addr));
        }

        [Fact]
        public void QueueCardTypesComeFromThePrinter()
        {
            ArrayList cards;
            Assert.True(new PrintMgr.Job(Addr, 9100, 30f).GetQueueCardList(out cards) > 0);
        }
    }
}
