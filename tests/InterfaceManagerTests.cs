/*
 * Runs the InterfaceManager forms in real windows against a PrintManager.exe process on a fixed
 * loopback address and port, shared through a class fixture. Each test builds a form and hands Run
 * a script. The script runs on the UI thread once the form is shown, and the form closes when the
 * script ends. When and Answer handle the dialogs and message boxes that a click opens. They must
 * be registered before that click, because the click blocks until the dialog closes. Get reaches
 * private controls by reflection, and _error keeps the first exception from any UI step so Run can
 * rethrow it on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InterfaceManager;
using PMInterface;
using Xunit;

namespace Tests
{
    /// <summary>The Print Manager stand-in on its own loopback address for the forms' tests.</summary>
    public sealed class InterfaceManagerFixture : IDisposable
    {
        public const string Addr = "127.0.0.78";
        public const int Port = 9300;
        /// <summary>
        /// The process starts as a field initializer, so it is running before the constructor waits
        /// on its port.
        /// </summary>
        readonly StandInProcess _pm = new StandInProcess("PrintManager.exe", Addr, Port.ToString());
        /// <summary>
        /// Blocks until the port accepts connections, so no form connects before the process
        /// listens.
        /// </summary>
        public InterfaceManagerFixture() { StandInProcess.WaitForPort(Addr, Port); }
        public void Dispose() { _pm.Dispose(); }
    }

    /// <summary>
    /// Drives the InterfaceManager forms in a real window (run under xvfb-run) against the Print
    /// Manager stand-in. Message boxes and dialogs are answered from a timer on the UI thread.
    /// </summary>
    public class InterfaceManagerTests : IClassFixture<InterfaceManagerFixture>
    {
        const string Addr = InterfaceManagerFixture.Addr;
        const int Port = InterfaceManagerFixture.Port;
        /// <summary>
        /// {0} is the template name. The field names name and photo are what the print screen's
        /// grid lists.
        /// </summary>
        const string Template = "<?xml version='1.0'?>\r\n<template name='{0}'>\r\n<text field='name' x='10' />\r\n<graphic field='photo' />\r\n</template>\r\n";
        /// <summary>
        /// Holds the first failure from a script or a dialog handler. xUnit creates a new instance
        /// for each test, so the field starts null in each one.
        /// </summary>
        Exception _error;

        /// <summary>Runs the form's message loop on an STA thread; the script runs once it is shown.</summary>
        void Run(Form form, Action script)
        {
            Thread t = new Thread(() =>
            {
                // BeginInvoke queues the script to run after the Shown handler returns, so the
                // form is fully displayed and the message loop is running for nested dialogs.
                form.Shown += (s, e) => form.BeginInvoke((MethodInvoker)(() =>
                {
                    // The exception is caught so it does not bring down the message loop. `??`
                    // keeps the earliest failure.
                    try { script(); } catch (Exception ex) { _error = _error ?? ex; }
                    // Navigation in the script may already have closed the form, so Close is
                    // called only while it is undisposed.
                    if (!form.IsDisposed) { form.Close(); }
                }));
                Application.Run(form);
            });
            t.IsBackground = true;
            // WinForms dialogs such as OpenFileDialog need an STA thread, and the apartment must
            // be set before Start.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // If a dialog is left unanswered, the form never closes, and the test fails after 60
            // seconds instead of hanging. Because the thread is a background thread, it does not
            // keep the test process alive.
            Assert.True(t.Join(60000), "the form did not close");
            if (_error != null) { throw new Exception("UI step failed", _error); }
        }

        /// <summary>Acts on the next visible form that matches, once it opens (a dialog the next step shows).</summary>
        void When(Func<Form, bool> match, Action<Form> act)
        {
            // A WinForms timer ticks on the UI thread, and it keeps ticking inside a modal
            // dialog's nested loop. That lets it find the dialog that the next click opens.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Only visible forms match, so a dialog that is created but not yet shown is
                // picked up on a later tick.
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && match(x));
                if (f == null) { return; }
                // The timer is disposed before acting, so each When call handles exactly one form.
                timer.Dispose();
                // On failure the dialog is closed, so the click that opened it returns and the
                // script can go on.
                try { act(f); } catch (Exception ex) { _error = _error ?? ex; f.Close(); }
            };
            timer.Start();
        }

        /// <summary>Answers the next message box with the button named; its text goes to the list.</summary>
        void Answer(string button, List<string> said)
        {
            // Message boxes are matched by their runtime type name, and their text is read from
            // the private msgbox_text field.
            When(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                said.Add(Get<string>(f, "msgbox_text"));
                // Mnemonic markers are stripped before comparing, so "&Yes" matches "Yes". First
                // throws if no button has that text.
                f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
            });
        }

        static T Get<T>(object o, string name, Type type = null)
        {
            // Passing type lets the caller read a private field declared on a base class, such as
            // FileDialog's fields on an OpenFileDialog. GetField with these flags does not search
            // a base class's private fields.
            return (T)(type ?? o.GetType()).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>Moves the focus to the button, as a mouse click does, then clicks it.</summary>
        static void Click(Form f, string button) { Button b = Get<Button>(f, button); b.Select(); b.PerformClick(); }

        static string[] Items(ListView list) { return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); }

        static void Select(ListView list, params string[] names)
        {
            // The list is focused, and the first selected item is made the focused item, so
            // handlers that read focus or selection see the chosen names.
            list.Focus();
            foreach (ListViewItem i in list.Items) { i.Selected = names.Contains(i.Text); }
            // First throws InvalidOperationException when none of the names is in the list.
            list.FocusedItem = list.Items.Cast<ListViewItem>().First(i => i.Selected);
        }

        [Fact]
        public void MainScreenMovesToTheScreenTheFormsName()
        {
            // Collects the Name of each screen reached and the text of each message box, in the
            // order they happen.
            var opened = new List<string>();
            var main = new frmMain();
            Run(main, () =>
            {
                Get<TextBox>(main, "tbIPAddr").Text = Addr;
                Get<TextBox>(main, "tbPort").Text = Port.ToString();
                // Template store -> its Images button -> images screen -> Close -> back to main.
                When(f => f is frmTemplateStore, f =>
                {
                    // This handler is registered inside the template-store handler, so it starts
                    // looking only once that screen is open.
                    When(g => g is frmImageStore, g => { opened.Add(g.Name); Click(g, "btnClose"); });
                    Click(f, "btnImages");
                });
                // The click blocks in the template store's modal loop until the whole chain of
                // screens has closed.
                Click(main, "btnTemplates");
                // The main form must be visible again after the nested screens close.
                Assert.True(main.Visible);
                // Test Print with no template chosen closes on its error path, which leads back too.
                When(f => f is frmTemplateStore, f => { Answer("OK", opened); Click(f, "btnTestPrint"); });
                Click(main, "btnTemplates");
                Assert.True(main.Visible);
            });
            // The image screen's name comes first and the Test Print message second, matching the
            // order of the two steps.
            Assert.Equal(new[] { "frmImageStore", "Template not selected" }, opened);
        }

        [Fact]
        public void TemplateStoreStoresPreviewsAndDeletesTemplates()
        {
            // A fixed temp folder is used; both files are rewritten on each run.
            string dir = Path.Combine(Path.GetTempPath(), "imtemplates");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Front.xml"), string.Format(Template, "Front"));
            File.WriteAllText(Path.Combine(dir, "Back.xml"), string.Format(Template, "Back"));
            var said = new List<string>();
            var previews = new List<string>();
            var form = new frmTemplateStore(Addr, Port, "", dir);
            Run(form, () =>
            {
                ListView host = Get<ListView>(form, "lstHostTemplate"), pm = Get<ListView>(form, "lstPMTemplate");
                Assert.Equal(new[] { "Back.xml", "Front.xml" }, Items(host));
                // A queue is chosen before storing.
                Get<ComboBox>(form, "cboQueue").SelectedIndex = 0;
                Select(host, "Back.xml", "Front.xml");
                Click(form, "btnStore");
                // The stored names drop the .xml extension. The list is sorted because its display
                // order is not asserted.
                Assert.Equal(new[] { "Back", "Front" }, Items(pm).OrderBy(n => n));
                // Storing one again asks before it overwrites.
                Select(host, "Front.xml");
                Answer("Yes", said);
                Click(form, "btnStore");
                Assert.Equal("Do you want to overwrite Front", said.Last());
                // Preview from each side.
                When(f => f is frmTemplatePreview, f => { previews.Add(Get<TextBox>(f, "tbTemplate").Text); f.Close(); });
                Click(form, "btnPreviewHost");
                Select(pm, "Back");
                When(f => f is frmTemplatePreview, f => { previews.Add(Get<TextBox>(f, "tbTemplate").Text); f.Close(); });
                Click(form, "btnPreviewPM");
                // A file that can no longer be read leaves the stored template in place.
                File.Delete(Path.Combine(dir, "Front.xml"));
                Select(host, "Front.xml");
                Answer("Yes", said);
                Click(form, "btnStore");
                Assert.Equal(new[] { "Back", "Front" }, Items(pm).OrderBy(n => n));
                // Delete both; Front is deleted elsewhere meanwhile, so its delete fails. Then
                // Delete with no template chosen gets the code's own message.
                Select(pm, "Back", "Front");
                // The first delete prompt is for Back. While that prompt is open, the handler
                // deletes Front over a separate connection and registers Answer for the Front
                // prompt. Then it clicks Yes, so Front's own delete fails afterwards.
                When(f => f.GetType().Name == "MessageBoxForm", f =>
                {
                    said.Add(Get<string>(f, "msgbox_text"));
                    new PMInterface.PrintMgr.Interface(Addr, Port).DeleteTemplate("Front");
                    Answer("Yes", said);
                    f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Yes").PerformClick();
                });
                Click(form, "btnDelete");
                Assert.Empty(Items(pm));
                // The failed delete is reported in the progress label, and the list is still
                // expected to end up empty.
                Assert.Equal("Delete Failed: Front", Get<Label>(form, "lblProgress").Text);
                // The list is focused with nothing selected, so the next Delete takes the
                // "Template not selected" path.
                pm.Select();
                Answer("OK", said);
                Click(form, "btnDelete");
            });
            // The overwrite prompt appears twice: once for the normal re-store and once after the
            // file was removed.
            Assert.Equal(new[] { "Do you want to overwrite Front", "Do you want to overwrite Front", "Are you sure you want to delete [Back]?", "Are you sure you want to delete [Front]?", "Template not selected" }, said);
            Assert.Contains("name='Front'", previews[0]);
            Assert.Contains("name='Back'", previews[1]);
        }

        [Fact]
        public void QueuesAndPrintersScreensShowTheirDetails()
        {
            // The expected queue names, models and port come from the data served by the
            // PrintManager.exe process. The combo starts on the first queue, so its model shows
            // without any selection.
            var queues = new frmQueues(Addr, Port, "", false);
            Run(queues, () =>
            {
                ComboBox cbo = Get<ComboBox>(queues, "cboQueues");
                Assert.Equal(new object[] { "Badges", "Visitors" }, cbo.Items.Cast<object>());
                Assert.Equal("Model: zxp_series_8", Get<Label>(queues, "lblModel").Text);
                // Changing the selection updates the labels synchronously, inside the script.
                cbo.SelectedIndex = 1;
                Assert.Equal("Model: zxp_series_3", Get<Label>(queues, "lblModel").Text);
                Assert.Equal("Port: 9202", Get<Label>(queues, "lblPort").Text);
            });
            var printers = new frmPrinters(Addr, Port, "", false);
            Run(printers, () =>
            {
                Assert.Equal(new object[] { "BadgePrinter", "VisitorPrinter" }, Get<ComboBox>(printers, "cboPrinters").Items.Cast<object>());
                Assert.Equal("IP Address: 127.0.0.2", Get<Label>(printers, "lblIPAddr").Text);
                Assert.Equal("Queue: Badges", Get<Label>(printers, "lblQueueName").Text);
            });
        }

        [Fact]
        public void ImagesScreenStoresPreviewsAndDeletesAnImage()
        {
            // A PNG with one red pixel, so the preview can be checked pixel by pixel after
            // storing.
            string file = Path.Combine(Path.GetTempPath(), "imlogo.png");
            using (var bmp = new Bitmap(40, 20))
            {
                bmp.SetPixel(3, 4, Color.Red);
                bmp.Save(file, ImageFormat.Png);
            }
            var said = new List<string>();
            var form = new frmImageStore(Addr, Port, "");
            Run(form, () =>
            {
                ListView list = Get<ListView>(form, "lstPMImage");
                OpenFileDialog ofd = Get<OpenFileDialog>(form, "ofdImage");
                // The open-file dialog is matched by type name. Its private file-name box and open
                // button, declared on FileDialog, are filled and clicked as a user would.
                When(f => f.GetType().Name == "DialogForm", f =>
                {
                    Get<ComboBox>(ofd, "fileNameComboBox", typeof(FileDialog)).Text = file;
                    Get<Button>(ofd, "openSaveButton", typeof(FileDialog)).PerformClick();
                });
                Click(form, "btnStore");
                // The image is listed under its file name without the extension.
                Assert.Contains("imlogo", Items(list));
                Select(list, "imlogo");
                Click(form, "btnPreview");
                Bitmap shown = (Bitmap)Get<PictureBox>(form, "picImage").Image;
                // ARGB values are compared because Color equality also compares how the colour was
                // named.
                Assert.Equal(Color.Red.ToArgb(), shown.GetPixel(3, 4).ToArgb());
                Answer("Yes", said);
                Click(form, "btnDelete");
                Assert.DoesNotContain("imlogo", Items(list));
            });
            Assert.Equal(new[] { "Are you sure you want to delete [imlogo]?" }, said);
        }

        [Fact]
        public void TestPrintSubmitsTheFilledTemplate()
        {
            // The template is deleted first, ignoring the result, so StoreTemplate starts from a
            // clean slate. An errCode of "0" is expected.
            var pm = new PrintMgr.Interface(Addr, Port);
            pm.DeleteTemplate("PrintMe");
            Assert.Equal("0", pm.StoreTemplate("PrintMe", string.Format(Template, "PrintMe")).errCode);
            // The print form takes its template and queue from the saved settings.
            InterfaceManager.Properties.Settings.Default.Template = "PrintMe";
            InterfaceManager.Properties.Settings.Default.Queue = "Visitors";
            var form = new frmTemplatePrint(Addr, Port, "");
            string actionID = null;
            Run(form, () =>
            {
                DataGridView grid = Get<DataGridView>(form, "dgvFields");
                // The grid lists the template's field names in document order.
                Assert.Equal(new object[] { "name", "photo" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                grid.Rows[0].Cells[1].Value = "Ann Smith";
                grid.Rows[1].Cells[1].Value = @"C:\img\logo.bmp";
                Click(form, "btnSubmit");
                // The action ID is the label text after its prefix. int.Parse below throws if no
                // number was shown.
                actionID = Get<Label>(form, "lblActionID").Text.Replace("Action ID: ", "");
                Assert.StartsWith("Status: ", Get<Label>(form, "lblStatus").Text);
            });
            var job = new JOB_STATUS_DETAIL();
            pm.RequestJobStatus(false, actionID, ref job);
            Assert.Equal(int.Parse(actionID), job.actionID);
            Assert.Equal("Visitors", job.queueName);
        }
    }
}
