// Stand-in for a card printer on the network, one process per printer address:
//   mono PrinterDevice.exe <loopback address>
// It listens on TCP 9100 (Series 3 command channel and ZPL) and HTTP 80 (network module pages),
// keeps its status, counters and the cards it received, and prints what arrives to the console.
using System;
using System.Net;
using System.Threading;

namespace PrinterDevice
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            IPAddress address;
            if (args.Length != 1 || !IPAddress.TryParse(args[0], out address) || !IPAddress.IsLoopback(address))
            {
                Console.Error.WriteLine("usage: PrinterDevice <loopback address>   (for example 127.0.0.2)");
                return 2;
            }

            new Device(address).Start();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
