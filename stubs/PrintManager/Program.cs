// Stand-in for the Print Manager server (a server that commands printers), which is not part of
// this project. It answers the "zxpf:" requests of PMInterface's PrintMgr.Interface from its own
// state: queues and printers from a data file, the templates and images it is sent (in memory),
// and the documents submitted to it, kept as jobs with action IDs. It drives no printer: a job is
// completed when it is taken in, or held when its document asks for hold.
// Start: mono PrintManager.exe <loopback address> <port> [data file]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace PrintManager
{
    class Job
    {
        public int ActionID;
        public string Queue, PrinterIP, Host, Template;
        public bool Held;
        public DateTime Received;
        public DateTime? Started, Completed, Deleted;
    }

    class Request
    {
        public string[] F;      // header fields after "zxpf:"
        public string Text;     // payload as text (store template, submit, status)
        public byte[] Data;     // payload bytes (store image, submit)
    }

    static class Program
    {
        static readonly object sync = new object();
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        static IPAddress address;
        static List<XmlElement> queues, printers;
        static readonly Dictionary<string, TcpListener> queueListeners = new Dictionary<string, TcpListener>();
        static readonly Dictionary<string, string> templates = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, KeyValuePair<string, byte[]>> images = new Dictionary<string, KeyValuePair<string, byte[]>>(StringComparer.OrdinalIgnoreCase);
        static readonly List<Job> jobs = new List<Job>();
        static int nextActionID = 1;

        static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !IPAddress.TryParse(args[0], out address) || !IPAddress.IsLoopback(address) || !int.TryParse(args[1], out port))
            {
                Console.Error.WriteLine("usage: PrintManager.exe <loopback address> <port> [data file]");
                return 1;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(args.Length > 2 ? args[2] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "printmanager.xml"));
            queues = doc.SelectNodes("printmanager/queue").Cast<XmlElement>().ToList();
            printers = doc.SelectNodes("printmanager/printer").Cast<XmlElement>().ToList();

            Listen(port, null);
            foreach (XmlElement q in queues)
            {
                Listen(int.Parse(q.GetAttribute("port")), q.GetAttribute("name"));
            }
            Console.WriteLine("Print Manager stand-in on {0}:{1}: {2} queues, {3} printers", address, port, queues.Count, printers.Count);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static void Listen(int port, string queue)
        {
            TcpListener listener = new TcpListener(address, port);
            listener.Start();
            if (queue != null)
            {
                queueListeners[queue] = listener;
                Console.WriteLine("queue {0} on port {1}", queue, port);
            }
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch { return; }   // stopped when its queue is deleted
                    ThreadPool.QueueUserWorkItem(_ => Serve(client, queue));
                }
            }) { IsBackground = true }.Start();
        }

        // One request, one reply per connection: 4-byte little-endian length, then the payload.
        static void Serve(TcpClient client, string queue)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 30000;
                    string host = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                    MemoryStream received = new MemoryStream();
                    byte[] chunk = new byte[65536];
                    Request req;
                    while ((req = Parse(received.ToArray())) == null)
                    {
                        int n = stream.Read(chunk, 0, chunk.Length);
                        if (n <= 0)
                        {
                            return;
                        }
                        received.Write(chunk, 0, n);
                    }
                    Console.WriteLine("[{0} -> {1}] zxpf:{2}{3}", host, queue ?? "main", string.Join(":", req.F),
                        req.Data != null && req.Text == null ? string.Format(" <{0} bytes>", req.Data.Length) : req.Text != null ? "\n" + req.Text : "");
                    byte[] reply;
                    lock (sync)
                    {
                        reply = Answer(req, queue ?? queues.Select(q => q.GetAttribute("name")).FirstOrDefault(), host);
                    }
                    stream.Write(BitConverter.GetBytes(reply.Length), 0, 4);
                    stream.Write(reply, 0, reply.Length);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("connection error: " + ex.Message);
                }
            }
        }

        // Returns null until the whole request has arrived. Stores, submits and status requests
        // announce their payload length in the header; the others end with ';'.
        static Request Parse(byte[] buf)
        {
            string text = Latin1.GetString(buf);
            int fields = text.StartsWith("zxpf:store:") ? 6 : text.StartsWith("zxpf:submit:") || text.StartsWith("zxpf:request:status:") ? 5 : 0;
            if (fields == 0)
            {
                int end = text.IndexOf(';');
                return end < 0 ? null : new Request { F = Encoding.UTF8.GetString(buf, 0, end).Split(':').Skip(1).ToArray() };
            }
            int head = -1;
            for (int i = 0; i < fields; i++)
            {
                head = text.IndexOf(':', head + 1);
                if (head < 0)
                {
                    return null;
                }
            }
            Request req = new Request { F = Encoding.UTF8.GetString(buf, 0, head).Split(':').Skip(1).ToArray() };
            int len = int.Parse(req.F[fields - 3]);
            req.Data = buf.Skip(head + 1).ToArray();
            if (req.F[0] == "store" || req.F[0] == "submit")
            {
                // Byte counts (a stored template is followed by ';').
                if (req.Data.Length < len)
                {
                    return null;
                }
                req.Data = req.Data.Take(len).ToArray();
                if (req.F[1] != "image")
                {
                    req.Text = Encoding.UTF8.GetString(req.Data);
                }
                return req;
            }
            // Character counts.
            string payload = Encoding.UTF8.GetString(req.Data);
            if (payload.Length < len)
            {
                return null;
            }
            req.Text = payload.Substring(0, len);
            return req;
        }

        static byte[] Answer(Request req, string queue, string host)
        {
            string name = req.F.Length > 2 ? req.F[2] : "";
            switch (req.F[0] + ":" + (req.F.Length > 1 ? req.F[1] : ""))
            {
                case "request:information":
                    if (name == "queues")
                    {
                        return Reply(0, null, w => Elements(w, "queues", "queue", queues, null));
                    }
                    return Reply(0, null, w => Elements(w, "printers", "printer", printers, p => PrinterCounts(w, p)));

                case "request:template":
                    if (name == "list")
                    {
                        return Reply(0, null, w => List(w, "templates", "template", templates.Keys.Select(k => k + ".xml")));
                    }
                    return templates.ContainsKey(name) ? Encoding.UTF8.GetBytes(templates[name]) : Error("Template " + name + " not found");

                case "request:image":
                    if (name == "list")
                    {
                        return Reply(0, null, w => List(w, "images", "image", images.Select(i => i.Key + "." + i.Value.Key)));
                    }
                    return images.ContainsKey(name) ? images[name].Value : Error("Image " + name + " not found");

                case "request:status":
                    return Status(req.Text, host);

                case "store:template":
                case "store:image":
                    if (name == "")
                    {
                        return Error("No name");
                    }
                    if (req.F[1] == "image")
                    {
                        if (images.ContainsKey(name))
                        {
                            return Error("Image " + name + " already exists");
                        }
                        images[name] = new KeyValuePair<string, byte[]>(req.F[4], req.Data);
                        return Reply(0, "Image " + name + " stored", null);
                    }
                    if (templates.ContainsKey(name))
                    {
                        return Error("Template " + name + " already exists");
                    }
                    if (Load(req.Text) == null)
                    {
                        return Error("Template " + name + " is not XML");
                    }
                    templates[name] = req.Text;
                    return Reply(0, "Template " + name + " stored", null);

                case "delete:template":
                    return templates.Remove(name) ? Reply(0, "Template " + name + " deleted", null) : Error("Template " + name + " not found");

                case "delete:image":
                    return images.Remove(name) ? Reply(0, "Image " + name + " deleted", null) : Error("Image " + name + " not found");

                case "delete:queue":
                    XmlElement dq = queues.FirstOrDefault(q => q.GetAttribute("name") == name);
                    if (dq == null)
                    {
                        return Error("Queue " + name + " not found");
                    }
                    queues.Remove(dq);
                    queueListeners[name].Stop();
                    foreach (Job j in jobs.Where(j => j.Queue == name && j.Completed == null))
                    {
                        j.Deleted = DateTime.Now;
                    }
                    foreach (XmlElement p in printers.Where(p => p.GetAttribute("queue") == name))
                    {
                        p.SetAttribute("queue", "");
                    }
                    return Reply(0, "Queue " + name + " deleted", null);

                case "delete:printer":
                    XmlElement dp = printers.FirstOrDefault(p => p.GetAttribute("ip_address") == name);
                    if (dp == null)
                    {
                        return Error("Printer " + name + " not found");
                    }
                    printers.Remove(dp);
                    return Reply(0, "Printer " + name + " deleted", null);

                case "submit:command":
                case "submit:data":
                case "submit:job":
                    return Submit(req, queue, host);
            }
            return Error("Unknown request zxpf:" + string.Join(":", req.F));
        }

        // A data document names its template (XML: <data template='..' hold='yes'>, CSV: a header
        // row "[hold,]template,field,..." and a row of values); the template must be stored.
        static byte[] Submit(Request req, string queue, string host)
        {
            Job job = new Job { Queue = queue, Host = host, Received = DateTime.Now };
            if (req.F[1] == "data" && req.F[3] == "csv")
            {
                string[][] rows = req.Text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Split(',')).ToArray();
                int t = rows.Length > 1 ? Array.IndexOf(rows[0], "template") : -1;
                if (t < 0 || rows[1].Length <= t)
                {
                    return Error("Invalid data document");
                }
                job.Template = rows[1][t];
                job.Held = rows[0][0] == "hold" && rows[1][0] == "yes";
            }
            else if (req.F[1] != "command")
            {
                XmlDocument doc = Load(req.Text);
                if (doc == null)
                {
                    return Error("Invalid " + req.F[1] + " document");
                }
                job.Template = doc.DocumentElement.GetAttribute("template");
                job.Held = doc.DocumentElement.GetAttribute("hold") == "yes";
                if (req.F[1] == "data" && job.Template == "")
                {
                    return Error("No template in data document");
                }
            }
            if (!string.IsNullOrEmpty(job.Template) && !templates.ContainsKey(job.Template))
            {
                return Error("Template " + job.Template + " not found");
            }
            XmlElement printer = printers.FirstOrDefault(p => p.GetAttribute("queue") == queue);
            job.PrinterIP = printer == null ? "" : printer.GetAttribute("ip_address");
            if (!job.Held)
            {
                job.Started = job.Completed = DateTime.Now;
            }
            job.ActionID = nextActionID++;
            jobs.Add(job);
            return Reply(0, "Job " + job.ActionID + " received", w =>
            {
                w.WriteStartElement("job_ids");
                w.WriteElementString("job_id", job.ActionID.ToString());
                w.WriteEndElement();
            });
        }

        // <zxpf_req><jobs><job_status action_id='..' host_ip_addr='yes|no' start_date='..'
        // end_date='..'>active|completed|deleted|held|pending</job_status></jobs></zxpf_req>
        static byte[] Status(string text, string host)
        {
            XmlDocument doc = Load(text);
            XmlElement js = doc == null ? null : doc.SelectSingleNode("zxpf_req/jobs/job_status") as XmlElement;
            if (js == null)
            {
                return Error("Invalid status request");
            }
            IEnumerable<Job> found = jobs.Where(j => js.GetAttribute("host_ip_addr") != "yes" || j.Host == host);
            string id = js.GetAttribute("action_id");
            if (id != "")
            {
                found = found.Where(j => j.ActionID.ToString() == id).ToList();
                if (!found.Any())
                {
                    return Error("Job " + id + " not found");
                }
            }
            else
            {
                DateTime from, to;
                if (DateTime.TryParse(js.GetAttribute("start_date"), out from))
                {
                    found = found.Where(j => j.Received >= from);
                }
                if (DateTime.TryParse(js.GetAttribute("end_date"), out to))
                {
                    found = found.Where(j => j.Received <= to);
                }
                found = found.Where(j => State(j) == js.InnerText.Trim()).ToList();
            }
            return Reply(0, null, w =>
            {
                w.WriteStartElement("jobs");
                foreach (Job j in found)
                {
                    w.WriteStartElement("job");
                    w.WriteElementString("action_id", j.ActionID.ToString());
                    w.WriteElementString("queue", j.Queue);
                    w.WriteElementString("printing_status", j.Completed != null ? "done" : State(j));
                    w.WriteElementString("printer_ip_addr", j.PrinterIP);
                    w.WriteElementString("error_code", "0");
                    foreach (var d in new[] { Tuple.Create("received_date", (DateTime?)j.Received), Tuple.Create("start_date", j.Started), Tuple.Create("complete_date", j.Completed), Tuple.Create("delete_date", j.Deleted) })
                    {
                        if (d.Item2 != null)
                        {
                            w.WriteElementString(d.Item1, d.Item2.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            });
        }

        static string State(Job j)
        {
            return j.Deleted != null ? "deleted" : j.Completed != null ? "completed" : j.Started != null ? "active" : j.Held ? "held" : "pending";
        }

        static void PrinterCounts(XmlWriter w, XmlElement printer)
        {
            List<Job> mine = jobs.Where(j => j.PrinterIP == printer.GetAttribute("ip_address")).ToList();
            w.WriteElementString("jobs_total", mine.Count.ToString());
            w.WriteElementString("jobs_active", mine.Count(j => State(j) == "active").ToString());
            w.WriteElementString("jobs_complete", mine.Count(j => j.Completed != null).ToString());
        }

        static void Elements(XmlWriter w, string list, string item, List<XmlElement> from, Action<XmlElement> more)
        {
            w.WriteStartElement(list);
            foreach (XmlElement e in from)
            {
                w.WriteStartElement(item);
                foreach (XmlAttribute a in e.Attributes)
                {
                    w.WriteElementString(a.Name, a.Value);
                }
                if (more != null)
                {
                    more(e);
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        static void List(XmlWriter w, string list, string item, IEnumerable<string> names)
        {
            w.WriteStartElement(list);
            foreach (string n in names)
            {
                w.WriteElementString(item, n);
            }
            w.WriteEndElement();
        }

        static byte[] Error(string detail)
        {
            Console.WriteLine("  error: " + detail);
            return Reply(1, detail, null);
        }

        // Indented, so there is whitespace between elements: the client's reader skips the node
        // that follows each element it reads.
        static byte[] Reply(int errorCode, string detail, Action<XmlWriter> body)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("zxpf_resp");
                w.WriteElementString("error_code", errorCode.ToString());
                if (detail != null)
                {
                    w.WriteElementString("detail", detail);
                }
                if (body != null)
                {
                    body(w);
                }
                w.WriteEndElement();
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        static XmlDocument Load(string text)
        {
            try
            {
                XmlDocument doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(text);
                return doc;
            }
            catch (XmlException)
            {
                return null;
            }
        }
    }
}
