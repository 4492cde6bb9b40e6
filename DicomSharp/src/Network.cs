/*
 * Runs a TCP connection that exchanges length-framed PDUs, either as a client through Connect or
 * as a listener through Listen, which hands each accepted socket to a Network instance chosen by a
 * subclass. receiveCallback collects incoming bytes in m_buffer until the big-endian length in the
 * 6-byte header shows the PDU is complete, then byte 0 selects which virtual OnReceive hook to
 * call. Subclasses override the virtual On methods to react and call the Send methods to build the
 * matching PDUs. Socket work runs on async callbacks, and exceptions inside them are passed to
 * LogMessage instead of being thrown.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace DicomSharp
{
    class Network
    {
#region Properties

        /// <summary>
        /// False until Connect, Listen or an accept assigns a socket; after that it mirrors
        /// Socket.Connected, which reflects the state as of the last socket operation.
        /// </summary>
        public bool Connected
        {
            get
            {
                return (m_socket != null && m_socket.Connected);
            }
        }

        public bool IsBound
        {
            get
            {
                return (m_socket != null && m_socket.IsBound);
            }
        }

        /// <summary>
        /// Gives only the peer's IP without the port, or an empty string when there is no connected
        /// socket.
        /// </summary>
        public string RemoteAddress
        {
            get
            {
                if (m_socket != null && m_socket.Connected)
                {
                    return ((IPEndPoint)m_socket.RemoteEndPoint).Address.ToString();
                }
                return "";
            }

        }

        /// <summary>
        /// Static, so all instances share it; GetMessage takes entries out oldest first.
        /// </summary>
        static ArrayList logMessages = new ArrayList();
        /// <summary>
        /// Set through Accept while OnAccept runs; acceptCallback clears it before OnAccept and
        /// reads it afterwards.
        /// </summary>
        private Network m_child = null;
        /// <summary>
        /// Holds the PDU being assembled, starting at 0x4000 (16384) bytes and replaced by a larger
        /// array when a header announces a bigger PDU.
        /// </summary>
        private byte[] m_buffer = new byte[0x4000];
        /// <summary>
        /// Bytes of the current PDU received so far; reset to 0 after each PDU is dispatched.
        /// </summary>
        private int m_offset = 0;
        private Socket m_socket = null;
        /// <summary>
        /// Static and shared by all instances: Connect clears it and connectCallback sets it when
        /// connecting fails.
        /// </summary>
        public static bool IsConnectionError { get; set; }
#endregion

        /// <summary>
        /// Meant to be called from an OnAccept override; the given instance takes over the socket
        /// just accepted.
        /// </summary>
        public void Accept(Network client)
        {
            m_child = client;
        }

        /// <summary>
        /// Re-arms BeginAccept before serving the accepted socket, so more connections can arrive.
        /// The wait loop below then blocks this callback thread until the client disconnects. If
        /// OnAccept picks no client or throws, the accepted socket is closed.
        /// </summary>
        private static void acceptCallback(IAsyncResult ar)
        {
            Network network = (Network)ar.AsyncState;
            Socket connectSocket = null;
            try
            {
                connectSocket = network.m_socket.EndAccept(ar);
                // Cleared so a client chosen for an earlier connection is not reused when OnAccept
                // picks none this time.
                network.m_child = null;
                network.OnAccept();
                Network client = network.m_child;
                network.m_socket.BeginAccept(new AsyncCallback(Network.acceptCallback), network);
                if (client != null)
                {
                    client.m_socket = connectSocket;
                    // The first read asks for up to 10 bytes; receiveCallback works out from the
                    // header how much more is needed.
                    client.m_socket.BeginReceive(client.m_buffer, 0, 10, SocketFlags.None, new AsyncCallback(Network.receiveCallback), client);
                    while (client.Connected)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    // OnClose is called on the listening instance, on this same callback thread,
                    // once the polling loop sees the client disconnected.
                    network.OnClose(client);
                }
                else connectSocket.Close();
            }
            catch (Exception ex)
            {
                if (connectSocket != null) connectSocket.Close();
                network.LogMessage(ex.ToString());
            }
        }

        public void Close()
        {
            m_socket.Close();
        }

        /// <summary>
        /// Returns before the connection exists; success shows up as OnConnect, failure as
        /// IsConnectionError being set.
        /// </summary>
        public void Connect(string host, int port)
        {
            IsConnectionError = false;
           
            m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_socket.BeginConnect(host, port, new AsyncCallback(Network.connectCallback), this);
        }

        private static void connectCallback(IAsyncResult ar)
        {
            Network network = (Network)ar.AsyncState;
            try
            {
                network.m_socket.EndConnect(ar);
                network.OnConnect();
                // Reading starts only after OnConnect has returned.
                network.m_socket.BeginReceive(network.m_buffer, 0, 10, SocketFlags.None, new AsyncCallback(Network.receiveCallback), network);
            }
            catch (Exception ex)
            {
                IsConnectionError = true;
                network.LogMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the oldest queued message and removes it, or null when the queue is empty.
        /// </summary>
        public static string GetMessage()
        {
            if (logMessages.Count == 0) { return null; }

            string strMessage = (string)logMessages[0];
            logMessages.RemoveAt(0);

            return strMessage;
        }

        public void Listen(string ip, int port, int backlog)
        {
            IPEndPoint localEP;
            if (ip == null || ip == "")
            {
                // With no IP given, it binds to the first IPv4 address that the host lookup returns
                // (the socket is IPv4), not to every interface.
                localEP = new IPEndPoint(Array.Find(Dns.GetHostEntry(IPAddress.Any.ToString()).AddressList, x => x.AddressFamily == AddressFamily.InterNetwork), port);
            }
            else
            {
                // IPAddress.Parse throws FormatException for a string that is not an IP address.
                localEP = new IPEndPoint(IPAddress.Parse(ip), port);
            }

            m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_socket.Bind(localEP);
            m_socket.Listen(backlog);
            // acceptCallback re-arms BeginAccept for each connection, so this one call starts an
            // accept loop that lasts as long as the socket.
            m_socket.BeginAccept(new AsyncCallback(Network.acceptCallback), this);
        }

        /// <summary>
        /// Forwards the message to ProcLog.WriteLog.
        /// </summary>
        public void LogMessage(string message)
        {
            ProcLog.WriteLog(message);
        }

        /// <summary>
        /// The default picks no client, so acceptCallback closes every accepted socket unless an
        /// override calls Accept.
        /// </summary>
        public virtual void OnAccept()
        {
        }

        public virtual void OnClose(Network client)
        {
        }

        public virtual void OnConnect()
        {
        }

        /// <summary>
        /// Called after an exception in receiveCallback has been logged; no further read is started
        /// after that.
        /// </summary>
        public virtual void OnError()
        {
        }

        public virtual void OnReceiveAbort(byte source, byte reason)
        {
        }

        public virtual void OnReceiveAssociateAC(Associate ac)
        {
        }

        public virtual void OnReceiveAssociateRJ(byte result, byte source, byte reason)
        {
        }

        public virtual void OnReceiveAssociateRQ(Associate rq)
        {
        }

        /// <summary>
        /// data is null when the PDV carried only its two header bytes.
        /// </summary>
        public virtual void OnReceiveData(byte pid, byte mch, byte[] data)
        {
        }

        public virtual void OnReceiveReleaseRP()
        {
        }

        public virtual void OnReceiveReleaseRQ()
        {
        }

        /// <summary>
        /// bytes is the PDU body after the 6-byte header.
        /// </summary>
        public virtual void OnReceiveUnknown(byte type, byte[] bytes)
        {
        }

        private static void receiveCallback(IAsyncResult ar)
        {
            Network network = (Network)ar.AsyncState;
            try
            {
                int offset;
                byte[] dst;
                // A socket that is already closed ends the read chain without calling EndReceive.
                if (!network.Connected)
                {
                    return;
                }
                int length = network.m_socket.EndReceive(ar);
                // Zero bytes means the peer shut down; closing makes Connected false, which also
                // ends the wait loop in acceptCallback.
                if (length <= 0)
                {
                    network.Close();
                    return;
                }
                network.m_offset += length;
                // Not even the 6-byte header yet, so it reads only the bytes still missing from
                // it.
                if (network.m_offset < 6)
                {
                    network.m_socket.BeginReceive(network.m_buffer, network.m_offset, 6 - network.m_offset, SocketFlags.None, new AsyncCallback(Network.receiveCallback), network);
                    return;
                }
                // Total size is the 6 header bytes plus the big-endian length in bytes 2 to 5; for
                // example 00 00 00 04 gives 10, the size of a release or abort PDU.
                long pduLength = 6L + ((long)network.m_buffer[2] << 24) + (network.m_buffer[3] << 16) + (network.m_buffer[4] << 8) + network.m_buffer[5];
                // 0x4000000 is 67108864 bytes; larger announced lengths go to the catch block and
                // OnError.
                if (pduLength >= 0x4000000)
                {
                    throw new InvalidOperationException("PDU length out of range: " + pduLength);
                }
                length = (int)pduLength;
                // Grows the buffer to the full PDU size, copying over the bytes already received.
                if (length > network.m_buffer.Length)
                {
                    dst = network.m_buffer;
                    network.m_buffer = new byte[length];
                    dst.CopyTo(network.m_buffer, 0);
                }
                // Reads only the bytes still missing from this PDU before dispatching it.
                if (network.m_offset < length)
                {
                    network.m_socket.BeginReceive(network.m_buffer, network.m_offset, length - network.m_offset, SocketFlags.None, new AsyncCallback(Network.receiveCallback), network);
                    return;
                }
                ProcLog.WriteLog("Callback - Receive : " + network.m_buffer[0].ToString());
                switch (network.m_buffer[0])
                {
                    case 1:
                        network.OnReceiveAssociateRQ(Associate.FromByteArray(network.m_buffer));
                        break;

                    case 2:
                        network.OnReceiveAssociateAC(Associate.FromByteArray(network.m_buffer));
                        break;

                    case 3:
                        // Result, source and reason are at bytes 7, 8 and 9, the same layout
                        // SendAssociateRJ writes.
                        network.OnReceiveAssociateRJ(network.m_buffer[7], network.m_buffer[8], network.m_buffer[9]);
                        break;

                    case 4:
                        // Each PDV item is a 4-byte big-endian length, then the pid and mch bytes,
                        // then the fragment; the length counts pid, mch and fragment.
                        offset = 6;
                        // Stops once fewer than 6 bytes remain. Example: a 12-byte PDU with PDV
                        // length 2 passes the check (6+4+2=12), gives null data, moves offset to
                        // 12, and the loop ends.
                        while (offset <= (network.m_offset - 6))
                        {
                            dst = null;
                            long pdvLength = ((long)network.m_buffer[offset] << 24) + (network.m_buffer[offset + 1] << 16) + (network.m_buffer[offset + 2] << 8) + network.m_buffer[offset + 3];
                            // A length under 2 leaves no room for pid and mch, and a length past
                            // m_offset would read beyond the received PDU.
                            if (pdvLength < 2 || offset + 4 + pdvLength > network.m_offset)
                            {
                                throw new InvalidOperationException("PDV length out of range: " + pdvLength);
                            }
                            length = (int)pdvLength;
                            if (length > 2)
                            {
                                dst = new byte[length - 2];
                                Array.Copy(network.m_buffer, offset + 6, dst, 0, dst.Length);
                            }
                            network.OnReceiveData(network.m_buffer[offset + 4], network.m_buffer[offset + 5], dst);
                            offset += 4 + length;
                        }
                        break;

                    case 5:
                        network.OnReceiveReleaseRQ();
                        break;

                    case 6:
                        network.OnReceiveReleaseRP();
                        break;

                    case 7:
                        network.OnReceiveAbort(network.m_buffer[8], network.m_buffer[9]);
                        break;

                    default:
                        byte[] unknown = new byte[network.m_offset - 6];
                        Array.Copy(network.m_buffer, 6, unknown, 0, unknown.Length);
                        network.OnReceiveUnknown(network.m_buffer[0], unknown);
                        break;
                }
                // A hook may have closed the socket, so the next read starts only while it is
                // still connected.
                if (network.Connected)
                {
                    network.m_offset = 0;
                    network.m_socket.BeginReceive(network.m_buffer, 0, 10, SocketFlags.None, new AsyncCallback(Network.receiveCallback), network);
                }
            }
            catch (Exception ex)
            {
                network.LogMessage(ex.ToString());
                network.OnError();
            }
        }

        /// <summary>
        /// Does nothing for a null buffer or a socket that is not connected; PDUs of 10 bytes or
        /// fewer are sent synchronously, larger ones asynchronously with sendCallback finishing
        /// them.
        /// </summary>
        public void Send(byte[] buffer)
        {
            if ((buffer != null) && Connected)
            {
                if (buffer.Length <= 10)
                {
                    m_socket.Send(buffer);
                }
                else
                {
                    m_socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(Network.sendCallback), this);
                }
            }
        }

        /// <summary>
        /// Builds the 10-byte abort PDU: type 7, length 4 in byte 5, source and reason in bytes 8
        /// and 9, the bytes receiveCallback reads for type 7.
        /// </summary>
        public void SendAbort(byte source, byte reason)
        {
            byte[] abort = new byte[10];
            abort[0] = 7;
            abort[5] = 4;
            abort[8] = source;
            abort[9] = reason;
            Send(abort);
        }

        public void SendAssociateAC(Associate ac)
        {
            // Sets Type on the caller's object itself before serializing; a null from ToArray
            // sends nothing.
            ac.Type = 2;
            byte[] buffer = ac.ToArray();
            if (buffer != null)
            {
                Send(buffer);
            }
        }

        public void SendAssociateRJ(byte result, byte source, byte reason)
        {
            byte[] buffer = new byte[10];
            buffer[0] = 3;
            buffer[5] = 4;
            buffer[7] = result;
            buffer[8] = source;
            buffer[9] = reason;
            this.Send(buffer);
        }

        public void SendAssociateRQ(Associate rq)
        {
            rq.Type = 1;
            byte[] buffer = rq.ToArray();
            if (buffer != null)
            {
                this.Send(buffer);
            }
        }

        private static void sendCallback(IAsyncResult ar)
        {
            Network network = (Network)ar.AsyncState;
            // EndSend is skipped when the socket is no longer connected, and its errors are only
            // logged.
            if (network.Connected)
            {
                try
                {
                    network.m_socket.EndSend(ar);
                }
                catch (Exception ex)
                {
                    network.LogMessage(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Wraps data in one PDU with a single PDV. Example: 100 data bytes make a 112-byte buffer,
        /// with PDU length 106 and PDV length 102, which covers pid, mch and the data.
        /// </summary>
        public void SendData(byte pid, byte mch, byte[] data)
        {
            byte[] buffer = new byte[(data == null) ? 12 : (12 + data.Length)];
            buffer[0] = 4;
            buffer[2] = (byte)((buffer.Length - 6) >> 0x18);
            buffer[3] = (byte)((buffer.Length - 6) >> 0x10);
            buffer[4] = (byte)((buffer.Length - 6) >> 8);
            buffer[5] = (byte)(buffer.Length - 6);
            buffer[6] = (byte)((buffer.Length - 10) >> 0x18);
            buffer[7] = (byte)((buffer.Length - 10) >> 0x10);
            buffer[8] = (byte)((buffer.Length - 10) >> 8);
            buffer[9] = (byte)(buffer.Length - 10);
            buffer[10] = pid;
            buffer[11] = mch;
            if (data != null)
            {
                data.CopyTo(buffer, 12);
            }
            Send(buffer);
        }

        /// <summary>
        /// Release reply: type 6, length 4, no payload.
        /// </summary>
        public void SendReleaseRP()
        {
            byte[] buffer = new byte[10];
            buffer[0] = 6;
            buffer[5] = 4;
            Send(buffer);
        }

        /// <summary>
        /// Release request: type 5, length 4, no payload.
        /// </summary>
        public void SendReleaseRQ()
        {
            byte[] buffer = new byte[10];
            buffer[0] = 5;
            buffer[5] = 4;
            Send(buffer);
        }

    
    }
}
