/*
 * Drives BLLPrinterOps and BLLPrinter against three PrinterDevice.exe processes, each listening on
 * port 9100 of its own loopback address. The theories run once per row of Printers. Print tests
 * submit a job, wait with waitForJob until it leaves in_progress, then match the line the device
 * logged for the ejected card. Some tests take the driver object out of BLLPrinterOps by
 * reflection through sdkOf and call it directly. The fixture copies the LUT and parameter files
 * into common application data before starting the processes.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GallaVo;
using GallaVo.ObroRio;
using Xunit;

/// <summary>
/// Three printer stand-ins (a Series 3 and a Series 8 address, and a Series 3 with a KDO ribbon),
/// the rasterizer's LUT files in the folder the driver reads them from.
/// </summary>
public sealed class PrinterDeviceFixture : IDisposable
{
    public const string Series3 = "127.0.0.33", Series8 = "127.0.0.38", Series3Kdo = "127.0.0.36";
    private static readonly string[] addresses = { Series3, Series8, Series3Kdo };
    private readonly Tests.StandInProcess[] devices;

    public PrinterDeviceFixture()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        string common = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fabrikam Labs", "Enterprise", "ZXP", "Common");
        // CreateDirectory is a no-op when the folder exists, and File.Copy overwrites, so reruns
        // refresh the files.
        Directory.CreateDirectory(common);
        foreach (string f in new[] { "LUTS.txt", "LUTSKD.txt", "ProcessParams.txt" })
            File.Copy(Path.Combine(dir, f), Path.Combine(common, f), true);

        // The KDO address gets "16" as its extra argument, and the other two get "2".
        devices = addresses.Select(address => new Tests.StandInProcess("PrinterDevice.exe", address, address == Series3Kdo ? "16" : "2")).ToArray();
        foreach (string address in addresses)
            Tests.StandInProcess.WaitForPort(address, 9100);
    }

    /// <summary>The last card the printer at address ejected, as it logged it.</summary>
    public string LastCard(string address)
    {
        // devices is parallel to addresses, so the index of the address picks its process. WaitFor
        // returns the first line containing "<address> ejected card".
        return devices[Array.IndexOf(addresses, address)].WaitFor(l => l.Contains(address + " ejected card"));
    }

    public void Dispose()
    {
        foreach (var p in devices)
            p.Dispose();
    }
}

[Collection("Database")]
public class Series3DriverTests : IClassFixture<PrinterDeviceFixture>
{
    public static readonly object[][] Printers =
    {
        new object[] { "zxp_series_3", PrinterDeviceFixture.Series3 },
        new object[] { "zxp_series_8", PrinterDeviceFixture.Series8 },
    };

    private readonly PrinterDeviceFixture device;

    public Series3DriverTests(PrinterDeviceFixture device)
    {
        this.device = device;
    }

    /// <summary>
    /// Polls the job as the program does until it leaves in_progress. A Series 3 job takes the
    /// printer only once the connection that sent it is closed.
    /// </summary>
    private static string waitForJob(ZBRFW.BLLPrinterOps ops, int actionID)
    {
        ops.Disconnect();
        JOB_STATUS status = new JOB_STATUS();
        // The first pass always runs. The loop then continues while the job is in_progress, for at
        // most 240 polls 250 ms apart, about 60 seconds.
        for (int i = 0; i < 240 && (i == 0 || status.printingStatus == "in_progress"); i++)
        {
            Thread.Sleep(250);
            ops.GetJobStatus(actionID, out status);
        }
        // The last status is returned even if the loop timed out, so a job still running shows up
        // as a failed "done_ok" assertion.
        Assert.Equal(0, status.errorCode);
        return status.printingStatus;
    }

    /// <summary>The printer driver that BLLPrinterOps drives, for the calls BLLJob makes on it directly.</summary>
    private static EVVIFEN.IZBRSDK sdkOf(ZBRFW.BLLPrinterOps ops)
    {
        // Reads the private _sdk field. If the field is not found, GetField returns null and this
        // line throws NullReferenceException.
        return (EVVIFEN.IZBRSDK)typeof(ZBRFW.BLLPrinterOps).GetField("_sdk", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ops);
    }

    [Theory, MemberData(nameof(Printers))]
    public void Connect_ReadsReadyStatus(string model, string address)
    {
        using (var ops = new ZBRFW.BLLPrinterOps(address, model, 5f))
        {
            PRINTER_STATUS status;
            ops.GetPrinterStatus(out status);

            Assert.True(ops.IsConnected);
            Assert.Equal(0, status.error);
            Assert.Equal("Ready", status.status);
        }
    }

    [Theory, MemberData(nameof(Printers))]
    public void GetDeviceInfo_ReadsThePrinter(string model, string address)
    {
        using (var ops = new ZBRFW.BLLPrinterOps(address, model, 5f))
        {
            DEVICE_INFO info;
            ops.GetDeviceInfo(out info);

            Assert.Equal("CARD3A", info.model);
            Assert.Equal("01.00.05", info.fwVersion);
            Assert.Equal("C" + string.Concat(address.Split('.').Select(n => n.PadLeft(3, '0'))), info.serialNumber);
            Assert.Equal("1.2.0", info.mediaVersion);
        }
    }

    [Fact]
    public void Series3_AddedPrinter_HasTheNetworkOfItsWebPages()
    {
        var net = new PRINTER_NETWORK_REC();
        using (var p = new ZBRFW.BLLPrinter())
        {
            p.Add(PrinterDeviceFixture.Series3, "S3-Printer", "ZXP Series 3");
            p.GetNetworkRec(PrinterDeviceFixture.Series3, ref net);
        }

        // The three fields are joined so that one assertion checks them all.
        Assert.Equal("255.0.0.0 127.0.0.1 02:00:7F:00:00:21", string.Join(" ", net.submask, net.gateway, net.macAddress));
    }

    [Theory, MemberData(nameof(Printers))]
    public void Print_TwoSidedColourCard_IsDone(string model, string address)
    {
        using (var ops = new ZBRFW.BLLPrinterOps(address, model, 5f))
        {
            int actionID;
            ops.Print(1, "PVC", PRINT_TYPE.Color, Tests.Cards.Card(Color.FromArgb(40, 90, 160)), PRINT_TYPE.MonoK, Tests.Cards.Card(Color.Black), out actionID);

            Assert.Equal("done_ok", waitForJob(ops, actionID));
        }

        // 655360 bytes is 1024 × 640 at one byte per pixel for each panel. Each inked count must
        // be nonzero.
        Assert.Matches(@"front \[Y\[655360 bytes, [1-9]\d* inked\], M\[655360 bytes, [1-9]\d* inked\], C\[655360 bytes, [1-9]\d* inked\]\] back \[K\[655360 bytes, [1-9]\d* inked\]\]", device.LastCard(address));
    }

    [Fact]
    public void Series3_KdoRibbon_PrintsA1bppImage()
    {
        using (var ops = new ZBRFW.BLLPrinterOps(PrinterDeviceFixture.Series3Kdo, "zxp_series_3", 5f))
        {
            int actionID;
            ops.Print(1, "PVC", PRINT_TYPE.MonoK, Tests.Cards.MonoCard(), out actionID);

            Assert.Equal("done_ok", waitForJob(ops, actionID));
        }

        Assert.Matches(@"front \[Kd\[655360 bytes, [1-9]\d* inked\]", device.LastCard(PrinterDeviceFixture.Series3Kdo));
    }

    [Fact]
    public void Series3_BackWithOnlyAnOverlayLayer_GetsTheOverlay()
    {
        using (var ops = new ZBRFW.BLLPrinterOps(PrinterDeviceFixture.Series3, "zxp_series_3", 5f))
        {
            PRINTER_STATUS printer;
            // A status call is made first so that _sdk is connected before it is used directly.
            ops.GetPrinterStatus(out printer); // connects
            // As BLLJob builds a layer that has no stored file: no data, graphic type NA.
            var sdk = sdkOf(ops);
            sdk.BuildGraphicLayer(0, (short)PRINT_TYPE.Color, 0, 0, 0, -1, 0, Tests.Cards.Card(Color.Green), 0, 0);
            // The back gets only an overlay layer with null data, and the card is expected to show
            // an O panel on the back.
            sdk.BuildGraphicLayer(1, (short)PRINT_TYPE.Overlay, 0, 0, 0, -1, (short)GRAPHIC_TYPE.NA, null, 0, 0);
            int actionID;
            sdk.Print(1, out actionID);

            Assert.Equal("done_ok", waitForJob(ops, actionID));
        }

        Assert.Matches(@"back \[O\[655360 bytes", device.LastCard(PrinterDeviceFixture.Series3));
    }

    [Theory, MemberData(nameof(Printers))]
    public void MagDataOnly_IsDone(string model, string address)
    {
        using (var ops = new ZBRFW.BLLPrinterOps(address, model, 5f))
        {
            int actionID;
            // model.Last() is '3' or '8', which keeps the track-1 data distinct between the two
            // models.
            ops.MagDataOnly("MAGONLY" + model.Last(), "12345", "678", out actionID);

            Assert.Equal("done_ok", waitForJob(ops, actionID));
        }

        // A magnetic-only job leaves both sides empty and logs the three tracks.
        Assert.EndsWith("front [] back [] tracks [1=MAGONLY" + model.Last() + ", 2=12345, 3=678]", device.LastCard(address));
    }

    [Fact]
    public void Series3_CancelAll_MarksTheUnfinishedJobCancelled()
    {
        using (var canceller = new ZBRFW.BLLPrinterOps(PrinterDeviceFixture.Series3, "zxp_series_3", 5f))
        using (var ops = new ZBRFW.BLLPrinterOps(PrinterDeviceFixture.Series3, "zxp_series_3", 5f))
        {
            // The canceller learns the printer, then lets it go: no two threads share a driver.
            PRINTER_STATUS printerStatus;
            canceller.GetPrinterStatus(out printerStatus);
            canceller.Disconnect();
            int actionID;
            ops.MagDataOnly("CANCEL", "1", "2", out actionID);
            // The job waits for the printer while this connection holds it; action ID 0 cancels it.
            var sdk = sdkOf(canceller);
            // The cancel is sent while ops still holds the printer, so the job is unfinished when
            // it arrives. The one-second sleep gives the call time to reach the printer before ops
            // lets go.
            Task cancel = Task.Run(() => sdk.CancelJob(0, true));
            Thread.Sleep(1000);
            ops.Disconnect();
            // Wait rethrows any exception from CancelJob.
            cancel.Wait();

            JOB_STATUS status;
            ops.GetJobStatus(actionID, out status);
            Assert.Equal("cancelled_by_user", status.printingStatus);
        }
    }
}
