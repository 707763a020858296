using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using GallaVo;
using GallaVo.ObroRio;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>
    /// GallaVo's queues, printers and jobs against the database and the printer stand-ins: the
    /// Series 8 stand-in is the printer "JT-Printer" that the job queues hold.
    /// </summary>
    [Collection("Database")]
    public class JobTests : IClassFixture<PrinterDeviceFixture>
    {
        private const string Printer = PrinterDeviceFixture.Series8;
        private readonly PrinterDeviceFixture device;
        private static readonly byte[] front = Cards.Card(Color.Red);

        public JobTests(PrinterDeviceFixture device)
        {
            this.device = device;
            using (var p = new ZBRFW.BLLPrinter())
                if (!p.PrinterAliasExists("JT-Printer", Printer))
                    p.Add(Printer, "JT-Printer", "ZXP Series 8");
            new ZBRFW.ZBRFile().CreateDataDirectory(); // the host's part
            // The first queue of a database takes port 9100, which can't be deleted; the test queues come after it.
            QUEUE_LIST[] queues = null;
            using (var q = new ZBRFW.BLLQueue())
                if (q.List(QUEUE_ORDER_BY.QueueName, ORDER_TYPE.Ascending, ref queues) == 0)
                    addQueue("JT-9100", false);
        }

        private static void addQueue(string name, bool withPrinter)
        {
            using (var q = new ZBRFW.BLLQueue())
            {
                q.Add(name, QUEUE_SEQUENCE.RoundRobin, "ZXP_SERIES_8", 1, "", "", "", "", true, MAG_ENCODING_TYPE.ISO, false, false, false);
                if (withPrinter)
                    q.AttachPrinter(name, "JT-Printer");
            }
        }

        private static void deleteQueue(string name)
        {
            using (var q = new ZBRFW.BLLQueue())
                q.Delete(name);
        }

        /// <summary>A job with a front image and track 1, committed when the BLLJob is disposed.</summary>
        private static int addJob(string queue, string track1)
        {
            using (var job = new ZBRFW.BLLJob())
            {
                int id = job.AddJob(queue, job.GetNextZPSActionID(), Guid.NewGuid().ToString(), 2, JOB_SOURCE.Magazine, JOB_DESTINATION.Eject, 1, 1, 30, true, false, false, 0, true, "127.0.0.1");
                job.AddJobSide(id, SIDE.Front, ORIENTATION.Landscape, ROTATION.Rotate_0, SHARPNESS.Normal, KMODE.None);
                job.AddJobData(id, 1, SIDE.Front, PRINT_TYPE.Color, 0, OPACITY.Transparent, 0, 0, 0, false, false, 0, front, -255);
                job.AddJobMag(id, 1, SIDE.Front, track1, MAG_ENCODING_TYPE.ISO, MAG_DATA_FORMAT.Ascii, MAG_COERCIVITY.HighCo, false);
                return id;
            }
        }

        private static JOB_REC jobRec(int id)
        {
            var rec = new JOB_REC();
            using (var job = new ZBRFW.BLLJob())
                job.GetJobRec(id, ref rec);
            return rec;
        }

        [Fact]
        public void Queue_is_added_updated_given_a_printer_listed_and_deleted()
        {
            addQueue("JT-Queue", false);
            using (var q = new ZBRFW.BLLQueue())
            {
                q.Update("JT-Queue", QUEUE_SEQUENCE.Express, "ZXP_SERIES_7", 2, "", "", "", "", false, false, false);
                q.AttachPrinter("JT-Queue", "JT-Printer");

                var rec = new QUEUE_REC();
                q.GetRec("JT-Queue", ref rec);
                Assert.Equal("ZXP_SERIES_7 2 False", rec.model + " " + rec.sides + " " + rec.mag);
                QUEUE_LIST[] queues = null;
                q.List(QUEUE_ORDER_BY.QueueName, ORDER_TYPE.Ascending, ref queues);
                Assert.Equal(QUEUE_SEQUENCE.Express, queues.Single(x => x.queueName == "JT-Queue").sequence);
                PRINTER_LIST[] printers = null;
                Assert.Equal(1, q.PrinterList("JT-Queue", PRINTER_ORDER_BY.PrinterAlias, ORDER_TYPE.Ascending, ref printers));
                Assert.Equal(Printer, printers[0].printerAlias);

                q.Delete("JT-Queue");
                Assert.False(q.Exists("JT-Queue"));
            }
            var prn = new PRINTER_REC();
            using (var p = new ZBRFW.BLLPrinter())
                p.GetRec(Printer, ref prn);
            Assert.Equal(0, prn.queueID);
        }

        [Fact]
        public void Printer_is_added_from_the_device_renamed_grouped_listed_and_deleted()
        {
            string s3 = PrinterDeviceFixture.Series3;
            using (var p = new ZBRFW.BLLPrinter())
            {
                p.Add(s3, "JT-S3", "ZXP Series 3");
                var media = new PRINTER_MEDIA_REC();
                p.GetMediaRec(s3, ref media);
                Assert.False(string.IsNullOrEmpty(media.ribbonDescr));

                p.UpdateHeader(s3, "JT-S3 Renamed", "ZXP Series 3");
                p.PrinterGroupAdd("JT-Group", "badges");
                p.UpdatePrinterGroup("JT-S3 Renamed", "JT-Group");
                PRINTER_LIST[] list = null;
                Assert.Equal(1, p.List(PRINTER_ORDER_BY.PrinterName, ORDER_TYPE.Ascending, "JT-Group", ref list));
                Assert.Equal("JT-S3 Renamed " + s3 + " ZXP_SERIES_3", list[0].printerName + " " + list[0].printerAlias + " " + p.GetModel(s3));

                p.Delete("JT-S3 Renamed");
                p.List(PRINTER_ORDER_BY.PrinterName, ORDER_TYPE.Ascending, ref list);
                Assert.DoesNotContain(list, x => x.printerAlias == s3);
            }
        }

        [Fact]
        public void Job_intake_stores_sides_image_tracks_and_print_job()
        {
            addQueue("JT-Intake", false);
            int id = addJob("JT-Intake", "JT INTAKE");
            using (var job = new ZBRFW.BLLJob())
            {
                job.AddPrintJob(id, 77, Printer, 1);

                JOB_SIDE_REC[] sides = null;
                JOB_DATA_REC[] data = null;
                JOB_MAG_REC[] mag = null;
                Assert.Equal(1, job.JobSideList(id, ref sides));
                Assert.Equal(1, job.JobDataList(id, (short)SIDE.Front, ref data));
                Assert.Equal(1, job.JobMagList(id, ref mag));
                Assert.Equal("Landscape Color JT INTAKE", sides[0].orientation + " " + data[0].printType + " " + mag[0].data);
                int bytes;
                Assert.Equal(front, new ZBRFW.ZBRFile().ReadData(id, data[0].reference, out bytes));
                var pj = new PRINT_JOB_REC();
                job.GetPrintJobRec(id, ref pj);
                Assert.Equal(77 + " " + Printer, pj.printerActionID + " " + pj.printerAlias);
            }
            Assert.Equal("JT-Intake", jobRec(id).queueName);
            deleteQueue("JT-Intake");
        }

        [Fact]
        public void Process_sends_the_job_to_the_printer_Status_records_its_completion_and_it_cannot_be_cancelled()
        {
            addQueue("JT-Process", true);
            try
            {
                int id = addJob("JT-Process", "JT PROCESS");
                using (var job = new ZBRFW.BLLJob())
                {
                    // Each pass serves the next queue in turn; other queues of the shared database may come first.
                    for (int i = 0; i < 20 && string.IsNullOrEmpty(jobRec(id).startDate); i++)
                        job.Process(out _, out _, out _);
                    for (int i = 0; i < 40 && string.IsNullOrEmpty(jobRec(id).completeDate); i++)
                    {
                        Thread.Sleep(250);
                        job.Status(out _);
                    }
                    var status = new JOB_STATUS();
                    job.GetJobStatus(id, ref status);
                    Assert.Equal("done_ok", status.printingStatus);
                    Assert.False(job.CancelPrintJob(id, JOB_STATE.Active, null, true)); // too late
                }
                Assert.False(string.IsNullOrEmpty(jobRec(id).completeDate));
                Assert.Contains("1=JT PROCESS", device.LastCard(Printer));
            }
            finally
            {
                deleteQueue("JT-Process");
            }
        }

        [Fact]
        public void Cancel_deletes_a_pending_job_and_its_data_and_refuses_it_once_gone()
        {
            addQueue("JT-Cancel", false);
            int id = addJob("JT-Cancel", "JT CANCEL");
            using (var job = new ZBRFW.BLLJob())
            {
                Assert.True(job.CancelPrintJob(id, JOB_STATE.Pending, null, true));
                Assert.False(string.IsNullOrEmpty(jobRec(id).deleteDate));
                int bytes;
                Assert.Null(new ZBRFW.ZBRFile().ReadData(id, 1, out bytes));

                Assert.Throws<ArgumentException>(() => job.CancelPrintJob(id, JOB_STATE.Pending, null, true));

                int held = addJob("JT-Cancel", "JT HELD");
                job.UpdateJobPriority(held, -1);
                Assert.True(job.CancelPrintJob(held, JOB_STATE.Held, null, true));
            }
            deleteQueue("JT-Cancel");
        }

        [Fact]
        public void Job_lists_show_a_pending_job_by_state_and_queue()
        {
            addQueue("JT-List", false);
            int id = addJob("JT-List", "JT LIST");
            JOB_LIST[] list = null;
            using (var job = new ZBRFW.BLLJob())
            {
                job.JobList(JOB_STATE.Pending, ref list);
                Assert.Equal("JT-List", list.Single(j => j.zpsActionID == id).queueName);
                string today = DateTime.Now.ToString("yyyy-MM-dd");
                job.JobList(JOB_STATE.Pending, today, today, ORDER_TYPE.Descending, ref list);
                Assert.Contains(list, j => j.zpsActionID == id);
                list = null;
                job.JobList(JOB_STATE.Completed, ref list);
                Assert.DoesNotContain(list ?? new JOB_LIST[0], j => j.zpsActionID == id);
            }
            using (var q = new ZBRFW.BLLQueue())
            {
                Assert.Equal(1, q.JobList("JT-List", JOB_STATE.Pending, ref list));
                Assert.Equal(id, list[0].zpsActionID);
                Assert.Equal(1, q.GetJobCount("JT-List", JOB_STATE.Pending));
            }
            deleteQueue("JT-List");
        }

        [Fact]
        public void Names_in_use_are_refused_for_queues_printers_and_groups()
        {
            addQueue("JT-Dup", false);
            using (var q = new ZBRFW.BLLQueue())
                Assert.Throws<ArgumentException>(() => q.Add("JT-Dup", QUEUE_SEQUENCE.RoundRobin, "ZXP_SERIES_8", 1, "", "", "", "", false, MAG_ENCODING_TYPE.ISO, false, false, false));
            using (var p = new ZBRFW.BLLPrinter())
            {
                Assert.Throws<ArgumentException>(() => p.Add(Printer, "JT-Other", "ZXP Series 8"));
                p.PrinterGroupAdd("JT-DupGroup", "");
                Assert.Throws<ArgumentException>(() => p.PrinterGroupAdd("JT-DupGroup", ""));
            }
            deleteQueue("JT-Dup");
        }

        [Fact]
        public void Deleting_a_queue_cancels_its_pending_jobs_and_frees_its_printer_and_name_but_not_port_9100()
        {
            QUEUE_LIST[] queues = null;
            using (var q = new ZBRFW.BLLQueue())
                q.List(QUEUE_ORDER_BY.QueueName, ORDER_TYPE.Ascending, ref queues);
            Assert.Throws<ArgumentException>(() => deleteQueue(queues.Single(x => x.port == 9100).queueName));

            addQueue("JT-InUse", true);
            int id = addJob("JT-InUse", "JT IN USE");

            deleteQueue("JT-InUse");

            Assert.False(string.IsNullOrEmpty(jobRec(id).deleteDate));
            Assert.Throws<ArgumentException>(() => addJob("JT-InUse", "JT AFTER"));
            addQueue("JT-InUse", true);
            deleteQueue("JT-InUse");
        }
    }
}
