// Part of the printer device stand-in (stubs/PrinterDevice): the Series 3 web pages served on HTTP port 80.
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace PrinterDevice
{
    /// <summary>
    /// The network module's web pages the Series 3 driver reads: firmware (/en/mnt/), address,
    /// mask and gateway (/en/status/sysstat.htm), MAC (/en/mnt/sysinfo.htm), and its restart
    /// (/en/mnt/reset.htm). Headers and body go out in one write, as a device sends them.
    /// </summary>
    internal partial class Device
    {
        private void serveHttp(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string request = reader.ReadLine() ?? string.Empty;
            for (string line = request; !string.IsNullOrEmpty(line); line = reader.ReadLine()) { }
            string[] f = request.Split(' ');
            string path = f.Length > 1 ? f[1] : string.Empty;
            Log("HTTP " + request);

            byte[] a = Address.GetAddressBytes();
            string body = null;
            switch (path)
            {
                case "/en/mnt/":
                    body = "<table><tr><td>Firmware Version</td><td>2.1.0</td></tr></table>";
                    break;
                case "/en/status/sysstat.htm":
                    body = string.Format("<script>devs[1][1]=\"{0}\";\ndevs[2][1]=\"255.0.0.0\";\ndevs[3][1]=\"{1}.0.0.1\";</script>", Address, a[0]);
                    break;
                case "/en/mnt/sysinfo.htm":
                    body = string.Format("<table><tr><td>MAC Address</td><td>02:00:{0:X2}:{1:X2}:{2:X2}:{3:X2}</td></tr></table>", a[0], a[1], a[2], a[3]);
                    break;
                case "/en/mnt/reset.htm":
                    body = "<p>Network module restarted</p>";
                    Log("network module restarted");
                    break;
            }

            byte[] content = Encoding.ASCII.GetBytes(body ?? "<p>Not Found</p>");
            byte[] head = Encoding.ASCII.GetBytes(string.Format(
                "HTTP/1.1 {0}\r\nContent-Type: text/html\r\nContent-Length: {1}\r\nAccept-Ranges: bytes\r\nConnection: close\r\n\r\n",
                body == null ? "404 Not Found" : "200 OK", content.Length));
            byte[] reply = new byte[head.Length + content.Length];
            head.CopyTo(reply, 0);
            content.CopyTo(reply, head.Length);
            stream.Write(reply, 0, reply.Length);
        }
    }
}
