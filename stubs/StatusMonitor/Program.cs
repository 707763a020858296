// Stand-in for the Print Status Monitor service (a Windows service that polls printers by SNMP).
// It serves only the named pipe VELNOVOStatusPipe that BLLStatusMonitor talks to: one request line
// per connection, one reply line. It keeps the settings it is sent and polls nothing, so an SNMP
// get is answered with an error. Start: mono StatusMonitor.exe (Ctrl+C stops it).
using System;
using System.IO;
using System.IO.Pipes;

namespace StatusMonitor
{
    internal static class Program
    {
        private static int _pollInterval, _snmpTimeout, _snmpRetries;

        private static void Main()
        {
            Console.WriteLine("StatusMonitor: listening on pipe VELNOVOStatusPipe");
            // The next instance is made before the connected one closes, so the pipe keeps
            // listening between requests.
            NamedPipeServerStream pipe = newPipe();
            while (true)
            {
                pipe.WaitForConnection();
                NamedPipeServerStream next = newPipe();
                try
                {
                    var reader = new StreamReader(pipe);
                    var writer = new StreamWriter(pipe) { AutoFlush = true };
                    string request = reader.ReadLine();
                    string reply = Answer(request);
                    Console.WriteLine("StatusMonitor: {0} -> {1}", request, reply);
                    writer.WriteLine(reply);
                }
                catch (IOException ex)
                {
                    Console.WriteLine("StatusMonitor: {0}", ex.Message);
                }
                pipe.Dispose();
                pipe = next;
            }
        }

        private static NamedPipeServerStream newPipe()
        {
            return new NamedPipeServerStream("VELNOVOStatusPipe", PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
        }

        // Requests: pollinterval:<n>, snmptimeout:<n>, snmpretries:<n>, snmpget:<printer>:<oid>.
        private static string Answer(string request)
        {
            if (request == null)
                return "Null";
            int colon = request.IndexOf(':');
            string command = colon < 0 ? request : request.Substring(0, colon);
            string arg = colon < 0 ? string.Empty : request.Substring(colon + 1);
            int value;
            switch (command)
            {
                case "pollinterval":
                case "snmptimeout":
                case "snmpretries":
                    if (!int.TryParse(arg, out value))
                        return "Invalid value";
                    if (command == "pollinterval") _pollInterval = value;
                    else if (command == "snmptimeout") _snmpTimeout = value;
                    else _snmpRetries = value;
                    Console.WriteLine("StatusMonitor: pollinterval={0} snmptimeout={1} snmpretries={2}",
                        _pollInterval, _snmpTimeout, _snmpRetries);
                    return "Success";
                case "snmpget":
                    return "SNMP error: this stand-in polls no printers";
                default:
                    return "Unknown command";
            }
        }
    }
}
