// Stand-in for a card printer on the network, one process per printer address:
//   mono PrinterDevice.exe <loopback address> [ribbon code]   (2: YMCKO, the default; 16: KDO)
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
            int ribbon = 2;
            if (args.Length < 1 || args.Length > 2 || !IPAddress.TryParse(args[0], out address) || !IPAddress.IsLoopback(address) ||
                (args.Length == 2 && !int.TryParse(args[1], out ribbon)))
            {
                Console.Error.WriteLine("usage: PrinterDevice <loopback address> [ribbon code]   (for example 127.0.0.2)");
                return 2;
            }

            new Device(address) { RibbonType = ribbon }.Start();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
