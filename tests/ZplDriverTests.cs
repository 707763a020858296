using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using GallaVo;
using GallaVo.ObroRio;
using Xunit;

namespace Tests
{
    /// <summary>The printer device stand-in, started on its own loopback address for the ZPL driver tests.</summary>
    public sealed class ZplDevice : IDisposable
    {
        public const string Address = "127.0.0.9";
        readonly StandInProcess _process = new StandInProcess("PrinterDevice.exe", Address);

        public ZplDevice() { StandInProcess.WaitForPort(Address, 9100); }

        /// <summary>
        /// Fails unless a matching console line shows up within about 10 s (100 checks 100 ms
        /// apart); with no match, Assert.Contains sees an empty string.
        /// </summary>
        public void WaitFor(string text) { _process.WaitFor(text); }

        public void Dispose() { _process.Dispose(); }
    }

    [Collection("Database")]
    public class ZplDriverTests : IClassFixture<ZplDevice>
    {
        readonly ZplDevice _device;

        public ZplDriverTests(ZplDevice device) { _device = device; }

        static ZBRFW.BLLPrinterOps Ops() { return new ZBRFW.BLLPrinterOps(ZplDevice.Address, "ZPL", 5f); }

        static byte[] Side(Color color)
        {
            using (Bitmap bmp = new Bitmap(1012, 638))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(color);
                bmp.Save(ms, ImageFormat.Bmp);
                return ms.ToArray();
            }
        }

        [Fact]
        public void ConnectsAndReadsStatusAndDeviceInfo()
        {
            using (ZBRFW.BLLPrinterOps ops = Ops())
            {
                ops.GetPrinterStatus(out PRINTER_STATUS status);
                ops.GetDeviceInfo(out DEVICE_INFO info);

                Assert.True(ops.IsConnected);
                Assert.Equal(0, status.error);
                Assert.Equal("Ready", ops.GetStatusMessageString(status.error));
                Assert.Equal("ZPL Card Printer", info.model);
                Assert.False(string.IsNullOrEmpty(info.serialNumber));
            }
        }

        [Fact]
        public void PrintsTwoSidedColourCard()
        {
            using (ZBRFW.BLLPrinterOps ops = Ops())
            {
                // The total card count must grow by exactly one for each job.
                int before = ops.GetTotalCardCount();
                ops.Print(1, "", PRINT_TYPE.Color, Side(Color.Red), PRINT_TYPE.Color, Side(Color.Blue), out int actionID);

                Assert.True(actionID > 0);
                Assert.Equal(before + 1, ops.GetTotalCardCount());
            }
            // Console lines are awaited after the connection is disposed; WaitFor searches
            // everything the process has printed so far.
            _device.WaitFor("front: R:FRONT0.PNG 1012x638 colour");
            _device.WaitFor("back: R:BACK1.PNG 1012x638 colour");
        }

        [Fact]
        public void EncodesMagneticOnlyJob()
        {
            using (ZBRFW.BLLPrinterOps ops = Ops())
            {
                int before = ops.GetTotalCardCount();
                ops.MagDataOnly("%B4111111111111111^DOE/JANE^2512?", "4111111111111111=2512?", "", out int actionID);

                Assert.True(actionID > 0);
                Assert.Equal(before + 1, ops.GetTotalCardCount());
            }
            _device.WaitFor("track 1: %B4111111111111111^DOE/JANE^2512?");
            _device.WaitFor("track 2: 4111111111111111=2512?");
        }

        [Fact]
        public void ReportsJobDone()
        {
            using (ZBRFW.BLLPrinterOps ops = Ops())
            {
                // Only track 2 is given, and the status is read right after the call with no
                // polling, so the job must already report "done_ok".
                ops.MagDataOnly("", "12345", "", out int actionID);
                ops.GetJobStatus(actionID, out JOB_STATUS status);

                Assert.Equal("done_ok", status.printingStatus);
            }
        }
    }
}
