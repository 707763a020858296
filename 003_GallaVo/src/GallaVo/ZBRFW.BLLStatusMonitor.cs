/*
 * Controls a print status monitor Windows service and sends it settings over a named pipe. Start,
 * Stop, Pause and Continue read the monitor's state with ServiceController, then send a custom
 * command code to a separate controller service, then wait up to 500 ms for the expected state.
 * The Set methods and GetSNMPRequest each open the pipe on the same machine, write one text line
 * of the form name:value and read one line back. These methods catch their own exceptions, log
 * them and return false, so callers see only the bool result.
 */
using System;
using System.ServiceProcess;
using System.IO.Pipes;

using GallaVo.ObroRio;

namespace GallaVo
{
    public partial class ZBRFW
    {
        //---------------------------------------------------------------
        public class BLLStatusMonitor
        {
            /// <summary>
            /// _srvcName is the monitor whose status is read and waited on. _srvcCntrl is the
            /// service that receives the custom command codes.
            /// </summary>
            private string _srvcName = "Print Status Monitor";
            private string _srvcCntrl = "Print Manager Service Controller";
            /// <summary>
            /// An empty server name means the local machine (see machineName); Continue and
            /// GetStatus refuse it outright.
            /// </summary>
            private string _srvrName = String.Empty;
            //---------------------------------------------------------------
            public BLLStatusMonitor()
            {
                // Initialises the logger first, because every public method logs its failures.
                InitLogger.Init();
            }
            //---------------------------------------------------------------
            public string ServerName
            {
                get { return _srvrName; }
                set { _srvrName = value; }
            }
            /// <summary>
            /// The server name for ServiceController and the pipe, which refuse an empty name:
            /// "." (the local machine) when none is set.
            /// </summary>
            private string machineName
            {
                get { return String.IsNullOrEmpty(_srvrName) ? "." : _srvrName; }
            }
            //---------------------------------------------------------------
            public bool Start()
            {
                bool success = true;

                try
                {
                    // Only a Stopped monitor gets the start command. In any other state, including
                    // Paused or a pending state, Start returns true without sending anything.
                    using (ServiceController sc = new ServiceController(_srvcName, machineName))
                    {
                        ServiceControllerStatus status = sc.Status;
                        if (status == ServiceControllerStatus.Stopped)
                        {
                            //start Monitor service
                            using (ServiceController pmSvcCntrl
                                = new ServiceController(_srvcCntrl))
                            {
                                // The controller is opened without a machine name, so the command
                                // goes to the local machine's controller even when ServerName
                                // names another host.
                                pmSvcCntrl.ExecuteCommand((Int32)ShellCodes.StartMoniter);
                            }
                            // The monitor has 500 ms to report Running. A timeout inside wait
                            // becomes false here, not an exception.
                            success = wait(500, ServiceControllerStatus.Running);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    success = false;
                }

                return success;
            }
            //---------------------------------------------------------------
            public bool Stop()
            {
                bool success = true;

                try
                {
                    using (ServiceController sc = new ServiceController(_srvcName, machineName))
                    {
                        ServiceControllerStatus status = sc.Status;
                        // Running and Paused services get the stop command. A Stopped or pending
                        // service returns true with nothing sent.
                        if (status == ServiceControllerStatus.Running || status == ServiceControllerStatus.Paused)
                        {
                            //stop Monitor service
                            using (ServiceController pmSvcCntrl
                                = new ServiceController(_srvcCntrl))
                            {
                                pmSvcCntrl.ExecuteCommand((Int32)ShellCodes.StopMonitor);
                            }
                            success = wait(500, ServiceControllerStatus.Stopped);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    success = false;
                }

                return success;
            }
            //---------------------------------------------------------------
            public bool Pause()
            {
                bool success = true;

                try
                {
                    ServiceControllerStatus status;
                    using (ServiceController sc = new ServiceController(_srvcName, machineName))
                    {
                        // The status is read and the controller closed before any command is sent.
                        // Start and Stop, by contrast, act while their controller is still open.
                        status = sc.Status;
                    }
                    // Any state except Stopped gets the pause command, Paused included. A stopped
                    // service returns false here, whereas Stop returns true for it.
                    if (status != ServiceControllerStatus.Stopped)
                    {
                        //pause Monitor service
                        using (ServiceController pmSvcCntrl
                            = new ServiceController(_srvcCntrl))
                        {
                            pmSvcCntrl.ExecuteCommand((Int32)ShellCodes.PauseMonitor);
                        }
                        success = wait(500, ServiceControllerStatus.Paused);
                    }
                    else
                    {
                        success = false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    success = false;
                }

                return success;
            }
            //---------------------------------------------------------------
            public bool Continue()
            {
                bool success = true;

                try
                {
                    if (String.IsNullOrEmpty(_srvrName))
                    {
                        throw new ArgumentException("Invalid server name");
                    }

                    ServiceControllerStatus status;
                    // Unlike the other control methods, this one uses _srvrName directly, since
                    // the check above has already ruled out an empty name.
                    using (ServiceController sc = new ServiceController(_srvcName, _srvrName))
                    {
                        status = sc.Status;
                    }
                    if (status != ServiceControllerStatus.Stopped)
                    {
                        //continue Monitor service
                        using (ServiceController pmSvcCntrl
                            = new ServiceController(_srvcCntrl))
                        {
                            pmSvcCntrl.ExecuteCommand((Int32)ShellCodes.ContinueMonitor);
                        }
                        // Success means the monitor reaches Running within 500 ms. A monitor that
                        // was already Running passes at once.
                        success = wait(500, ServiceControllerStatus.Running);
                    }
                    else
                    {
                        success = false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                    success = false;
                }

                return success;
            }
            //---------------------------------------------------------------
            public bool GetStatus(out string status)
            {
                bool success = false;
                status = String.Empty;

                try
                {
                    if (String.IsNullOrEmpty(_srvrName))
                    {
                        throw new ArgumentException("Invalid server name");
                    }
                    //query Monitor service control
                    using (ServiceController sc = new ServiceController(_srvcName, _srvrName))
                    {
                        // The status value becomes its enum name; Running gives "Running". If the
                        // lookup throws, status stays empty and false is returned.
                        status = Enum.GetName(typeof(ServiceControllerStatus), sc.Status);
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    success = false;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }

                return success;
            }
            //---------------------------------------------------------------
            public bool SetPollInterval(int interval)
            {
                bool success = true;

                try
                {
                    // Wait for connection to the pipe
                    using (var pipeClient = new NamedPipeClientStream(
                        machineName, @"VELNOVOStatusPipe", PipeDirection.InOut))
                    {
                        // Connect throws TimeoutException if no server answers within 2000 ms. The
                        // catch below turns that into false.
                        pipeClient.Connect(2000); // wait 2 seconds for connection

                        // send server command to set polling interval variable
                        using (var sw = new System.IO.StreamWriter(pipeClient))
                        {
                            // AutoFlush sends the line as soon as WriteLine returns, so the server
                            // has the command before the client blocks in ReadLine waiting for the
                            // reply.
                            sw.AutoFlush = true;
                            // For an interval of 30 the line sent is "pollinterval:30".
                            sw.WriteLine(String.Format("pollinterval:{0}", interval));
                            // The reader leaves the pipe open, so the writer's dispose can still
                            // flush before it closes the pipe.
                            using (var sr = new System.IO.StreamReader(pipeClient, System.Text.Encoding.UTF8, true, 1024, true))
                            {
                                // ReadLine returns null if the server closes without replying.
                                // Null is not "Success", so that case also logs and returns false.
                                string response = sr.ReadLine(); //"Success" expected
                                if (response != "Success")
                                {
                                    Logger.WriteToLog(
                                        String.Format("BLLStatusMonitor:SetPollInterval - response:{0}", response), 
                                        Logger.LogLevel.Debug);
                                    success = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    success = false;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }

                return success;
            }
            //---------------------------------------------------------------
            public bool SetTimeout(int timeout)
            {
                bool success = true;

                try
                {
                    // Wait for connection to the pipe
                    using (var pipeClient = new NamedPipeClientStream(
                        machineName, @"VELNOVOStatusPipe", PipeDirection.InOut))
                    {
                        pipeClient.Connect(2000); // wait 2 seconds for connection

                        // send server command to set time out variable
                        using (var sw = new System.IO.StreamWriter(pipeClient))
                        {
                            sw.AutoFlush = true;
                            // Same exchange as SetPollInterval. A timeout of 3 is sent as
                            // "snmptimeout:3", and only a "Success" reply gives true.
                            sw.WriteLine(String.Format("snmptimeout:{0}", timeout));
                            using (var sr = new System.IO.StreamReader(pipeClient, System.Text.Encoding.UTF8, true, 1024, true))
                            {
                                string response = sr.ReadLine(); //"Success" expected
                                if (response != "Success")
                                {
                                    Logger.WriteToLog(
                                        String.Format("BLLStatusMonitor:SetTimeout - response:{0}", response),
                                        Logger.LogLevel.Debug);
                                    success = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    success = false;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }

                return success;
            }
            //---------------------------------------------------------------
            public bool SetRetries(int retries)
            {
                bool success = true;

                try
                {
                    // Wait for connection to the pipe
                    using (var pipeClient = new NamedPipeClientStream(
                        machineName, @"VELNOVOStatusPipe", PipeDirection.InOut))
                    {
                        pipeClient.Connect(2000); // wait 2 seconds for connection

                        // send server command to set retries variable
                        using (var sw = new System.IO.StreamWriter(pipeClient))
                        {
                            sw.AutoFlush = true;
                            // Same exchange again. A retries value of 2 is sent as
                            // "snmpretries:2".
                            sw.WriteLine(String.Format("snmpretries:{0}", retries));
                            using (var sr = new System.IO.StreamReader(pipeClient, System.Text.Encoding.UTF8, true, 1024, true))
                            {
                                string response = sr.ReadLine(); //"Success" expected
                                if (response != "Success")
                                {
                                    Logger.WriteToLog(
                                        String.Format("BLLStatusMonitor:SetRetries - response:{0}", response),
                                        Logger.LogLevel.Debug);
                                    success = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    success = false;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }
                
                return success;
            }
            //-------------------------------------------------------------------------
            public bool GetSNMPRequest(string printerAlias, string oid, out string value)
            {
                bool success = true;
                value = String.Empty;

                try
                {
                    // Wait for connection to the pipe
                    using (var pipeClient = new NamedPipeClientStream(
                        machineName, @"VELNOVOStatusPipe", PipeDirection.InOut))
                    {
                        pipeClient.Connect(2000); // wait 2 seconds for connection

                        // send server command to perform SNMP get from printer alias using OID
                        using (var sw = new System.IO.StreamWriter(pipeClient))
                        {
                            sw.AutoFlush = true;
                            // The alias and OID are joined with colons. Alias P1 with OID 1.2.3
                            // gives "snmpget:P1:1.2.3".
                            sw.WriteLine(String.Format("snmpget:{0}:{1}", printerAlias, oid)); 
                            using (var sr = new System.IO.StreamReader(pipeClient, System.Text.Encoding.UTF8, true, 1024, true))
                            {
                                string response = sr.ReadLine();
                                //on error, variable is overwritted with error code                                
                                if (response == "Null" || response.Contains("SNMP")) 
                                {
                                    Logger.WriteToLog(
                                        String.Format("BLLStatusMonitor:GetSNMPRequest - response:{0}", response),
                                        Logger.LogLevel.Debug);                                   
                                    success = false;
                                }
                                else
                                {
                                    value = response;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    success = false;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }

                return success;
            }
            //---------------------------------------------------------------
            private bool wait(int timeout, ServiceControllerStatus status)
            {
                bool success = true;

                try
                {
                    // Opens a fresh controller for the monitor on machineName. The timeout is in
                    // milliseconds and is turned into a TimeSpan; every caller here passes 500.
                    using (ServiceController sc = new ServiceController(_srvcName, machineName))
                    {
                        // WaitForStatus returns at once if the service is already in the requested
                        // state. Otherwise it waits, and throws when the span runs out; the catch
                        // turns that into false.
                        sc.WaitForStatus(status, new TimeSpan(0, 0, 0, 0, timeout));
                    }
                }
                catch (Exception ex)
                {
                    success = false;
                    Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                }

                return success;
            }
        }
    }
}
