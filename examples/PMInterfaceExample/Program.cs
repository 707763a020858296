// Example of the PMInterface library. Against a running Print Manager (stubs/PrintManager) it lists
// queues and printers, stores a template and an image, reads them back, builds and submits a data
// document from the template and asks its job status. Given a printer address (stubs/PrinterDevice),
// it then prints a card with PrintMgr.Job and waits for the job to complete.
// Usage: mono PMInterfaceExample.exe <print manager address> <port> [<printer address> [<printer port>]]
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using PMInterface;

namespace PMInterfaceExample
{
    static class Program
    {
        static int Main(string[] args)
        {
            // At least the Print Manager address and port are required, and the printer address
            // and port are optional. A non-numeric port makes int.Parse throw before any
            // connection is made.
            if (args.Length < 2)
            {
                Console.WriteLine("usage: PMInterfaceExample.exe <print manager address> <port> [<printer address> [<printer port>]]");
                return 1;
            }
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            PrintMgr.Interface pm = new PrintMgr.Interface(args[0], int.Parse(args[1]));
            Console.WriteLine("Connection: {0}", pm.VerifyConnection());

            QUEUE_DETAIL[] queues = null;
            // The array is filled through ref, and the returned count bounds the loop, so only the
            // first n entries are printed.
            for (int i = 0, n = pm.RequestQueues(ref queues); i < n; i++)
            {
                Console.WriteLine("Queue {0}: port {1}, model {2}, sides {3}, ribbon {4}", queues[i].queueName, queues[i].port, queues[i].model, queues[i].sides, queues[i].ribbonDescr);
            }
            PRINTER_DETAIL[] printers = null;
            for (int i = 0, n = pm.RequestPrinters(ref printers); i < n; i++)
            {
                Console.WriteLine("Printer {0}: {1}, queue {2}, model {3}, status {4}, jobs {5}", printers[i].printerName, printers[i].ipAddr, printers[i].queueName, printers[i].model, printers[i].status, printers[i].jobsTotal);
            }

            // Store the sample template and image (replacing earlier copies), then read them back.
            string templateFile = Path.Combine(dir, "SampleBadge.xml"), imageFile = Path.Combine(dir, "sample_logo.png");
            // The name is read from the template XML itself, so delete, store and read back all
            // use the same name.
            string templateName = pm.GetTemplateName(File.ReadAllText(templateFile));
            // Both deletes run before storing so that the stores do not meet earlier copies. Their
            // results are not checked.
            pm.DeleteTemplate(templateName);
            pm.DeleteImage("sample_logo");
            Show("Store template " + templateName, pm.StoreTemplateByFilename(templateFile));
            Show("Store image sample_logo", pm.StoreImageByFilename(imageFile));
            ArrayList list;
            pm.RequestTemplateList(out list);
            Console.WriteLine("Templates: {0}", string.Join(", ", list.ToArray()));
            pm.RequestImageList(out list);
            Console.WriteLine("Images: {0}", string.Join(", ", list.ToArray()));
            string templateData = pm.RequestTemplateData(templateName);
            // The file text is brought to CRLF line endings before comparing. Every "\r\n" first
            // becomes "\n", then every "\n" becomes "\r\n". For example, "a\r\nb\n" becomes
            // "a\nb\n" and then "a\r\nb\r\n". The comparison therefore expects CRLF data back
            // whether the file uses LF or CRLF.
            Console.WriteLine("Template read back: name {0}, same as the file: {1}", pm.GetTemplateName(templateData), templateData == File.ReadAllText(templateFile).Replace("\r\n", "\n").Replace("\n", "\r\n"));
            // Image.FromStream throws if the returned bytes are not a decodable image.
            using (Image img = Image.FromStream(new MemoryStream(pm.RequestImageData("sample_logo"))))
            {
                Console.WriteLine("Image read back: {0}x{1}", img.Width, img.Height);
            }

            // Fill the template's fields, submit the data document and ask its status.
            TEMPLATE_DETAIL[] detail = null;
            // The return value is the number of fields filled into detail, and it bounds the loop
            // below.
            int fields = pm.BuildTemplateDetailList(templateData, ref detail);
            var values = new System.Collections.Generic.Dictionary<string, string> { { "logo", imageFile }, { "name", "Ada Lovelace" }, { "badge_id", "B-1001" }, { "track1", "ADA LOVELACE" } };
            for (int i = 0; i < fields; i++)
            {
                // The dictionary indexer throws KeyNotFoundException for any template field other
                // than the four keys. The sample template's field names must therefore match them.
                // The logo field receives the image's file path, not its data.
                detail[i].data = values[detail[i].field];
                Console.WriteLine("Field {0} ({1}) = {2}", detail[i].field, detail[i].node, detail[i].data);
            }
            string dataDoc = pm.BuildDataDocument(templateName, false, DATA_FORMAT.XML, detail);
            RESPONSE resp = pm.SubmitDataDocument(dataDoc, DATA_FORMAT.XML);
            Console.Write(dataDoc + "\n");
            Show("Submit data document", resp);
            JOB_STATUS_DETAIL status = new JOB_STATUS_DETAIL();
            // The action ID returned by the submit response identifies the job whose status is
            // requested.
            pm.RequestJobStatus(false, resp.actionID, ref status);
            Console.WriteLine("Job {0}: queue {1}, printer {2}, status {3}, received {4}, completed {5}", status.actionID, status.queueName, status.ipAddr, status.printingStatus, status.receivedDate, status.completeDate);

            if (args.Length > 2)
            {
                // When no printer port is given, 9100 is used.
                PrintCard(args[2], args.Length > 3 ? int.Parse(args[3]) : 9100);
            }
            return 0;
        }

        static void Show(string what, RESPONSE resp)
        {
            Console.WriteLine("{0}: error code {1}, {2}{3}", what, resp.errCode, resp.detail, string.IsNullOrEmpty(resp.actionID) ? "" : ", action ID " + resp.actionID);
        }

        // Prints a one-sided colour card with a magnetic track on the printer through GallaVo.
        static void PrintCard(string printerAddr, int printerPort)
        {
            byte[] front;
            // Bitmap(width, height) uses a 32-bit ARGB format, and the image is saved as BMP.
            using (Bitmap bmp = new Bitmap(1024, 640))
            using (Graphics g = Graphics.FromImage(bmp))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Navy, 40, 40, 160, 160);
                g.DrawString("Ada Lovelace", new Font(FontFamily.GenericSansSerif, 40), Brushes.Black, 240, 60);
                bmp.Save(ms, ImageFormat.Bmp);
                // ToArray is called inside the using block, before the stream is disposed, so the
                // bytes are copied out first.
                front = ms.ToArray();
            }
            PrintMgr.Job job = new PrintMgr.Job(printerAddr, printerPort, 30f);
            int actionID = job.Print("PVC", front, null, true, "ADA LOVELACE", "1001", "");
            Console.WriteLine("Card sent to {0}:{1}, action ID {2}", printerAddr, printerPort, actionID);
            bool done = false;
            // The job is polled at most 60 times, one second apart. The assignment in the
            // condition keeps the last answer, so done is true only if IsJobComplete returned true
            // within the limit. The loop also ends at once without sleeping when the job
            // completes.
            for (int i = 0; i < 60 && !(done = job.IsJobComplete(actionID)); i++)
            {
                Thread.Sleep(1000);
            }
            Console.WriteLine("Job {0} complete: {1}", actionID, done);
        }
    }
}
