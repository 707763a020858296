/*
 * Talks to a remote print queue over TCP using short text commands of the form
 * "zxpf:verb:object:..." and XML replies. Interface is the main entry point. Each public request
 * builds a command string and hands it to one of the Send overloads, which opens a fresh
 * SocketClass to the address and port stored by the constructor. The reply is then turned into a
 * RESPONSE or into arrays of detail structs by the XmlReader and XmlDocument helpers further down.
 * Job drives card printing and job polling through BLLPrinterOps and BLLJob, and records the
 * returned action IDs in its own list; XML and ZPL are small stand-alone helpers.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Reflection;

using GallaVo.ObroRio;
using static GallaVo.ZBRFW;

namespace PMInterface
{
    /// <summary>
    /// Container for the nested Interface, Job, XML and ZPL classes; it declares no members of its
    /// own, so all state lives in instances of those nested classes.
    /// </summary>
    public class PrintMgr
    {
        /// <summary>
        /// Each instance targets one queue endpoint, fixed at construction. Each request method
        /// goes through Send, SendRespByte or VerifyConnection, and each of these builds its own
        /// socket and closes it after the reply, so callers need no connect or close step.
        /// </summary>
        public class Interface
        {
            /// <summary>
            /// The static field runs the constructor once per AppDomain and hooks AssemblyResolve,
            /// so GallaVo DLLs can be loaded from embedded resources. Without it, the first
            /// use of a GallaVo type could fail to load.
            /// </summary>
            internal static readonly loadGallaVo cls = new loadGallaVo();

            internal class loadGallaVo
            {
                /// <summary>
                /// Adds the resolver handler to the current AppDomain, where it stays subscribed
                /// for the life of the domain; construction happens through the static field cls.
                /// </summary>
                public loadGallaVo()
                {
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                }

                /// <summary>
                /// Called by the runtime when an assembly reference cannot be resolved the normal
                /// way. args.Name is a full display name such as "Foo, Version=..., Culture=...";
                /// only the part before the first comma is kept and ".dll" is appended, giving
                /// "Foo.dll", which is then looked up among this assembly's manifest resources.
                /// Returning null tells the runtime this handler could not supply the assembly.
                /// </summary>
                static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
                {
                    string assemblyName = args.Name.Split(',')[0] + ".dll";
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    string[] assemblyList = executingAssembly.GetManifestResourceNames();
                    // The first matching resource name wins, and the search variable is
                    // overwritten with that full resource name, so "Foo.dll" can become
                    // "Some.Namespace.Foo.dll"; if nothing matches, the bare "Foo.dll" is used as
                    // the resource name below.
                    foreach (string dllname in assemblyList)
                    {
                        // The file name is used as a regular expression, not a literal: IsMatch
                        // succeeds when it occurs anywhere in the resource name, case is ignored,
                        // and the dot in ".dll" matches any character.
                        if (Regex.IsMatch(dllname, assemblyName, RegexOptions.IgnoreCase))
                        {
                            assemblyName = dllname;
                            break;
                        }
                    }

                    try
                    {
                        // GetManifestResourceStream returns null when no resource has this exact
                        // name, which is the case when the loop above found no match; the using
                        // block disposes the stream once its bytes have been copied.
                        using (Stream stream = executingAssembly.GetManifestResourceStream(assemblyName))
                        {
                            // Assembly.Load(byte[]) loads the assembly image from memory, so the
                            // DLL never has to exist on disk; any exception while reading or
                            // loading is caught below and also yields null.
                            return ((stream == null) ? null : Assembly.Load(streamToBytes(stream)));
                        }
                    }
                    catch (Exception ex)
                    {
                        String.Format("CurrentDomain_AssemblyResolve - Error dynamically loading dll:{0}, Exception: {1}", assemblyName, ex.ToString());
                        return null;
                    }
                }

                /// <summary>
                /// Copies a stream into a byte array in 4096-byte chunks. For a seekable stream the
                /// MemoryStream is pre-sized to the stream's length so it does not have to grow;
                /// otherwise it starts empty and grows as data arrives.
                /// </summary>
                static byte[] streamToBytes(Stream s)
                {
                    // Only the starting capacity depends on this value; the copy loop below reads
                    // until end of stream either way.
                    int capacity = s.CanSeek ? (int)s.Length : 0;

                    using (MemoryStream tempStream = new MemoryStream(capacity))
                    {
                        int bytesRead = 0;
                        byte[] buf = new byte[4096];
                        // A Read may return fewer than 4096 bytes, so only bytesRead bytes are
                        // written each pass. Read returns 0 only at end of stream, which ends the
                        // loop; that last pass writes zero bytes and leaves the MemoryStream
                        // unchanged.
                        do
                        {
                            bytesRead = s.Read(buf, 0, buf.Length);
                            tempStream.Write(buf, 0, bytesRead);
                        }
                        while (bytesRead != 0);

                        return tempStream.ToArray();
                    }
                }
            }

            /// <summary>
            /// Selects which submit verb Submit puts in the command header: command, data or job.
            /// It reaches Submit through SubmitCommand, SubmitDataDocument and SubmitJobDocument.
            /// </summary>
            private enum SUBMIT_TYPE
            {
                DATA = 0,
                JOB,
                COMMAND
            };

            /// <summary>
            /// Both fields are set only by the constructors and are read by VerifyConnection, Send,
            /// Send(byte[]) and SendRespByte to open a socket for each request.
            /// </summary>
            private int _queuePort;                 // TCP Port
            private string _ipAddr;                 // IP Address

            /// <summary>
            /// CONSTRUCTOR
            /// for a TCP connection, store the ipAddr and queuePort
            /// </summary>
            public Interface(string ipAddr, int queuePort)
            {
                // The address is stored as given and not checked here, so a bad address or port
                // only shows up when a request first opens a socket.
                _ipAddr = ipAddr;
                _queuePort = queuePort;
                // Both Interface constructors, like those of Job, XML and ZPL, call
                // InitLogger.Init before any method can write to Logger.
                initLogger();
            }

            /// <summary>
            /// CONSTRUCTOR
            /// for a USB connection, queuePort will be zero and ipAddr will be empty strings
            /// </summary>
            public Interface()
            {
                // With an empty address and port zero, requests still go through the same socket
                // calls as the TCP case; no method here branches on which constructor was used.
                _ipAddr = string.Empty;
                _queuePort = 0;
                initLogger();
            }

            /// <summary>
            /// Shared by both constructors so they initialise logging the same way.
            /// </summary>
            private void initLogger()
            {
                InitLogger.Init();
            }

            /// <summary>
            /// Returns true if a socket connection to the queue at the stored address and port can be opened
            /// </summary>
            public bool VerifyConnection()
            {
                // Any exception is logged and turned into false instead of being thrown, so
                // callers can probe a queue without a try block. The socket is closed right after
                // it is set up, and nothing is sent.
                bool bFlag = false;
                SocketClass sock = new SocketClass();
                try
                {
                    sock.SocketSetByServer(_ipAddr, _queuePort);
                    sock.SocketClose();
                    bFlag = true;
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    bFlag = false;
                }
                return bFlag;
            }

            /// <summary>
            /// Asks the queue to delete the stored image with this name by sending
            /// "zxpf:delete:image:&lt;name&gt;;", for example "zxpf:delete:image:logo;". The reply
            /// goes through Response, so the returned errCode is "0" on success and "ErrCode" when
            /// the queue reported a nonzero code.
            /// </summary>
            public RESPONSE DeleteImage(string name)
            {
                StringBuilder sb = null;
                RESPONSE ret;
                try
                {
                    // Null or empty names are rejected before anything is sent; the
                    // ArgumentException is logged by the catch below and then rethrown to the
                    // caller.
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new ArgumentException("No Name");
                    }

                    sb = new StringBuilder();
                    sb.Append("zxpf:delete:image:");
                    sb.Append(name);
                    sb.Append(";");

                    // Send opens a socket, writes the UTF-8 bytes of the command and returns the
                    // reply as text; a socket failure comes back as an ArgumentException prefixed
                    // "SendCommand: ".
                    string respDoc = Send(sb.ToString());
                    ret = Response(respDoc);
                }
                catch (Exception ex)
                {
                    // A bare throw after logging passes the original exception and its stack trace
                    // to the caller.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    sb = null;
                }

                return ret;
            }

            /// <summary>
            /// Asks the queue to remove a printer by its address, sending
            /// "zxpf:delete:printer:&lt;ipAddr&gt;;". Both checks run before any network traffic,
            /// and both failures reach the caller as an ArgumentException after being logged.
            /// </summary>
            public RESPONSE DeletePrinter(string ipAddr)
            {
                StringBuilder sb = null;
                RESPONSE ret;
                try
                {
                    if (string.IsNullOrEmpty(ipAddr))
                    {
                        throw new ArgumentException("IP Address");
                    }

                    // IsIPAddr accepts only a dotted IPv4 address of four numbers from 0 to 255,
                    // so host names and IPv6 text are refused here.
                    if (!IsIPAddr(ipAddr))
                    {
                        throw new ArgumentException("Invalid IP Address");
                    }

                    sb = new StringBuilder();
                    sb.Append("zxpf:delete:printer:");
                    sb.Append(ipAddr);
                    sb.Append(";");

                    string respDoc = Send(sb.ToString());
                    ret = Response(respDoc);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    sb = null;
                }

                return ret;
            }

            /// <summary>
            /// Same flow as DeleteImage with the object word "queue":
            /// "zxpf:delete:queue:&lt;name&gt;;".
            /// </summary>
            public RESPONSE DeleteQueue(string name)
            {
                StringBuilder sb = null;
                RESPONSE ret;
                try
                {
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new ArgumentException("No Name");
                    }

                    sb = new StringBuilder();
                    sb.Append("zxpf:delete:queue:");
                    sb.Append(name);
                    sb.Append(";");

                    string respDoc = Send(sb.ToString());
                    ret = Response(respDoc);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    sb = null;
                }

                return ret;
            }

            /// <summary>
            /// Same flow as DeleteImage with the object word "template":
            /// "zxpf:delete:template:&lt;name&gt;;".
            /// </summary>
            public RESPONSE DeleteTemplate(string name)
            {
                StringBuilder sb = null;
                RESPONSE ret;
                try
                {
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new ArgumentException("No Name");
                    }

                    sb = new StringBuilder();
                    sb.Append("zxpf:delete:template:");
                    sb.Append(name);
                    sb.Append(";");

                    string respDoc = Send(sb.ToString());
                    ret = Response(respDoc);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    sb = null;
                }

                return ret;
            }

            /// <summary>
            /// Uploads raw image bytes under a name. The message is an ASCII header
            /// "zxpf:store:image:&lt;name&gt;:&lt;length&gt;:&lt;type&gt;:" followed immediately by
            /// the image bytes, with nothing after them. For a 1024-byte PNG named "logo" the
            /// header is "zxpf:store:image:logo:1024:png:" and the socket receives that header plus
            /// 1024 bytes. The reply is parsed with Response.
            /// </summary>
            public RESPONSE StoreImage(string name, byte[] image, IMAGE_TYPE imageType)
            {
                StringBuilder sb = null;
                RESPONSE ret = new RESPONSE();
                byte[] cmdbuf = null;
                byte[] buf = null;
                try
                {
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new ArgumentException("No Image Name");
                    }

                    // The length in the header is the byte count of image; a null image throws
                    // here and is logged and rethrown, like the empty-name case.
                    int len = image.Length;

                    sb = new StringBuilder();
                    sb.Append("zxpf:store:image:");
                    sb.Append(name);
                    sb.Append(":");
                    sb.Append(len.ToString());
                    sb.Append(":");
                    // Any IMAGE_TYPE other than GIF, JPEG or PNG, BMP included, is labelled "bmp".
                    switch (imageType)
                    {
                        case IMAGE_TYPE.GIF:
                            sb.Append("gif:");
                            break;

                        case IMAGE_TYPE.JPEG:
                            sb.Append("jpeg:");
                            break;

                        case IMAGE_TYPE.PNG:
                            sb.Append("png:");
                            break;

                        default:
                            sb.Append("bmp:");
                            break;
                    }

                    // The header is encoded as ASCII, so any characters in name outside ASCII
                    // reach the queue as "?".
                    cmdbuf = System.Text.Encoding.ASCII.GetBytes(sb.ToString());

                    // Header and image share one buffer so the whole message goes out in a single
                    // Send(byte[]) call; the loops put the header bytes first and the image bytes
                    // straight after them.
                    buf = new byte[cmdbuf.Length + image.Length];

                    int idx = 0;
                    for (int i = 0; i < cmdbuf.Length; i++)
                    {
                        buf[idx++] = cmdbuf[i];
                    }
                    for (int i = 0; i < image.Length; i++)
                    {
                        buf[idx++] = image[i];
                    }

                    // This overload sends the bytes as given and decodes the reply as ASCII before
                    // Response parses it.
                    string respDoc = Send(buf);
                    ret = Response(respDoc);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    buf = null;
                    cmdbuf = null;
                    sb = null;
                }

                return ret;
            }

            /// <summary>
            /// Loads an image file, picks the type label from the path and stores the image under
            /// the file's base name; for "C:\pics\Logo.JPG" the label is JPEG and the stored name
            /// is "Logo".
            /// </summary>
            public RESPONSE StoreImageByFilename(string filename)
            {
                IMAGE_TYPE ImageType = IMAGE_TYPE.BMP;
                RESPONSE ret;
                byte[] imageData = null;
                try
                {
                    // FileImageToByteArray returns null on any load failure, such as a missing
                    // file or an unreadable image, and that null becomes an ArgumentException
                    // here.
                    imageData = FileImageToByteArray(filename);
                    if (imageData == null)
                    {
                        throw new ArgumentException("Image Buffer is null");
                    }

                    // The checks look for the extension anywhere in the lower-cased path, not only
                    // at its end, and run in the order jpg/jpeg, gif, png. So "a.jpg.png" is
                    // labelled JPEG, and a path containing none of them is labelled BMP.
                    string lowerName = filename.ToLowerInvariant();
                    if (lowerName.Contains(".jpg") || lowerName.Contains(".jpeg"))
                    {
                        ImageType = IMAGE_TYPE.JPEG;
                    }
                    else if (lowerName.Contains(".gif"))
                    {
                        ImageType = IMAGE_TYPE.GIF;
                    }
                    else if (lowerName.Contains(".png"))
                    {
                        ImageType = IMAGE_TYPE.PNG;
                    }
                    else
                    {
                        ImageType = IMAGE_TYPE.BMP;
                    }

                    // Directory and extension are dropped, so only the base name becomes the
                    // stored image name.
                    filename = Path.GetFileNameWithoutExtension(filename);
                    ret = StoreImage(filename, imageData, ImageType);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    imageData = null;
                }

                return ret;
            }

            /// <summary>
            /// Uploads template text under a name as
            /// "zxpf:store:template:&lt;name&gt;:&lt;length&gt;:xml:&lt;data&gt;;". For name "card"
            /// and data "&lt;t/&gt;" the message is "zxpf:store:template:card:4:xml:&lt;t/&gt;;".
            /// The reply is parsed by Response and returned; failures are logged and rethrown.
            /// </summary>
            public RESPONSE StoreTemplate(string name, string data)
            {
                StringBuilder sb = null;
                RESPONSE ret;
                try
                {
                    // Only the name is checked; a null data throws in GetByteCount below and goes
                    // through the same log-and-rethrow path.
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new ArgumentException("Template has not been selected");
                    }

                    // Header length is the UTF-8 byte count of data, matching the bytes Send
                    // writes. The trailing ";" is not counted.
                    int len = Encoding.UTF8.GetByteCount(data);

                    sb = new StringBuilder();
                    sb.Append("zxpf:store:template:");
                    sb.Append(name);
                    sb.Append(":");
                    sb.Append(len.ToString());
                    sb.Append(":xml:");
                    sb.Append(data);
                    sb.Append(";");

                    string respDoc = Send(sb.ToString());
                    ret = Response(respDoc);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    sb = null;
                }

                return ret;

            }

            /// <summary>
            /// Reads a template file twice: once through XmlDocument to find the name attribute of
            /// the first template element, and once as plain text lines to send. The plain text,
            /// not the re-serialised XML, is what StoreTemplate uploads.
            /// </summary>
            public RESPONSE StoreTemplateByFilename(string filename)
            {
                RESPONSE ret;
                try
                {
                    // GetXmlString returns an empty string when the file is not well-formed XML;
                    // GetTemplateAttribute then finds no element, and the name check below fails
                    // with "No Template Name".
                    string templateXml = GetXmlString(filename);
                    string templateName = GetTemplateAttribute(templateXml, "template", "name");
                    if (string.IsNullOrEmpty(templateName))
                    {
                        throw new ArgumentException("No Template Name");
                    }

                    // With crlf true, FileRead rejoins the lines with CRLF, so the uploaded text
                    // uses CRLF breaks and ends with one whatever the file used; it returns an
                    // empty string if the file cannot be read.
                    string data = FileRead(filename, true);

                    ret = StoreTemplate(templateName, data);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return ret;
            }

            /// <summary>
            /// Sends cmd as a submit command with an xml label. Unlike most public methods here it
            /// does not throw on failure: it returns a RESPONSE whose errCode and actionID are
            /// empty and whose detail holds the exception message, so an errCode of "0" marks
            /// success.
            /// </summary>
            public RESPONSE SubmitCommand(string cmd)
            {
                RESPONSE ret = new RESPONSE();
                // These empty strings are what the caller sees after a failed call, because ret
                // still holds this initial object when Submit throws.
                ret.actionID = ret.detail = ret.errCode = "";

                try
                {
                    ret = Submit(SUBMIT_TYPE.COMMAND, cmd, DATA_FORMAT.XML);
                }
                catch (Exception ex)
                {
                    // When the queue returned a nonzero code, Submit throws with the queue's own
                    // detail text, so that text ends up here; socket and parse failures put their
                    // own messages here instead.
                    ret.detail = ex.Message;
                }

                return ret;
            }

            /// <summary>
            /// Submits a data document, such as one made by BuildDataDocument, with a csv or xml
            /// label chosen by dataFormat; error handling matches SubmitCommand.
            /// </summary>
            public RESPONSE SubmitDataDocument(string dataDoc, DATA_FORMAT dataFormat)
            {
                RESPONSE ret = new RESPONSE();
                ret.actionID = ret.detail = ret.errCode = "";

                try
                {
                    ret = Submit(SUBMIT_TYPE.DATA, dataDoc, dataFormat);
                }
                catch (Exception ex)
                {
                    ret.detail = ex.Message;
                }

                return ret;
            }

            /// <summary>
            /// Submits a job document with an xml label; error handling matches SubmitCommand.
            /// </summary>
            public RESPONSE SubmitJobDocument(string jobDoc)
            {
                RESPONSE ret = new RESPONSE();
                ret.actionID = ret.detail = ret.errCode = "";

                try
                {
                    ret = Submit(SUBMIT_TYPE.JOB, jobDoc, DATA_FORMAT.XML);
                }
                catch (Exception ex)
                {
                    ret.detail = ex.Message;
                }

                return ret;
            }

            /// <summary>
            /// Builds
            /// "zxpf:submit:&lt;command|data|job&gt;:&lt;byteCount&gt;:&lt;csv|xml&gt;:&lt;data&gt;"
            /// and sends it. The count is the UTF-8 byte count of data, which matches the bytes
            /// Send writes, so "café" counts as 5. For a CSV data document "a,b" the message is
            /// "zxpf:submit:data:3:csv:a,b". The body runs to the end of the message. A reply whose
            /// normalised errCode is not "0" becomes an exception carrying the reply's detail text.
            /// </summary>
            private RESPONSE Submit(SUBMIT_TYPE submitType, string data, DATA_FORMAT dataFormat)
            {
                StringBuilder sb = null;
                UTF8Encoding utf8_encoder = null;
                RESPONSE resp;

                try
                {
                    sb = new StringBuilder();

                    // Each SUBMIT_TYPE value has a case, so the header always carries a verb.
                    switch (submitType)
                    {
                        case SUBMIT_TYPE.COMMAND:
                            sb.Append("zxpf:submit:command:");
                            break;

                        case SUBMIT_TYPE.DATA:
                            sb.Append("zxpf:submit:data:");
                            break;

                        case SUBMIT_TYPE.JOB:
                            sb.Append("zxpf:submit:job:");
                            break;
                    }

                    utf8_encoder = new UTF8Encoding();
                    // A null data throws ArgumentNullException here, which the catch logs and
                    // rethrows.
                    int numBytes = utf8_encoder.GetByteCount(data);

                    sb.Append(numBytes);

                    // Only CSV gets the csv label; XML and any other DATA_FORMAT value are sent as
                    // xml.
                    if (dataFormat == DATA_FORMAT.CSV)
                    {
                        sb.Append(":csv:");
                    }
                    else
                    {
                        sb.Append(":xml:");
                    }
                    sb.Append(data);

                    string respDoc = Send(sb.ToString());
                    resp = Response(respDoc);
                    // Response turns a nonzero numeric code into "ErrCode" and a missing or
                    // non-numeric code into "0", so this check fails only when the queue sent a
                    // number other than zero.
                    if (resp.errCode != "0")
                    {
                        throw new ArgumentException(resp.detail);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    // Logged here and rethrown; the three public submit wrappers catch it and copy
                    // its message into detail.
                    throw ex;
                }
                finally
                {
                    sb = null;
                    utf8_encoder = null;
                }

                return resp;
            }

            /// <summary>
            /// Requests the stored image with this name and returns the reply as raw bytes rather
            /// than text. The name is not checked; failures are logged and rethrown as
            /// ArgumentException prefixed "Request Image Data: ".
            /// </summary>
            public byte[] RequestImageData(string imageName)
            {
                StringBuilder sb = new StringBuilder();
                byte[] buf = null;

                try
                {
                    sb.Append("zxpf:request:image:");
                    sb.Append(imageName);
                    sb.Append(";");

                    // SendRespByte does no decoding, so binary image data is returned byte for
                    // byte.
                    buf = SendRespByte(sb.ToString());
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException("Request Image Data: " + ex.Message);
                }
                finally
                {
                    sb = null;
                }

                return buf;
            }

            /// <summary>
            /// Lists stored image names. When the reply's normalised errCode is not "0" it returns
            /// 0 and list stays null. Otherwise list holds one entry for each non-empty
            /// zxpf_resp/images/image element, cut down to its base name so "logo.bmp" becomes
            /// "logo", and the return value equals list.Count.
            /// </summary>
            public int RequestImageList(out ArrayList list)
            {
                int count = 0;
                list = null;
                try
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("zxpf:request:image:list;");

                    // Response and BuildTemplateTagList each parse this same reply text
                    // separately.
                    string respDoc = Send(sb.ToString());
                    RESPONSE resp = Response(respDoc);
                    // This early return is inside the try, so list is null on this path and
                    // callers must check for that before use.
                    if (resp.errCode != "0")
                    {
                        return 0;
                    }

                    list = new ArrayList();
                    // BuildTemplateTagList logs and swallows parse errors, so a reply that is not
                    // well-formed XML but passes the errCode check gives an empty list and a count
                    // of 0.
                    BuildTemplateTagList(respDoc, "zxpf_resp/images/image", ref list);

                    if (list != null)
                    {
                        count = list.Count;
                        // Each name is replaced in place by its file name without directory or
                        // extension.
                        for (int n = 0; n < count; n++)
                        {
                            string tmp = list[n].ToString();
                            tmp = Path.GetFileNameWithoutExtension(tmp);

                            list[n] = tmp;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException(ex.Message);
                }

                return count;
            }

            /// <summary>
            /// Asks for the jobs in one state, optionally limited by dates. The body is XML such as
            /// "&lt;?xml version='1.0' encoding='utf-8'
            /// ?&gt;&lt;zxpf_req&gt;&lt;jobs&gt;&lt;job_status host_ip_addr='yes'
            /// &gt;active&lt;/job_status&gt;&lt;/jobs&gt;&lt;/zxpf_req&gt;", sent after the header
            /// "zxpf:request:status:&lt;length&gt;:xml:". Returns the number of jobs parsed;
            /// jobStatusDetail is replaced only when at least one job is found.
            /// </summary>
            public int RequestJobStatus(JOB_STATUS_TYPE jobStatusType, bool hostIPAddr, string startDate, string endDate, ref JOB_STATUS_DETAIL[] jobStatusDetail)
            {
                int count = 0;
                try
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("zxpf:request:status:");

                    StringBuilder jobStatus = new StringBuilder();
                    // The body is built in its own builder because its length has to be written
                    // into the header in front of it.
                    jobStatus.Append("<?xml version='1.0' encoding='utf-8' ?>");
                    jobStatus.Append("<zxpf_req><jobs>");
                    if (hostIPAddr)
                    {
                        jobStatus.Append("<job_status host_ip_addr='yes' ");
                    }
                    else
                    {
                        jobStatus.Append("<job_status host_ip_addr='no' ");
                    }

                    // Dates go in as given inside single quotes, with no escaping or format check;
                    // a null or empty date leaves the attribute out.
                    if (!string.IsNullOrEmpty(startDate))
                    {
                        jobStatus.Append("start_date='");
                        jobStatus.Append(startDate);
                        jobStatus.Append("' ");
                    }

                    if (!string.IsNullOrEmpty(endDate))
                    {
                        jobStatus.Append("end_date='");
                        jobStatus.Append(endDate);
                        jobStatus.Append("' ");
                    }

                    jobStatus.Append(">");

                    // The element text names the state to query; a JOB_STATUS_TYPE value without a
                    // case leaves the element empty.
                    switch (jobStatusType)
                    {
                        case JOB_STATUS_TYPE.ACTIVE:
                            jobStatus.Append("active");
                            break;

                        case JOB_STATUS_TYPE.COMPLETED:
                            jobStatus.Append("completed");
                            break;

                        case JOB_STATUS_TYPE.DELETED:
                            jobStatus.Append("deleted");
                            break;

                        case JOB_STATUS_TYPE.HELD:
                            jobStatus.Append("held");
                            break;

                        case JOB_STATUS_TYPE.PENDING:
                            jobStatus.Append("pending");
                            break;
                    }

                    jobStatus.Append("</job_status></jobs></zxpf_req>");
                    // The length is the character count of the XML string, which equals its UTF-8
                    // byte count while the inserted dates are plain ASCII.
                    sb.Append(jobStatus.Length.ToString());
                    sb.Append(":xml:");
                    sb.Append(jobStatus.ToString());

                    string respDoc = Send(sb.ToString());

                    // The raw reply goes straight to BuildJobStatusDetail; no Response call is
                    // made, so the reply's error_code is not checked here.
                    count = BuildJobStatusDetail(respDoc, ref jobStatusDetail);
                }
                catch (Exception ex)
                {
                    // Nothing is logged here; the exception is passed straight on to the caller.
                    throw ex;
                }

                return count;
            }

            /// <summary>
            /// Asks for the status of one job by action ID and fills a single JOB_STATUS_DETAIL
            /// through the ref argument. The body puts jobID in an action_id attribute and uses
            /// "pending" as the element text in every call. The method returns 0 whatever the reply
            /// holds, so callers must read the ref argument, not the return value.
            /// </summary>
            public int RequestJobStatus(bool hostIPAddr, string jobID, ref JOB_STATUS_DETAIL jobStatusDetail)
            {
                StringBuilder sb = null;
                StringBuilder xmlBuf = null;
                try
                {
                    sb = new StringBuilder();
                    sb.Append("zxpf:request:status:");

                    xmlBuf = new StringBuilder();
                    xmlBuf.Append("<?xml version='1.0' encoding='utf-8' ?>");
                    xmlBuf.Append("<zxpf_req><jobs>");
                    // jobID must not contain a single quote, since it is inserted without escaping
                    // inside single quotes.
                    xmlBuf.Append("<job_status action_id='");
                    xmlBuf.Append(jobID);
                    xmlBuf.Append("' ");
                    if (hostIPAddr)
                    {
                        xmlBuf.Append("host_ip_addr='yes' ");
                    }
                    else
                    {
                        xmlBuf.Append("host_ip_addr='no' ");
                    }
                    xmlBuf.Append(">");
                    xmlBuf.Append("pending");
                    xmlBuf.Append("</job_status></jobs></zxpf_req>");

                    // Same length rule as the other RequestJobStatus: the character count of the
                    // XML text.
                    sb.Append(xmlBuf.Length.ToString());
                    sb.Append(":xml:");
                    sb.Append(xmlBuf.ToString());

                    string respDoc = Send(sb.ToString());

                    // The single-detail parser clears the ref argument first, then copies each
                    // known element's value as it is met.
                    BuildJobStatusDetail(respDoc, ref jobStatusDetail);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    xmlBuf = null;
                    sb = null;
                }

                return 0;
            }

            /// <summary>
            /// Gets the printers known to the queue and fills printerDetail through
            /// BuildPrinterDetail. An empty reply skips parsing and returns 0 with the array
            /// untouched; socket and parse errors are logged and rethrown as ArgumentException with
            /// the same message.
            /// </summary>
            public int RequestPrinters(ref PRINTER_DETAIL[] printerDetail)
            {
                StringBuilder sb = new StringBuilder();
                int count = 0;

                try
                {
                    sb.Append("zxpf:request:information:printers;");

                    string respDoc = Send(sb.ToString());

                    // Parsing is skipped for an empty reply, and count stays 0.
                    if (!string.IsNullOrEmpty(respDoc))
                    {
                        count = BuildPrinterDetail(respDoc, ref printerDetail);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException(ex.Message);
                }

                return count;
            }

            /// <summary>
            /// Same flow as RequestPrinters for queues, using "zxpf:request:information:queues;"
            /// and BuildQueueDetail.
            /// </summary>
            public int RequestQueues(ref QUEUE_DETAIL[] queueDetail)
            {
                StringBuilder sb = new StringBuilder();
                int count = 0;

                try
                {
                    sb.Append("zxpf:request:information:queues;");

                    string respDoc = Send(sb.ToString());

                    if (!string.IsNullOrEmpty(respDoc))
                    {
                        count = BuildQueueDetail(respDoc, ref queueDetail);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException(ex.Message);
                }

                return count;
            }

            /// <summary>
            /// Returns the reply to "zxpf:request:template:&lt;name&gt;;" as text without parsing
            /// it; no error code is checked, so the caller must tell a template document from an
            /// error document.
            /// </summary>
            public string RequestTemplateData(string templateName)
            {
                StringBuilder sb = new StringBuilder();
                string xmlData = "";

                try
                {
                    sb.Append("zxpf:request:template:");
                    sb.Append(templateName);
                    sb.Append(";");

                    // The reply string is handed back unchanged as the template data.
                    xmlData = Send(sb.ToString());
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException("HelperTemplate: Get: " + ex.Message);
                }
                finally
                {
                    sb = null;
                }

                return xmlData;
            }

            /// <summary>
            /// Same pattern as RequestImageList, reading zxpf_resp/templates/template entries; list
            /// stays null when errCode is not "0".
            /// </summary>
            public int RequestTemplateList(out ArrayList list)
            {
                StringBuilder sb = new StringBuilder();
                int count = 0;
                list = null;

                try
                {
                    sb.Append("zxpf:request:template:list;");

                    string respDoc = Send(sb.ToString());

                    RESPONSE resp = Response(respDoc);
                    if (resp.errCode != "0")
                    {
                        return 0;
                    }

                    list = new ArrayList();
                    BuildTemplateTagList(respDoc, "zxpf_resp/templates/template", ref list);

                    if (list != null)
                    {
                        count = list.Count;
                        for (int n = 0; n < count; n++)
                        {
                            string tmp = list[n].ToString();
                            tmp = Path.GetFileNameWithoutExtension(tmp);

                            list[n] = tmp;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException(ex.Message);
                }

                return count;
            }
            //
            // private methods
            //

            private int BuildJobStatusDetail(string xmlData, ref JOB_STATUS_DETAIL[] jobStatusDetail)
            {
                // Streams through a job status reply and builds one JOB_STATUS_DETAIL per job
                // element. Known child elements set fields of js as they are met, wherever they
                // are nested; js is added to the list when the reader reports the end of a job
                // element, then cleared for the next one. Reading stops at the end of the jobs
                // element. With nothing collected, jobStatusDetail is left as passed in and 0 is
                // returned; otherwise it is replaced by a new array of the collected entries.
                JOB_STATUS_DETAIL js = new JOB_STATUS_DETAIL();
                ArrayList list = new ArrayList();
                int count = 0;

                try
                {
                    bool exitDo = false;

                    JobStatusDetailClear(ref js);

                    // XmlReader reads forward only, so each field is taken at its start tag
                    // without building a whole document.
                    XmlReader reader = XmlReader.Create(new StringReader(xmlData));
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (reader.Name)
                                {
                                    case "action_id":
                                        // ReadInnerXml returns the element content as markup and
                                        // moves the reader past that element's end tag, without
                                        // decoding entities, so "a&amp;b" arrives as "a&amp;b".
                                        // Obj2Int turns any text that is not a whole number into
                                        // 0.
                                        js.actionID = Obj2Int(reader.ReadInnerXml());
                                        break;

                                    case "queue":
                                        js.queueName = reader.ReadInnerXml().ToString();
                                        break;

                                    case "printing_status":
                                        js.printingStatus = reader.ReadInnerXml().ToString();
                                        break;

                                    case "printer_ip_addr":
                                        js.ipAddr = reader.ReadInnerXml().ToString();
                                        break;

                                    case "error_code":
                                        js.errorCode = Obj2Int(reader.ReadInnerXml().ToString());
                                        break;

                                    case "received_date":
                                        // Obj2DateStr reformats dates to "MM/dd/yyyy hh:mm:ss",
                                        // and text that does not parse as a date becomes an empty
                                        // string.
                                        js.receivedDate = Obj2DateStr(reader.ReadInnerXml().ToString());
                                        break;

                                    case "start_date":
                                        js.startDate = Obj2DateStr(reader.ReadInnerXml().ToString());
                                        break;

                                    case "complete_date":
                                        js.completeDate = Obj2DateStr(reader.ReadInnerXml().ToString());
                                        break;
                                }
                                break;

                            case XmlNodeType.EndElement:
                                // Adding at the end tag is what separates one job's fields from
                                // the next, and clearing afterwards starts the next job from empty
                                // values.
                                if (reader.Name == "job")
                                {
                                    list.Add(js);
                                    JobStatusDetailClear(ref js);
                                }
                                // Stopping here ignores anything in the reply after the jobs
                                // element.
                                if (reader.Name == "jobs")
                                {
                                    exitDo = true;
                                }
                                break;
                        }

                        if (exitDo)
                        {
                            break;
                        }
                    }

                    // The collected entries are copied field by field into a new array sized to
                    // the number of jobs; count ends equal to list.Count.
                    if (list.Count > 0)
                    {
                        jobStatusDetail = new JOB_STATUS_DETAIL[list.Count];
                        for (int i = 0; i < list.Count; i++)
                        {
                            js = (JOB_STATUS_DETAIL)list[i];
                            jobStatusDetail[i].actionID = js.actionID;
                            jobStatusDetail[i].queueName = js.queueName;
                            jobStatusDetail[i].printingStatus = js.printingStatus;
                            jobStatusDetail[i].ipAddr = js.ipAddr;
                            jobStatusDetail[i].errorCode = js.errorCode;
                            jobStatusDetail[i].receivedDate = js.receivedDate;
                            jobStatusDetail[i].startDate = js.startDate;
                            jobStatusDetail[i].completeDate = js.completeDate;
                            count++;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Parse errors, including a reply that is not well-formed XML, are logged and
                    // rethrown; the caller's array is not replaced in that case, because the
                    // assignment comes only after the loop.
                    Logger.WriteToLog(exception.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return count;
            }

            /// <summary>
            /// Single-job form of the parser above. Each known element writes straight into
            /// jobStatusDetail, so if the reply holds several jobs each field ends with the value
            /// from the last element of that name. This form also reads the detail element into
            /// errorDetail, and it stops at the end of the jobs element.
            /// </summary>
            private void BuildJobStatusDetail(string xmlData, ref JOB_STATUS_DETAIL jobStatusDetail)
            {
                XmlReader reader = null;
                try
                {
                    bool exitDo = false;
                    // Clearing first means that, for the fields JobStatusDetailClear resets, a
                    // value missing from the reply comes back as 0 or empty rather than the
                    // caller's old value.
                    JobStatusDetailClear(ref jobStatusDetail);

                    reader = XmlReader.Create(new StringReader(xmlData));
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (reader.Name)
                                {
                                    case "action_id":
                                        jobStatusDetail.actionID = Obj2Int(reader.ReadInnerXml());
                                        break;

                                    case "queue":
                                        jobStatusDetail.queueName = reader.ReadInnerXml().ToString();
                                        break;

                                    case "printing_status":
                                        jobStatusDetail.printingStatus = reader.ReadInnerXml().ToString();
                                        break;

                                    case "printer_ip_addr":
                                        jobStatusDetail.ipAddr = reader.ReadInnerXml().ToString();
                                        break;

                                    case "error_code":
                                        jobStatusDetail.errorCode = Obj2Int(reader.ReadInnerXml().ToString());
                                        break;

                                    case "detail":
                                        jobStatusDetail.errorDetail = reader.ReadInnerXml().ToString();
                                        break;

                                    case "received_date":
                                        jobStatusDetail.receivedDate = Obj2DateStr(reader.ReadInnerXml().ToString());
                                        break;

                                    case "start_date":
                                        jobStatusDetail.startDate = Obj2DateStr(reader.ReadInnerXml().ToString());
                                        break;

                                    case "complete_date":
                                        jobStatusDetail.completeDate = Obj2DateStr(reader.ReadInnerXml().ToString());
                                        break;
                                }
                                break;

                            case XmlNodeType.EndElement:
                                if (reader.Name == "jobs")
                                {
                                    exitDo = true;
                                }
                                break;
                        }

                        if (exitDo)
                        {
                            break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logger.WriteToLog(exception.ToString(), Logger.LogLevel.Error);
                    throw;
                }
                finally
                {
                    reader = null;
                }
            }

            /// <summary>
            /// Sets the numeric fields it names to 0 and the text fields it names to empty strings;
            /// fields it does not assign are left as they were.
            /// </summary>
            private void JobStatusDetailClear(ref JOB_STATUS_DETAIL jobStatusDetail)
            {
                jobStatusDetail.actionID = 0;
                jobStatusDetail.errorCode = 0;
                jobStatusDetail.printingStatus = string.Empty;
                jobStatusDetail.queueName = string.Empty;
                jobStatusDetail.completeDate = string.Empty;
                jobStatusDetail.deleteDate = string.Empty;
                jobStatusDetail.receivedDate = string.Empty;
                jobStatusDetail.startDate = string.Empty;
            }

            /// <summary>
            /// Streams through a printers reply and returns one PRINTER_DETAIL per printer element,
            /// with the same pattern as BuildJobStatusDetail: the tags listed below fill pd, the
            /// end of a printer element adds pd to the list and clears it, and the end of the
            /// printers element stops reading. Numbers pass through Obj2Int or Obj2Decimal and
            /// flags through Obj2Bool, so malformed values become 0 or false rather than errors.
            /// printerDetail is replaced only when at least one printer was found.
            /// </summary>
            private int BuildPrinterDetail(string xmlData, ref PRINTER_DETAIL[] printerDetail)
            {
                PRINTER_DETAIL pd = new PRINTER_DETAIL();
                ArrayList list = new ArrayList();
                int count = 0;

                try
                {
                    bool exitDo = false;
                    PrinterDetailClear(ref pd);

                    XmlReader xmlReader = XmlReader.Create(new StringReader(xmlData));
                    while (xmlReader.Read())
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xmlReader.Name)
                                {
                                    case "online":
                                        // Obj2Bool treats only the exact text "true" as true;
                                        // "True", "1" and "yes" all give false.
                                        pd.online = Obj2Bool(xmlReader.ReadInnerXml());
                                        break;

                                    case "name":
                                        pd.printerName = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "group":
                                        pd.groupName = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "queue":
                                        pd.queueName = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "ip_address":
                                        pd.ipAddr = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "model":
                                        pd.model = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "serial_number":
                                        pd.serialNumber = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "ribbon":
                                        pd.ribbonDescr = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "cards_printed":
                                        pd.cardsPrinted = Obj2Int(xmlReader.ReadInnerXml());
                                        break;

                                    case "mag":
                                        pd.mag = Obj2Bool(xmlReader.ReadInnerXml());
                                        break;

                                    case "contact":
                                        pd.contact = Obj2Bool(xmlReader.ReadInnerXml());
                                        break;

                                    case "contactless":
                                        pd.contactless = Obj2Bool(xmlReader.ReadInnerXml());
                                        break;

                                    case "ribbon_panels_remaining":
                                        pd.ribbonPanelsRemaining = Obj2Int(xmlReader.ReadInnerXml());
                                        break;

                                    case "jobs_active":
                                        pd.jobsActive = Obj2Int(xmlReader.ReadInnerXml());
                                        break;

                                    case "alarm":
                                        pd.alarm = Obj2Int(xmlReader.ReadInnerXml());
                                        break;

                                    case "error":
                                        pd.errorValue = Obj2Int(xmlReader.ReadInnerXml());
                                        break;

                                    case "status":
                                        pd.status = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "film":
                                        pd.film = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "laminate_top":
                                        pd.laminateTop = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "laminate_bottom":
                                        pd.laminateBottom = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "cards_laminated":
                                        pd.cardsLaminated = Obj2Int(xmlReader.ReadInnerXml().ToString());
                                        break;

                                    case "film_panels_remaining":
                                        pd.filmPanelsRemaining = Obj2Int(xmlReader.ReadInnerXml().ToString());
                                        break;

                                    case "film_top_temperature":
                                        // Temperatures are parsed as decimals under the current
                                        // culture's rules, and unparseable text gives 0.
                                        pd.filmTopTemp = Obj2Decimal(xmlReader.ReadInnerXml());
                                        break;

                                    case "film_bottom_temperature":
                                        pd.filmBottomTemp = Obj2Decimal(xmlReader.ReadInnerXml());
                                        break;

                                    case "laminate_top_panels_remaining":
                                        pd.laminateTopPanelsRemaining = Obj2Int(xmlReader.ReadInnerXml());
                                        break;

                                    case "laminate_bottom_panels_remaining":
                                        pd.laminateBotPanelsRemaining = Obj2Int(xmlReader.ReadInnerXml());
                                        break;

                                    case "jobs_complete":
                                        pd.jobsComplete = Obj2Int(xmlReader.ReadInnerXml());
                                        break;

                                    case "jobs_total":
                                        pd.jobsTotal = Obj2Int(xmlReader.ReadInnerXml());
                                        break;
                                }

                                break;

                            case XmlNodeType.EndElement:
                                if (xmlReader.Name == "printer")
                                {
                                    list.Add(pd);
                                    PrinterDetailClear(ref pd);
                                }
                                if (xmlReader.Name == "printers")
                                {
                                    exitDo = true;
                                }
                                break;
                        }

                        if (exitDo)
                        {
                            break;
                        }
                    }

                    // Each collected entry is copied field by field into the new array; count ends
                    // equal to the number of printers found.
                    if (list.Count > 0)
                    {
                        printerDetail = new PRINTER_DETAIL[list.Count];
                        for (int i = 0; i < list.Count; i++)
                        {
                            pd = (PRINTER_DETAIL)list[i];
                            printerDetail[i].alarm = pd.alarm;
                            printerDetail[i].cardsLaminated = pd.cardsLaminated;
                            printerDetail[i].cardsPrinted = pd.cardsPrinted;
                            printerDetail[i].contact = pd.contact;
                            printerDetail[i].contactless = pd.contactless;
                            printerDetail[i].errorValue = pd.errorValue;
                            printerDetail[i].film = pd.film;
                            printerDetail[i].filmBottomTemp = pd.filmBottomTemp;
                            printerDetail[i].filmPanelsRemaining = pd.filmPanelsRemaining;
                            printerDetail[i].filmTopTemp = pd.filmTopTemp;
                            printerDetail[i].groupName = pd.groupName;
                            printerDetail[i].ipAddr = pd.ipAddr;
                            printerDetail[i].jobsActive = pd.jobsActive;
                            printerDetail[i].jobsComplete = pd.jobsComplete;
                            printerDetail[i].jobsTotal = pd.jobsTotal;
                            printerDetail[i].laminateBotPanelsRemaining = pd.laminateBotPanelsRemaining;
                            printerDetail[i].laminateBottom = pd.laminateBottom;
                            printerDetail[i].laminateTop = pd.laminateTop;
                            printerDetail[i].laminateTopPanelsRemaining = pd.laminateTopPanelsRemaining;
                            printerDetail[i].mag = pd.mag;
                            printerDetail[i].model = pd.model;
                            printerDetail[i].online = pd.online;
                            printerDetail[i].printerName = pd.printerName;
                            printerDetail[i].queueName = pd.queueName;
                            printerDetail[i].ribbonDescr = pd.ribbonDescr;
                            printerDetail[i].ribbonPanelsRemaining = pd.ribbonPanelsRemaining;
                            printerDetail[i].serialNumber = pd.serialNumber;
                            printerDetail[i].status = pd.status;
                            count++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return count;
            }

            /// <summary>
            /// Same pattern for a queues reply: the end of each element named queue closes one
            /// QUEUE_DETAIL, and the element named name inside it supplies queueName. Reading stops
            /// at the end of the queues element, and queueDetail is replaced only when at least one
            /// queue was found.
            /// </summary>
            private int BuildQueueDetail(string xmlData, ref QUEUE_DETAIL[] queueDetail)
            {
                // No clear call comes before the loop; a newly created QUEUE_DETAIL is the
                // starting state for the first queue.
                QUEUE_DETAIL qd = new QUEUE_DETAIL();
                ArrayList list = new ArrayList();
                int count = 0;

                try
                {
                    bool exitDo = false;

                    XmlReader xmlReader = XmlReader.Create(new StringReader(xmlData));
                    while (xmlReader.Read())
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xmlReader.Name)
                                {
                                    case "contact":
                                        qd.contact = Obj2Bool(xmlReader.ReadInnerXml().ToString());
                                        break;

                                    case "contactless":
                                        qd.contactless = Obj2Bool(xmlReader.ReadInnerXml());
                                        break;

                                    case "film":
                                        qd.film = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "mag":
                                        qd.mag = Obj2Bool(xmlReader.ReadInnerXml());
                                        break;

                                    case "mag_encoding_type":
                                        qd.magEncodingType = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "model":
                                        qd.model = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "port":
                                        qd.port = Obj2Int(xmlReader.ReadInnerXml());
                                        break;

                                    case "laminate_bottom":
                                        qd.laminateBot = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "laminate_top":
                                        qd.laminateTop = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "name":
                                        qd.queueName = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "ribbon":
                                        qd.ribbonDescr = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "sequence":
                                        qd.sequence = xmlReader.ReadInnerXml().ToString();
                                        break;

                                    case "sides":
                                        qd.sides = Obj2Int(xmlReader.ReadInnerXml());
                                        break;

                                    case "url":
                                        qd.url = xmlReader.ReadInnerXml().ToString();
                                        break;
                                }

                                break;

                            case XmlNodeType.EndElement:
                                // Here the element named queue is the record boundary, while in
                                // the printer and job replies a queue element is read as a field.
                                if (xmlReader.Name == "queue")
                                {
                                    list.Add(qd);
                                    QueueDetailClear(ref qd);
                                }
                                if (xmlReader.Name == "queues")
                                {
                                    exitDo = true;
                                }
                                break;
                        }

                        if (exitDo)
                        {
                            break;
                        }
                    }

                    // As in the other parsers, an empty result leaves the caller's array
                    // unchanged.
                    if (list.Count != 0)
                    {
                        queueDetail = new QUEUE_DETAIL[list.Count];
                        for (int i = 0; i < list.Count; i++)
                        {
                            qd = (QUEUE_DETAIL)list[i];
                            queueDetail[i].contact = qd.contact;
                            queueDetail[i].contactless = qd.contactless;
                            queueDetail[i].film = qd.film;
                            queueDetail[i].laminateBot = qd.laminateBot;
                            queueDetail[i].laminateTop = qd.laminateTop;
                            queueDetail[i].mag = qd.mag;
                            queueDetail[i].magEncodingType = qd.magEncodingType;
                            queueDetail[i].model = qd.model;
                            queueDetail[i].port = qd.port;
                            queueDetail[i].queueName = qd.queueName;
                            queueDetail[i].ribbonDescr = qd.ribbonDescr;
                            queueDetail[i].sequence = qd.sequence;
                            queueDetail[i].sides = qd.sides;
                            queueDetail[i].url = qd.url;
                            count++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw;
                }

                return count;
            }

            /// <summary>
            /// Puts each PRINTER_DETAIL field that BuildPrinterDetail writes back to false, 0 or an
            /// empty string, so each printer record starts empty.
            /// </summary>
            private void PrinterDetailClear(ref PRINTER_DETAIL printerDetail)
            {
                printerDetail.alarm = 0;
                printerDetail.cardsLaminated = 0;
                printerDetail.cardsPrinted = 0;
                printerDetail.contact = false;
                printerDetail.contactless = false;
                printerDetail.errorValue = 0;
                printerDetail.film = "";
                printerDetail.filmBottomTemp = 0;
                printerDetail.filmPanelsRemaining = 0;
                printerDetail.filmTopTemp = 0;
                printerDetail.groupName = "";
                printerDetail.ipAddr = "";
                printerDetail.jobsActive = 0;
                printerDetail.jobsComplete = 0;
                printerDetail.jobsTotal = 0;
                printerDetail.laminateBotPanelsRemaining = 0;
                printerDetail.laminateBottom = "";
                printerDetail.laminateTop = "";
                printerDetail.laminateTopPanelsRemaining = 0;
                printerDetail.mag = false;
                printerDetail.model = "";
                printerDetail.online = false;
                printerDetail.printerName = "";
                printerDetail.queueName = "";
                printerDetail.ribbonDescr = "";
                printerDetail.ribbonPanelsRemaining = 0;
                printerDetail.serialNumber = "";
                printerDetail.status = "";
            }

            /// <summary>
            /// Resets the QUEUE_DETAIL fields it names to false, 0 or empty; fields not assigned
            /// here are left as they were.
            /// </summary>
            private void QueueDetailClear(ref QUEUE_DETAIL queueDetail)
            {
                queueDetail.contact = false;
                queueDetail.contactless = false;
                queueDetail.film = "";
                queueDetail.mag = false;
                queueDetail.model = "";
                queueDetail.port = 0;
                queueDetail.queueName = "";
                queueDetail.ribbonDescr = "";
                queueDetail.sequence = "";
                queueDetail.sides = 0;
                queueDetail.url = "";
            }

            /// <summary>
            /// Turns a reply document into a RESPONSE by reading zxpf_resp/error_code,
            /// zxpf_resp/detail and the first zxpf_resp/job_ids/job_id. The error code is
            /// normalised: a code that parses to 0 is left as sent, any other number becomes the
            /// literal "ErrCode", and missing or non-integer text becomes "0". So error_code 12
            /// yields "ErrCode", and a reply without error_code yields "0". Callers compare errCode
            /// with "0".
            /// </summary>
            private RESPONSE Response(string respDoc)
            {
                RESPONSE resp = new RESPONSE();

                try
                {
                    // GetTemplateTagText parses the whole reply on each call and returns an empty
                    // string for a missing tag or a reply that does not parse, so an unparsable
                    // reply ends with errCode "0" and an empty detail.
                    resp.errCode = GetTemplateTagText(respDoc, "zxpf_resp/error_code");
                    resp.detail = GetTemplateTagText(respDoc, "zxpf_resp/detail");
                    resp.actionID = GetTemplateTagText(respDoc, "zxpf_resp/job_ids/job_id");

                    int nval;

                    // TryParse fails on empty text, non-numeric text and numbers outside the int
                    // range, and all of these take the else branch.
                    if (int.TryParse(resp.errCode, out nval))
                    {
                        if (nval != 0)
                        {
                            // The numeric value is dropped here; only the detail text is left to
                            // describe the failure.
                            resp.errCode = "ErrCode";
                        }
                    }
                    else
                    {
                        resp.errCode = "0";
                    }

                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException(ex.Message);
                }

                return resp;
            }

            /// <summary>
            /// Same normalisation as Response(string), but every job_id under zxpf_resp/job_ids
            /// goes into list instead of only the first going into actionID, which this overload
            /// does not assign.
            /// </summary>
            private RESPONSE Response(string respDoc, out ArrayList list)
            {
                RESPONSE resp = new RESPONSE();
                list = new ArrayList();

                try
                {
                    resp.errCode = GetTemplateTagText(respDoc, "zxpf_resp/error_code");
                    resp.detail = GetTemplateTagText(respDoc, "zxpf_resp/detail");

                    BuildTemplateTagList(respDoc, "zxpf_resp/job_ids/job_id", ref list);

                    int nval;

                    if (int.TryParse(resp.errCode, out nval))
                    {
                        if (nval != 0)
                        {
                            resp.errCode = "ErrCode";
                        }
                    }
                    else
                    {
                        resp.errCode = "0";
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException(ex.Message);
                }

                return resp;
            }

            /// <summary>
            /// Builds a data document for a template from a TEMPLATE_DETAIL array, in XML or CSV.
            /// For template "badge", hold true, name = "Ann" and a graphic field photo =
            /// "C:\p\ann.jpg", CSV gives "hold,template,name,photo\r\nyes,badge,Ann,ann". XML gives
            /// a declaration line, "&lt;data template='badge' hold='yes'&gt;", then
            /// "&lt;name&gt;Ann&lt;/name&gt;" and "&lt;photo&gt;ann&lt;/photo&gt;" on their own
            /// lines, then "&lt;/data&gt;". Any exception, the empty-array check included, is
            /// logged and rethrown as ArgumentException prefixed "SubmitJob: ".
            /// </summary>
            public string BuildDataDocument(string templateName, bool hold, DATA_FORMAT dataFormat, TEMPLATE_DETAIL[] detail)
            {
                string data = "";
                string field = "";
                string dataBuf = "";

                try
                {
                    // A null array throws NullReferenceException here instead, which the catch
                    // wraps the same way as the empty case.
                    if (detail.Length == 0)
                    {
                        throw new ArgumentException("No Template Data");
                    }

                    if (dataFormat == DATA_FORMAT.XML)
                    {
                        // The header declares utf-16, but Submit sends the text as UTF-8 bytes.
                        // Field names go in unescaped.
                        dataBuf = "<?xml version='1.0' encoding='utf-16'?>\r\n";
                        dataBuf += "<data template='" + templateName + "'";
                        if (hold)
                        {
                            dataBuf += " hold='yes'>";
                        }
                        else
                        {
                            dataBuf += ">";
                        }
                    }
                    else
                    {
                        // The CSV header row lists "hold" only when hold is true, then "template",
                        // then each field name in array order, so the value row below has to
                        // follow the same order.
                        if (hold)
                        {
                            dataBuf += "hold,";
                        }
                        dataBuf += "template";
                        for (int row = 0; row < detail.Length; row++)
                        {
                            dataBuf += "," + detail[row].field;
                        }
                    }
                    // Ends the CSV header row, or the line holding the opening data element in
                    // XML.
                    dataBuf += "\r\n";

                    // The CSV value row mirrors the header: "yes," when hold is true, then the
                    // template name, then each field's data after a comma.
                    if (dataFormat == DATA_FORMAT.CSV)
                    {
                        if (hold)
                        {
                            dataBuf += "yes,";
                        }

                        dataBuf += templateName;
                    }

                    for (int row = 0; row < detail.Length; row++)
                    {
                        field = detail[row].field;
                        data = detail[row].data;

                        // node holds the element name BuildTemplateDetailList recorded for this
                        // field; the example path "C:\p\ann.jpg" becomes "ann".
                        if (detail[row].node == "graphic")
                        {
                            // make base name only most printers do not like the full path name
                            data = Path.GetFileNameWithoutExtension(data);
                        }

                        if (dataFormat == DATA_FORMAT.XML)
                        {
                            dataBuf += "<" + field + ">";
                            // SecurityElement.Escape turns "<", ">", "&", double quotes and
                            // apostrophes into entities, so "A&B" is written as "A&amp;B".
                            dataBuf += System.Security.SecurityElement.Escape(data);
                            dataBuf += "</" + field + ">";
                            dataBuf += "\r\n";
                        }
                        else
                        {
                            // CSV values are written unquoted, so data must not contain commas or
                            // line breaks or it shifts the columns and rows.
                            dataBuf += "," + data;
                        }
                    }

                    if (dataFormat == DATA_FORMAT.XML)
                    {
                        dataBuf += "</data>";
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException("SubmitJob: " + ex.Message);
                }

                return dataBuf;
            }

            /// <summary>
            /// Scans template XML for text, barcode, track and graphic elements that carry a
            /// non-empty field attribute. Each one becomes a TEMPLATE_DETAIL holding that field
            /// name, the element name as node and empty data, ready for the caller to fill and pass
            /// to BuildDataDocument. Scanning stops at the end of the template element. Parse
            /// errors are logged and not rethrown, and detail is replaced only when the scan
            /// finished with at least one entry.
            /// </summary>
            public int BuildTemplateDetailList(string templateData, ref TEMPLATE_DETAIL[] detail)
            {
                TEMPLATE_DETAIL td = new TEMPLATE_DETAIL();
                ArrayList list = new ArrayList();

                bool exitDo = false;

                try
                {
                    string val;

                    XmlReader reader = XmlReader.Create(new StringReader(templateData));
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (reader.Name)
                                {
                                    case "text":
                                    case "barcode":
                                    case "track":
                                    case "graphic":
                                        // Elements of these four kinds without a field attribute
                                        // are skipped, so only data-bound elements appear in the
                                        // result.
                                        val = ReaderGetAttrib(reader, "field");
                                        if (!string.IsNullOrEmpty(val))
                                        {
                                            td.field = val;
                                            td.node = reader.Name;
                                            td.data = "";

                                            list.Add(td);
                                        }
                                        break;
                                }
                                break;

                            case XmlNodeType.EndElement:
                                if (reader.Name == "template")
                                {
                                    exitDo = true;
                                }
                                break;
                        }

                        if (exitDo)
                        {
                            break;
                        }
                    }

                    if (list.Count > 0)
                    {
                        detail = new TEMPLATE_DETAIL[list.Count];
                        for (int i = 0; i < list.Count; i++)
                        {
                            td = (TEMPLATE_DETAIL)list[i];
                            detail[i].data = td.data;
                            detail[i].field = td.field;
                            detail[i].node = td.node;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }

                if (list == null)
                {
                    return 0;
                }

                return list.Count;
            }

            /// <summary>
            /// Reads the template data into Xml data
            /// Locates the nodes at nodePath (e.g. zxpf_resp/templates/template)
            /// and adds the inner text of each node to the list
            /// Returns the list count
            /// </summary>
            public int BuildTemplateTagList(string templateData, string nodePath, ref ArrayList list)
            {
                XmlDocument doc = new XmlDocument();
                // With XmlResolver set to null, LoadXml does not fetch external DTDs or entities
                // the reply refers to.
                doc.XmlResolver = null;
                try
                {
                    doc.LoadXml(templateData);
                    XmlNodeList nodes = doc.SelectNodes(nodePath);
                    if (nodes != null)
                    {
                        foreach (XmlNode xn in nodes)
                        {
                            // Matches with empty inner text are skipped, so the count can be lower
                            // than the number of matching nodes; new entries go after whatever
                            // list already holds.
                            if (!string.IsNullOrEmpty(xn.InnerText))
                            {
                                list.Add(xn.InnerText);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A reply that does not parse, or a bad path, is only logged; the list keeps
                    // any entries it already had, and their count is returned.
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }
                finally
                {
                    doc = null;
                }

                if (list == null)
                {
                    return 0;
                }

                return list.Count;
            }

            /// <summary>
            /// Returns the named attribute of the first element called nodeName anywhere in the
            /// document, such as the name attribute of the first template element. Reading stops
            /// once that element is found, so XML errors after it do not matter. An absent element,
            /// or text that fails to parse before it, gives an empty string.
            /// </summary>
            public string GetTemplateAttribute(string templateData, string nodeName, string attribName)
            {
                XmlDocument doc = new XmlDocument();
                string ret = "";

                try
                {
                    XmlReader reader = XmlReader.Create(new StringReader(templateData));
                    // exitDo starts true and is set false once the element is found, so the loop
                    // condition reads "keep going while not found".
                    bool exitDo = true;
                    while (reader.Read() && exitDo != false)
                    {
                        XmlNodeType nType;

                        nType = reader.NodeType;
                        if (nType == XmlNodeType.Element)
                        {
                            if (reader.Name == nodeName)
                            {
                                ret = ReaderGetAttrib(reader, attribName);
                                exitDo = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    ret = "";
                }

                return ret;
            }

            /// <summary>
            /// Returns what GetTemplateAttribute gives for the template element's name attribute;
            /// with no template element that is an empty string.
            /// </summary>
            public string GetTemplateName(string templateData)
            {
                string Name = "";

                try
                {
                    Name = GetTemplateAttribute(templateData, "template", "name");
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    Name = "";
                }

                return Name;
            }

            /// <summary>
            /// Returns the inner text of the first node at the XPath nodePath, which joins the text
            /// of all its descendants. The result is an empty string when the text does not parse,
            /// the path matches nothing or the node has no text.
            /// </summary>
            public string GetTemplateTagText(string templateData, string nodePath)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                string str = string.Empty;

                try
                {
                    doc.LoadXml(templateData);
                    XmlNode nodes = doc.SelectSingleNode(nodePath);
                    if (nodes != null)
                    {
                        if (!string.IsNullOrEmpty(nodes.InnerText))
                        {
                            str = nodes.InnerText;
                        }
                    }

                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    str = string.Empty;
                }
                finally
                {
                    doc = null;
                }

                return str;
            }

            /// <summary>
            /// Loads an XML file and returns it re-serialised as a string. Only XmlException is
            /// handled, giving an empty string and a console message; a missing or unreadable file
            /// throws to the caller.
            /// </summary>
            private string GetXmlString(string filename)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                string buf = "";

                try
                {
                    doc.Load(filename);

                    // XmlTextWriter writes out the parsed document, so the result can differ in
                    // formatting from the file's own bytes.
                    StringWriter sWriter = new StringWriter();
                    XmlTextWriter xmlWriter = new XmlTextWriter(sWriter);
                    doc.WriteTo(xmlWriter);
                    buf = sWriter.ToString();
                }
                catch (XmlException ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    Console.WriteLine(ex.Message);
                }

                return buf;
            }

            private string ReaderGetAttrib(XmlReader reader, string attribName)
            {
                string ret = "";
                try
                {
                    // GetAttribute returns null for an absent attribute and that null passes
                    // through unchanged; BuildTemplateDetailList and StoreTemplateByFilename test
                    // the result with string.IsNullOrEmpty.
                    ret = Convert.ToString(reader.GetAttribute(attribName));
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    ret = "";
                }

                return ret;
            }

            /// <summary>
            /// Loads an image file with System.Drawing and converts it to bytes through
            /// ImageConverter; after logging, it returns null if loading or conversion fails.
            /// </summary>
            private byte[] FileImageToByteArray(string filename)
            {
                try
                {
                    // The second argument tells GDI+ to use colour management information embedded
                    // in the file.
                    System.Drawing.Image img = System.Drawing.Image.FromFile(filename, true);
                    System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();
                    return (byte[])converter.ConvertTo(img, typeof(byte[]));

                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    return null;
                }
            }

            /// <summary>
            /// Reads lines from a file.
            /// crlf - append crlf at the end of the line
            /// </summary>
            private string FileRead(string filename, bool crlf)
            {
                string buf = "";
                StreamReader sr = null;

                try
                {
                    string line;

                    sr = new StreamReader(filename);
                    // With crlf true each line, the last included, gets "\r\n". With crlf false
                    // the lines are joined with no separator, so "a\nb" becomes "ab". ReadLine
                    // splits on "\n", "\r" or "\r\n", so the file's own line endings are not kept.
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (crlf)
                        {
                            buf = buf + line + "\r\n";
                        }
                        else
                        {
                            buf += line;
                        }
                    }
                    sr.Close();
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    // A read failure throws away any text already read, and the method returns an
                    // empty string instead of throwing.
                    buf = "";
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                        sr = null;
                    }
                }
                return buf;
            }

            /// <summary>
            /// get template name from zpl file, name is embedded in zpl file
            /// </summary>
            private string GetZPLTemplateName(string filename)
            {
                string name = "";
                string buf = "";

                try
                {
                    // A missing file raises an ArgumentException, which the catch below logs and
                    // rethrows with the same message.
                    if (!System.IO.File.Exists(filename))
                    {
                        throw new ArgumentException("File [" + filename + "] does not exists");
                    }

                    using (StreamReader sr = new StreamReader(filename))
                    {
                        // Peek returns -1 at end of file, which ends the loop, so a file without
                        // the marker gives an empty name.
                        while (sr.Peek() >= 0)
                        {
                            buf = sr.ReadLine();
                            // Only the first line containing "^DFE:" is used. After the marker is
                            // removed, the name is the text before the next "^" less its last four
                            // characters: for "^DFE:ABCDEFGH^Q" the rest is "ABCDEFGH^Q", the
                            // first "^" is at index 8, and the name is "ABCD". If the next "^" is
                            // missing or fewer than four characters in, Substring throws and the
                            // catch reports it.
                            if (buf.Contains("^DFE:"))
                            {
                                buf = buf.Replace("^DFE:", "");
                                name = buf.Substring(0, buf.IndexOf("^", 0) - 4);
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    name = "";
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException(ex.Message);
                }

                return name;
            }

            private bool IsIPAddr(string arg)
            {
                string pattern = @"^\b((25[0-5]|2[0-4]\d|[01]\d\d|\d?\d)\.){3}(25[0-5]|2[0-4]\d|[01]\d\d|\d?\d)\b$";

                if (Regex.IsMatch(arg, pattern))
                {
                    return true;
                }

                return false;
            }

            //
            // UTILITY METHODS
            //
            private string Obj2DateStr(object obj)
            {
                string ret = string.Empty;
                try
                {
                    // Parses with Convert.ToDateTime under the current culture and formats as
                    // month/day/year followed by hh:mm:ss, where hh is the hour on a 12-hour
                    // clock; text that does not parse, an empty element included, gives an empty
                    // string.
                    ret = Convert.ToDateTime(obj).ToString("MM/dd/yyyy hh:mm:ss");
                }
                catch
                {
                    ret = string.Empty;
                }

                return ret;

            }

            private bool Obj2Bool(object obj)
            {
                bool ret = false;
                try
                {
                    string value = obj.ToString();
                    // A null obj throws on ToString and is caught, so it also gives false.
                    if (value == "true")
                    {
                        ret = true;
                    }
                }
                catch
                {

                }
                return ret;
            }

            private decimal Obj2Decimal(object obj)
            {
                decimal val = 0;

                try
                {
                    // On a string, Convert.ToDecimal uses the current culture, so the decimal
                    // separator it expects depends on the machine; any failure gives 0.
                    val = Convert.ToDecimal(obj);
                }
                catch
                {
                    val = 0;
                }

                return val;
            }

            private int Obj2Int(object obj)
            {
                int val = 0;

                try
                {
                    // Non-numeric text, an empty string, decimals such as "1.5" and values outside
                    // the int range all throw in Convert.ToInt32 and give 0, so callers cannot
                    // tell a real 0 from a failure.
                    val = Convert.ToInt32(obj);
                }
                catch
                {
                    val = 0;
                }

                return val;
            }

            /// <summary>
            /// Sends data to the printer and waits a response
            /// </summary>
            public string Send(string cmd)
            {
                SocketClass sock = null;
                UTF8Encoding encoding = null;

                byte[] resp = null;
                int status;
                string respDoc;

                try
                {
                    // A new socket is made for each call and closed after the reply, so no
                    // connection state carries from one request to the next.
                    sock = new SocketClass();
                    sock.SocketSetByServer(_ipAddr, _queuePort);

                    encoding = new UTF8Encoding();

                    // The command is sent as UTF-8, the encoding whose byte count Submit and
                    // StoreTemplate write in their length fields.
                    byte[] buf = encoding.GetBytes(cmd);

                    sock.Send(buf);
                    resp = sock.Response(out status);
                    sock.SocketClose();

                    // The reply is decoded with Encoding.Default, the platform's default encoding,
                    // while the byte[] overload below decodes as ASCII.
                    respDoc = System.Text.Encoding.Default.GetString(resp);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    // Every failure, from connecting to decoding, reaches the caller as an
                    // ArgumentException whose message starts "SendCommand: " followed by the inner
                    // message; the inner exception itself is not attached.
                    throw new ArgumentException("SendCommand: " + ex.Message);
                }
                finally
                {
                    sock = null;
                    encoding = null;
                }

                return respDoc;
            }

            /// <summary>
            /// Sends data to the prtinter and waits a response
            /// The Response is binary data
            /// </summary>
            public byte[] SendRespByte(string cmd)
            {
                SocketClass sock = null;
                byte[] data = null;

                try
                {
                    sock = new SocketClass();
                    sock.SocketSetByServer(_ipAddr, _queuePort);
                    // This form encodes the command as ASCII, unlike Send(string), so non-ASCII
                    // characters in an image name are sent as "?".
                    sock.Send(System.Text.Encoding.ASCII.GetBytes(cmd));
                    int status;
                    // The reply bytes are returned without decoding so binary image data arrives
                    // unchanged.
                    data = sock.Response(out status);
                    sock.SocketClose();
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException("SendCommand: " + ex.Message);
                }
                finally
                {
                    sock = null;
                }

                return data;
            }

            /// <summary>
            /// Sends data to the printer and waits a response
            /// </summary>
            public string Send(byte[] bufIn)
            {
                SocketClass sock = null;
                byte[] ret = null;

                try
                {
                    sock = new SocketClass();
                    sock.SocketSetByServer(_ipAddr, _queuePort);
                    sock.Send(bufIn);
                    int status;
                    ret = sock.Response(out status);
                    sock.SocketClose();

                    // ASCII decoding maps each byte above 127 to "?", so this reply is read as
                    // plain ASCII text before Response parses it.
                    return System.Text.Encoding.ASCII.GetString(ret);
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException("SendCommand: " + ex.Message);
                }
                finally
                {
                    sock = null;
                }
            }
        }

        /// <summary>
        /// Submits card print jobs through BLLPrinterOps for the queue at
        /// "&lt;ipAddr&gt;:&lt;port&gt;" and keeps the returned action IDs in JobList. Each
        /// operation opens its own BLLPrinterOps or BLLJob in a using block, so no printer session
        /// lasts between calls. Print adds each new action ID to the list, while IsJobComplete and
        /// GetJobState query one ID at a time.
        /// </summary>
        public class Job
        {
            /// <summary>
            /// Passed unchanged to each BLLPrinterOps created by this class.
            /// </summary>
            private float _timeout;
            private int _queuePort;
            private string _ipAddr;
            /// <summary>
            /// Returns the live list, not a copy, so changes made by the caller and by AddToJobList
            /// or DeleteFromJobList all act on the same list.
            /// </summary>
            public ArrayList JobList
            {
                get { return _jobList; }
            }
            private ArrayList _jobList = new ArrayList();
            private string _model;
            private string _queueAddr;

            public Job(string ipAddr, int queuePort, float timeout)
            {
                InitLogger.Init();

                _ipAddr = ipAddr;
                _queuePort = queuePort;
                _timeout = timeout;

                // Address and port joined with a colon; for address A and port 8000 this gives
                // "A:8000", the form handed to BLLPrinterOps.
                _queueAddr = ipAddr + ":" + queuePort.ToString();
                // The model string is fixed here and passed to each BLLPrinterOps;
                // GetQueueCardList also branches on it.
                _model = "zxp_series_8";
            }

            /// <summary>
            /// Action IDs are stored boxed in an ArrayList, and the same ID can be added more than
            /// once.
            /// </summary>
            public void AddToJobList(int actionID)
            {
                try
                {
                    _jobList.Add(actionID);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            public void DeleteFromJobList(int actionID)
            {
                try
                {
                    // ArrayList.Remove drops only the first entry equal to actionID and does
                    // nothing if there is none.
                    _jobList.Remove(actionID);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Reads the job record through BLLJob and sets flags from its dates, tested in order:
            /// a complete date wins over a delete date, which wins over a start date. A deleted job
            /// is reported with both completed and deleted set. With none of the three dates the
            /// flags stay as a new JOB_STATE has them. Errors are logged, and the state built so
            /// far is returned without throwing.
            /// </summary>
            public JOB_STATE GetJobState(int actionID)
            {
                JOB_STATE state = new JOB_STATE();
                try
                {
                    JOB_REC jobRec = new JOB_REC();
                    using (BLLJob job = new BLLJob())
                    {
                        job.GetJobRec(actionID, ref jobRec);
                    }

                    state.actionID = actionID;
                    if (!string.IsNullOrEmpty(jobRec.completeDate))
                    {
                        state.active = false;
                        state.completed = true;
                        state.deleted = false;
                        state.pending = false;
                    }
                    else if (!string.IsNullOrEmpty(jobRec.deleteDate))
                    {
                        state.active = false;
                        state.completed = true;
                        state.deleted = true;
                        state.pending = false;
                    }
                    else if (!string.IsNullOrEmpty(jobRec.startDate))
                    {
                        state.active = true;
                        state.completed = false;
                        state.deleted = false;
                        state.pending = false;
                    }

                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }

                return state;
            }

            /// <summary>
            /// Print a Card
            /// </summary>
            public int Print(string cardType, byte[] bmpFront, byte[] bmpBack, bool mag, string track1, string track2, string track3)
            {
                int actionID = 0;

                try
                {
                    // The call used depends on mag and on which images are given; in each branch
                    // the returned action ID is added to JobList and returned.
                    using (BLLPrinterOps ops = new BLLPrinterOps(_queueAddr, _model, _timeout))
                    {
                        if (mag)
                        {
                            if (bmpBack != null)
                            {
                                // Mag with a back image: the front is printed with
                                // PRINT_TYPE.Color, the back with PRINT_TYPE.MonoK, and the three
                                // tracks are encoded as well.
                                ops.PrintWithMag(1, cardType, PRINT_TYPE.Color, bmpFront, PRINT_TYPE.MonoK, bmpBack, track1, track2, track3, out actionID);
                            }
                            else
                            {
                                if (bmpFront != null)
                                {
                                    ops.PrintWithMag(1, cardType, PRINT_TYPE.Color, bmpFront, track1, track2, track3, out actionID);
                                }
                                else
                                {
                                    // Mag with no images: only the tracks are sent, through
                                    // MagDataOnly.
                                    ops.MagDataOnly(track1, track2, track3, out actionID);
                                }
                            }
                            AddToJobList(actionID);
                        }
                        else
                        {
                            if (bmpBack != null)
                            {
                                // Without mag, the same colour-front and MonoK-back split is used
                                // when a back image is given; otherwise only the front is printed.
                                ops.Print(1, cardType, PRINT_TYPE.Color, bmpFront, PRINT_TYPE.MonoK, bmpBack, out actionID);
                            }
                            else
                            {
                                ops.Print(1, cardType, PRINT_TYPE.Color, bmpFront, out actionID);
                            }

                            AddToJobList(actionID);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Nothing is logged here; the exception is rethrown as is.
                    throw ex;
                }
                return actionID;
            }

            /// <summary>
            /// Returns true once the job's printing status contains "done". An action ID of 0
            /// returns false without contacting the printer. A printer error other than 0 or 4016,
            /// or a nonzero job error code, is thrown, and each failure is rethrown as an
            /// ArgumentException prefixed "Waiting For Job To Complete Failed : ".
            /// </summary>
            public bool IsJobComplete(int actionID)
            {
                PRINTER_STATUS printerStatus = new PRINTER_STATUS();
                JOB_STATUS jobStatus = new JOB_STATUS();
                bool jobComplete = false;

                try
                {
                    if (actionID == 0)
                    {
                        return false;
                    }

                    using (BLLPrinterOps ops = new BLLPrinterOps(_queueAddr, _model, _timeout))
                    {
                        ops.GetPrinterStatus(out printerStatus);
                        // Printer status values 0 and 4016 let the check go on; any other value
                        // stops it, and the message carries the value and the text from
                        // GetStatusMessageString.
                        if ((printerStatus.error != 0) && (printerStatus.error != 4016))
                        {
                            throw new ArgumentException("Printer Status Error: " + printerStatus.error.ToString() + " - " + ops.GetStatusMessageString(printerStatus.error));
                        }

                        // The job status is read with the same BLLPrinterOps instance, inside the
                        // same using block as the printer status.
                        ops.GetJobStatus(actionID, out jobStatus);
                    }

                    if (jobStatus.errorCode != 0)
                    {
                        throw new ArgumentException("Job Status Error: " + jobStatus.errorCode.ToString());
                    }

                    // Contains matches "done" anywhere in the text, so any status containing that
                    // word counts as complete.
                    if (jobStatus.printingStatus.Contains("done"))
                    {
                        jobComplete = true;
                    }
                }
                catch (Exception ex)
                {
                    throw new ArgumentException("Waiting For Job To Complete Failed : " + ex.Message);
                }

                return jobComplete;
            }

            /// <summary>
            /// Fills cardTypeList with card type names and returns their count. The list is created
            /// before anything else, so the caller gets an empty list rather than null when the
            /// lookup returns nothing.
            /// </summary>
            public int GetQueueCardList(out ArrayList cardTypeList)
            {
                cardTypeList = new ArrayList();

                try
                {
                    // When _model contains the character "3", a fixed list of three types is used;
                    // otherwise the types come from GetCardTypes and each is stored as a string.
                    if (!_model.Contains("3"))
                    {
                        ArrayList list = null;
                        using (BLLPrinterOps ops = new BLLPrinterOps(_queueAddr, _model, _timeout))
                        {
                            list = ops.GetCardTypes();
                        }

                        if (list != null)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                cardTypeList.Add(list[i].ToString());
                            }
                        }
                    }
                    else
                    {
                        cardTypeList.Add("PVC");
                        cardTypeList.Add("HICO");
                        cardTypeList.Add("LOCO");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return cardTypeList.Count;
            }
        }

        /// <summary>
        /// Helper for reading one attribute from XML text, with the same search as
        /// Interface.GetTemplateAttribute but its own ReaderGetAttrib.
        /// </summary>
        public class XML
        {
            public XML()
            {
                InitLogger.Init();
            }

            /// <summary>
            /// Returns the named attribute of the first element called nodeName and stops reading
            /// once it is found; an absent element, or XML that fails before it, gives an empty
            /// string.
            /// </summary>
            public string AttributeGet(string xmlData, string nodeName, string attribName)
            {
                XmlDocument doc = new XmlDocument();
                string ret = "";

                try
                {
                    XmlReader reader = XmlReader.Create(new StringReader(xmlData));
                    bool exitDo = true;
                    while (reader.Read() && exitDo != false)
                    {
                        XmlNodeType nType;

                        nType = reader.NodeType;
                        if (nType == XmlNodeType.Element)
                        {
                            if (reader.Name == nodeName)
                            {
                                ret = ReaderGetAttrib(reader, attribName);
                                exitDo = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    ret = "";
                }

                return ret;
            }

            private string ReaderGetAttrib(XmlReader reader, string attribName)
            {
                string ret = "";
                try
                {
                    // Calling ToString on the null returned for a missing attribute throws, and
                    // the catch turns that into an empty string, so this version returns an empty
                    // string rather than null.
                    ret = reader.GetAttribute(attribName).ToString();
                }
                catch
                {
                    ret = "";
                }

                return ret;
            }
        }

        /// <summary>
        /// Initialises the logger on construction and holds a private reader for a template name
        /// embedded in a ZPL file.
        /// </summary>
        public class ZPL
        {
            public ZPL()
            {
                InitLogger.Init();
            }

            /// <summary>
            /// get template name from zpl file, name is embedded in zpl file
            /// </summary>
            private string GetZPLTemplateName(string filename)
            {
                string name = "";
                string buf = "";

                try
                {
                    if (!System.IO.File.Exists(filename))
                    {
                        throw new ArgumentException("File [" + filename + "] does not exists");
                    }

                    using (StreamReader sr = new StreamReader(filename))
                    {
                        while (sr.Peek() >= 0)
                        {
                            buf = sr.ReadLine();
                            if (buf.Contains("^DFE:"))
                            {
                                buf = buf.Replace("^DFE:", "");
                                // Same rule as Interface.GetZPLTemplateName: the name is the text
                                // before the next "^" less its last four characters, and text that
                                // is too short or has no later "^" throws.
                                name = buf.Substring(0, buf.IndexOf("^", 0) - 4);
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    name = "";
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    throw new ArgumentException(ex.Message);
                }

                return name;
            }
        }
    }
}
