/*
 * Wraps one TCP client connection. SocketSetByServer connects and stores the socket, and Send
 * writes a request. Response reads a reply framed as a 4-byte length header followed by that many
 * payload bytes, and SocketClose releases the socket. The later calls all use the socket stored by
 * the first, so a connection must be set up before sending or reading. Failures are logged and
 * then rethrown, mostly rewrapped as ArgumentException with a prefix naming the step.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GallaVo.ObroRio;

namespace PMInterface
{
    /// <summary>
    /// socket class to communicate with server
    /// </summary>
    public class SocketClass
    {
        /// <summary>
        /// Shared connection, assigned only when a connect succeeds and set back to null by
        /// SocketClose.
        /// </summary>
        private Socket _socket;
        /// <summary>
        /// costructor
        /// </summary>
        public SocketClass()
        {
            //initial logger
            InitLogger.Init();
        }

        /// <summary>
        /// 서버와 소켓 통신을 한다.
        /// </summary>
        /// <param name="ipAddr">server address</param>
        /// <param name="port">server port</param>
        public void SocketSetByServer(string ipAddr, int port)
        {
            Socket socket = null;

            try
            {
                IPAddress theAddress = null;

                // Only a literal IPv4 or IPv6 address is accepted; a host name does not parse and
                // goes to the else branch.
                if (IPAddress.TryParse(ipAddr, out theAddress))
                {
                    IPEndPoint ep = new IPEndPoint(theAddress, port);

                    // Taking the address family from the endpoint lets the same code open IPv4 or
                    // IPv6 sockets.
                    socket = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    socket.Connect(ep);
                }
                else
                {
                    // The general handler below catches this, so the caller receives an
                    // ArgumentException with the message "Set Socket: Invalid IP Address".
                    throw (new Exception("Invalid IP Address"));
                }
            }
            catch (SocketException ex)
            {
                socket = null;
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw (new ArgumentException("Set Socket: " + ex.Message));
            }
            catch (Exception ex)
            {
                socket = null;
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw (new ArgumentException("Set Socket: " + ex.Message));
            }

            // Reached only when nothing was thrown, so a failed connect leaves the previous
            // _socket value as it was.
            _socket = socket;
        }

        /// <summary>
        /// 소켓통신을 종료한다.
        /// </summary>
        public void SocketClose()
        {
            try
            {
                _socket.Close();
                _socket = null;
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw (new ArgumentException("Close Socket: " + ex.Message));
            }
        }

        /// <summary>
        /// 서버로 데이터 요청
        /// </summary>
        /// <param name="buf">전송버퍼</param>
        public void Send(byte[] buf)
        {
            try
            {
                // 30000 ms, so a blocking send gives up after 30 seconds with a SocketException,
                // which is rewrapped below.
                _socket.SendTimeout = 30000;
                _socket.Send(buf, 0, buf.Length, SocketFlags.None);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                throw (new ArgumentException("Send: " + ex.Message));
            }
        }

        /// <summary>
        /// 서버로부터 응답을 반환받는다.
        /// </summary>
        /// <param name="size">응답 크기</param>
        /// <returns>서버로 부터 응답</returns>
        public byte[] Response(out int size)
        {
            size = 0;

            // Assume failure.
            int nBytes = 0;
            // The first phase reads exactly the 4-byte length header.
            byte[] receiveBuf = new byte[4];

            //set buffer size
            _socket.ReceiveBufferSize = receiveBuf.Length;
            _socket.ReceiveTimeout = 30000;

            try
            {
                int offset = 0;
                int bytesRemaining = receiveBuf.Length;
                do
                {
                    // Receive may return fewer bytes than asked for, so the loop keeps reading
                    // until all 4 header bytes have arrived or the peer closes and Receive returns
                    // 0.
                    nBytes = _socket.Receive(receiveBuf, 
                                             offset, 
                                             bytesRemaining, 
                                             SocketFlags.None);

                    if (nBytes > 0)
                    {
                        offset += nBytes;
                        bytesRemaining -= nBytes;
                    }
                } while (bytesRemaining > 0 && nBytes > 0);

                // A zero return means the connection closed before the header was complete, even
                // if some header bytes had already been read.
                if (nBytes == 0)
                {
                    throw (new ArgumentException("No response data"));
                }

                //데이터 길이
                int dataSize = BitConverter.ToInt32(receiveBuf, 0);

                // The header is decoded by BitConverter in host byte order. A zero or negative
                // length is rejected before any payload buffer is allocated.
                if (dataSize <= 0)
                {
                    throw (new ArgumentException("Payload size is 0"));
                }

                //buffer초기화 (수신된 만큼 버퍼를 늘린다)
                Array.Clear(receiveBuf, 0, receiveBuf.Length);
                // Starts at no more than 64 KiB, so a large header value does not allocate the
                // whole payload up front. For example, a dataSize of 200000 starts with a
                // 65536-byte buffer.
                receiveBuf = new byte[Math.Min(dataSize, 65536)];

                nBytes = offset = 0;
                bytesRemaining = dataSize;
                _socket.ReceiveBufferSize = receiveBuf.Length;
                do
                {
                    if (offset == receiveBuf.Length)
                    {
                        // A full buffer doubles, capped at dataSize: for 200000 the length goes
                        // 65536, 131072, 200000. The length never exceeds dataSize, so no Receive
                        // asks for more than the remaining payload, and the final buffer is
                        // exactly dataSize bytes.
                        Array.Resize(ref receiveBuf, (int)Math.Min((long)dataSize, (long)receiveBuf.Length * 2));
                    }

                    nBytes = _socket.Receive(receiveBuf, 
                                             offset, 
                                             receiveBuf.Length - offset, 
                                             SocketFlags.None);

                    // A zero return means the peer closed the connection before the payload
                    // was complete.
                    if (nBytes > 0)
                    {
                        offset += nBytes;
                        bytesRemaining -= nBytes;
                    }
                    else
                    {
                        throw (new ArgumentException("No response data"));
                    }
                } while (bytesRemaining > 0);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex.ToString(), Logger.LogLevel.Error);
                // Rethrows the original exception unchanged, for example a SocketException when
                // the 30-second timeout expires, unlike the other methods, which wrap it.
                throw;
            }

            // size equals dataSize here, since the loop ends only once offset reaches the buffer's
            // final length.
            size = receiveBuf.Length;
            return receiveBuf;
        }
    }
}
