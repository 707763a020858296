/*
 * Exercises ZBRFW.ZBRFile's store for template images, template XML files and per-action job data,
 * and BLLStatusMonitor's settings calls against a StatusMonitor.exe process started under mono.
 * The two file tests use random names and IDs and delete what they write. The monitor test reads
 * the process's standard output to confirm that the three settings arrived, then kills the process
 * in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using GallaVo;
using Xunit;

// Template, image and job-data files go under the working path of the installed configuration
// (see README); the status monitor test starts the pipe stand-in itself.
[Collection("Database")]
public class FilesAndMonitorTests
{
    /// <summary>
    /// Returns a ZBRFile whose data directory exists, creating the directory when it is absent;
    /// both file tests start here.
    /// </summary>
    private static ZBRFW.ZBRFile newFile()
    {
        var file = new ZBRFW.ZBRFile();
        // The host creates the data folder; ZBRFile creates only its templates folder.
        if (!file.DataDirectoryExists())
        {
            file.CreateDataDirectory();
        }
        return file;
    }

    [Fact]
    public void TemplateAndImageFiles()
    {
        var file = newFile();
        // The suffix runs from 1 to int.MaxValue - 1, so names rarely collide across runs; for
        // example, n = 42 gives "logo42" and "img_42_1".
        int n = new Random().Next(1, int.MaxValue);
        string name = "logo" + n, stock = "img_" + n + "_1";
        byte[] bmp = { 0x42, 0x4D, 1, 2, 3 };

        file.WriteImage(name, bmp);
        file.WriteImage(stock, bmp);
        // Writing an image name that already exists is expected to throw IOException rather than
        // overwrite.
        Assert.Throws<IOException>(() => file.WriteImage(name, new byte[1]));
        // A name with a relative path segment is expected to be rejected with ArgumentException.
        Assert.Throws<ArgumentException>(() => file.WriteImage("../" + name + "x", bmp));
        string[] names = file.GetAllTemplateImageNames();
        Assert.Contains(name + ".bmp", names);
        // Both images are stored, but the listing is expected to include logoN.bmp and leave out
        // the name of the img_N_1 form.
        Assert.DoesNotContain(stock + ".bmp", names);
        Assert.Equal(bmp, file.ReadImage(name));

        file.DeleteImage(name);
        file.DeleteImage(stock);
        // After deletion, ReadImage is expected to return null, and a second delete is expected to
        // throw FileNotFoundException.
        Assert.Null(file.ReadImage(name));
        Assert.Throws<FileNotFoundException>(() => file.DeleteImage(name));

        // The template XML is written straight into the templates folder under the working path,
        // so DeleteTemplate has a file to remove.
        string template = Path.Combine(file.GetWorkingPath(), "templates", name + ".xml");
        File.WriteAllText(template, "<template/>");
        file.DeleteTemplate(name);
        Assert.False(File.Exists(template));
    }

    [Fact]
    public void JobDataFilesPerActionAndReference()
    {
        var file = newFile();
        int id = new Random().Next(1, int.MaxValue);
        byte[] blob = { 1, 2, 3 }, zpl = Encoding.ASCII.GetBytes("^XA^XZ");
        int bytes;

        // Job data is keyed by both the action ID and the reference number, here 1.
        file.WriteData(id, 1, blob);
        file.WriteZplData(id, 1, zpl);
        Assert.Equal(blob, file.ReadData(id, 1, out bytes));
        Assert.Equal(3, bytes);
        Assert.Equal(zpl, file.ReadZplData(id, 1, out bytes));
        // A reference that was never written reads back as null.
        Assert.Null(file.ReadData(id, 2, out bytes));

        // The ZPL store and the BLOB store are separate: deleting one leaves the other.
        file.DeleteZPLData(id, 1);
        Assert.Null(file.ReadZplData(id, 1, out bytes));
        Assert.Equal(blob, file.ReadData(id, 1, out bytes));
        file.DeleteData(id, 1);
        Assert.Null(file.ReadData(id, 1, out bytes));
    }

    [Fact]
    public async Task StatusMonitorPipeSettings()
    {
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StatusMonitor.exe");
        // UseShellExecute must be false for standard output to be redirected and read.
        var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
        using (Process monitorProcess = Process.Start(start))
        {
            try
            {
                // Blocks until the process prints its first line, so the monitor does not connect
                // too early.
                monitorProcess.StandardOutput.ReadLine(); // listening
                var monitor = new ZBRFW.BLLStatusMonitor();
                Assert.True(monitor.SetPollInterval(15));
                Assert.True(monitor.SetTimeout(3));
                Assert.True(monitor.SetRetries(2));

                // Scans the output for one line that carries all three settings, and returns false
                // if the stream ends first.
                Task<bool> kept = Task.Run(() =>
                {
                    string line;
                    while ((line = monitorProcess.StandardOutput.ReadLine()) != null)
                        if (line.Contains("pollinterval=15 snmptimeout=3 snmpretries=2")) return true;
                    return false;
                });
                // Racing against a 5-second delay bounds the wait, so a missing line fails
                // Assert.Same instead of hanging.
                Assert.Same(kept, await Task.WhenAny(kept, Task.Delay(5000)));
                Assert.True(await kept);

                // An SNMP error reply is a failure and leaves the value empty.
                string value;
                Assert.False(monitor.GetSNMPRequest("127.0.0.2", "1.3.6.1.2.1.1.1.0", out value));
                Assert.Equal(string.Empty, value);
            }
            finally
            {
                // Kill ends the process even when an assertion fails, which also ends the reader
                // task's blocking ReadLine.
                monitorProcess.Kill();
            }
        }
    }
}
