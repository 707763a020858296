// Part of the printer device stand-in (stubs/PrinterDevice): the printer's state, counters and console log.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PrinterDevice
{
    /// <summary>
    /// The printer: its state is shared by all connections and guarded by Sync. Each connection
    /// to 9100 is served on its own thread; the first byte chooses the channel (ESC: Series 3,
    /// anything else: ZPL).
    /// </summary>
    internal partial class Device
    {
        public readonly object Sync = new object();
        public readonly IPAddress Address;
        public int CardsPrinted;

        public Device(IPAddress address)
        {
            Address = address;
        }

        public void Log(string line)
        {
            lock (Console.Out)
                Console.WriteLine("{0:HH:mm:ss.fff} {1} {2}", DateTime.Now, Address, line);
        }

        public void Start()
        {
            listen(9100, serveRaw);
            listen(80, serveHttp);
            Log("ready: 9100 (Series 3 / ZPL), 80 (HTTP)");
        }

        private void listen(int port, Action<TcpClient> serve)
        {
            TcpListener listener = new TcpListener(Address, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        try
                        {
                            using (client)
                                serve(client);
                        }
                        catch (Exception ex)
                        {
                            Log("connection ended: " + ex.Message);
                        }
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void serveRaw(TcpClient client)
        {
            Stream stream = client.GetStream();
            byte[] first = new byte[4096];
            int count = stream.Read(first, 0, first.Length);
            if (count <= 0)
                return;
            if (first[0] == 0x1B)
                serveSeries3(stream, first, count);
            else
                ZplChannel.Serve(stream, first, count, this);
        }
    }
}
