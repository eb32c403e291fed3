/*
 * Keeps one IPv4 TCP connection to an EvMan host and reports its state through events. The
 * constructor checks the port and host and creates the socket. Connect resolves the host and
 * starts an asynchronous connect; its callback, OnConnect, sets Connected, raises
 * OnEvManNetworkConnected and starts the receive loop. Each received block is judged only by its
 * first byte before the next receive is queued, while SendToServer writes synchronously. Failure
 * paths call Disconnect, which closes and drops the socket so a later Connect builds a new one,
 * then raise a failure event; callbacks can raise events on threads other than the caller's.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace QuariRo.CML.WindowsService
{
    internal class EvManMessenger
    {
        private readonly string m_host;
        private readonly int m_port;
        private byte[] m_byBuff;
        private bool m_disconnecting;
        private Socket m_sock;
        /// <summary>
        /// Linger on with a zero timeout makes Close reset the connection at once, discarding
        /// unsent data instead of waiting for it to drain.
        /// </summary>
        private readonly LingerOption m_lingerOption = new LingerOption(true, 0);

        public EvManMessenger(string host, int port)
        {
            // The port is checked before the host, so a bad port is reported even when the host is
            // also empty. A null or empty host raises ArgumentOutOfRangeException, not
            // ArgumentNullException.
            if (port < 0 || port > 65535)
                throw new ArgumentOutOfRangeException("port", "Port must be in [0..65535]");

            m_port = port;

            if (string.IsNullOrEmpty(host))
                throw new ArgumentOutOfRangeException("host", "Host can not be empty");

            m_host = host;

            CreateSocket();
        }

        public bool Connected { get; private set; }

        public void Connect()
        {
            // resolve server's IP address
            IPAddress ip;
            // An IP literal is used as is; otherwise the first IPv4 address from DNS is taken,
            // because the socket is created for InterNetwork only. If DNS gives no IPv4 address,
            // ip stays null and Connect throws.
            if (!IPAddress.TryParse(m_host, out ip))
            {
                ip = System.Net.Dns.GetHostEntry(m_host).AddressList.FirstOrDefault(
                    dnsIp => dnsIp.AddressFamily == AddressFamily.InterNetwork &&
                    !dnsIp.IsIPv6LinkLocal && !dnsIp.IsIPv6Multicast && !dnsIp.IsIPv6SiteLocal);
            }

            if (ip == null)
                throw new Exception("Failed to resolve EvMan host");

            // The first receive uses this 1024-byte buffer, and later receives use 64-byte ones.
            // Only byte 0 is ever looked at.
            m_byBuff = new byte[1024];
            IPEndPoint endPoint = new IPEndPoint(ip, m_port);

            // Disconnect closes and nulls the socket, so reconnecting after a disconnect needs a
            // fresh one here.
            if (m_sock == null)
                CreateSocket();

            m_sock.Blocking = false;

            // Connect to the remote point.
            m_sock.BeginConnect(endPoint, OnConnect, m_sock);
        }

        public void Disconnect()
        {
            m_disconnecting = true;
            // close current socket
            if (m_sock != null)
            {
                try
                {
                    // Errors from Close are swallowed. If Close throws, m_sock keeps the old
                    // socket.
                    m_sock.Close();
                    m_sock = null;
                }
                catch { } // Quiet
                m_byBuff = null;
            }

            m_disconnecting = false;
            Connected = false;
        }

        public void SendToServer(byte[] data)
        {
            // With no connected socket, nothing is sent: Connected is cleared and only
            // OnEvManSendFail is raised.
            if (m_sock == null || !m_sock.Connected)
            {
                Connected = false;
                if (OnEvManSendFail != null)
                {
                    OnEvManSendFail(new EventArgs());
                }

                return;
            }

            try
            {
                // DataSent comes before the bytes go out: the ACK can arrive before Send returns
                if (OnEvManDataSent != null)
                {
                    OnEvManDataSent(new EventArgs());
                }
                // A null data array, a Send error, or an exception from an OnEvManDataSent handler
                // all land in the catch below. The catch disconnects and raises both
                // OnEvManSendFail and OnEvManNetworkException.
                m_sock.Send(data, data.Length, SocketFlags.None);
            }
            catch (Exception ex)
            {
                Disconnect();
                if (OnEvManSendFail != null)
                {
                    OnEvManSendFail(new EventArgs());
                }

                if (OnEvManNetworkException != null)
                {
                    OnEvManNetworkException(new EvManNetworkErrorEventArgs(ex));
                }
            }
        }

        private void CreateSocket()
        {
            m_sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, m_lingerOption);
            m_sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        }

        /// <summary>
        /// Completes the asynchronous connect. A failure thrown by EndConnect is reported through
        /// OnEvManNetworkException. OnEvManNetworkConnectionFail is raised only when EndConnect
        /// returns without the socket being connected.
        /// </summary>
        private void OnConnect(IAsyncResult ar)
        {
            Socket sock = (Socket)ar.AsyncState;
            try
            {
                // Complete the connection.
                sock.EndConnect(ar);

                if (sock.Connected)
                {
                    Connected = true;

                    if (OnEvManNetworkConnected != null)
                    {
                        OnEvManNetworkConnected(new EventArgs());

                    }

                    SetupRecieveCallback(sock);
                }
                else
                {
                    Disconnect();
                    if (OnEvManNetworkConnectionFail != null)
                    {
                        OnEvManNetworkConnectionFail(new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                Disconnect();
                if (OnEvManNetworkException != null)
                {
                    OnEvManNetworkException(new EvManNetworkErrorEventArgs(ex));
                }
            }
        }

        /// <summary>
        /// A positive byte count means data arrived: byte 0 selects the ACK or NAK event, and
        /// another receive is queued on a new buffer. Zero bytes means the remote side closed, so
        /// the socket is shut down and closed and the disconnect event is raised.
        /// </summary>
        private void OnRecievedData(IAsyncResult ar)
        {
            try
            {
                Socket sock = (Socket)ar.AsyncState;

                if (sock != null)
                {
                    try
                    {
                        if (sock.EndReceive(ar) > 0)
                        {
                            // Any other first byte is ignored.
                            switch (m_byBuff[0])
                            {
                                case (byte)EEvManCode.Ack: 
                                    // ACK
                                    OnEvManConfirmReceive?.Invoke(new EventArgs());
                                    break;
                                case (byte)EEvManCode.Nak: 
                                    // NAK
                                    OnEvManResend?.Invoke(new EventArgs());
                                    break;
                            }
                            // Start new receive operation
                            m_byBuff = new byte[64];
                            SetupRecieveCallback(sock);
                        }
                        else
                        {
                            if (sock.RemoteEndPoint != null)
                            {
                                sock.Shutdown(SocketShutdown.Both);
                                Thread.Sleep(10);
                                sock.Close();
                            }
                            Disconnect();
                            // Disconnect resets m_disconnecting before it returns, so this check
                            // only suppresses the event while another thread is inside Disconnect.
                            if (!m_disconnecting && OnEvManNetworkDisconnected != null)
                                OnEvManNetworkDisconnected(new EventArgs());
                        }
                    }
                    catch
                    {
                        // The receive of a socket that Disconnect already closed (a later
                        // Connect may have made a new one): the current socket stays as it is.
                        if (sock != m_sock)
                            return;
                        Disconnect();
                        if (OnEvManNetworkDisconnected != null)
                            OnEvManNetworkDisconnected(new EventArgs());
                    }
                }
                else
                {
                    Disconnect();
                    if (!m_disconnecting && OnEvManNetworkDisconnected != null)
                        OnEvManNetworkDisconnected(new EventArgs());
                }

            }
            catch (Exception ex)
            {
                // Reached by exceptions outside the inner try, such as those thrown by the
                // disconnect handlers raised above. NullReferenceException and
                // ObjectDisposedException count as a disconnect; anything else counts as a network
                // error.
                Disconnect();
                if (ex is NullReferenceException || ex is ObjectDisposedException)
                {
                    // Socket is closed cause by single device reset
                    if (OnEvManNetworkDisconnected != null)
                        OnEvManNetworkDisconnected(new EventArgs());
                }
                else
                {
                    if (OnEvManNetworkException != null)
                    {
                        OnEvManNetworkException(new EvManNetworkErrorEventArgs(ex));
                    }
                }
            }
        }

        /// <summary>
        /// Queues one receive into the current m_byBuff with the socket as state. If BeginReceive
        /// throws, for example on a closed socket, the connection is dropped and
        /// OnEvManNetworkException is raised.
        /// </summary>
        private void SetupRecieveCallback(Socket sock)
        {
            try
            {
                // Start listening to the data asynchronously
                sock.BeginReceive(m_byBuff, 0, m_byBuff.Length, SocketFlags.None,
                                        new AsyncCallback(OnRecievedData), sock);
            }
            catch (Exception ex)
            {
                Disconnect();
                if (OnEvManNetworkException != null)
                {
                    OnEvManNetworkException(new EvManNetworkErrorEventArgs(ex));
                }
            }

        }

        public event EvManConfirmReceiveEventHandler OnEvManConfirmReceive;
        public event EvManDataSentEventHandler OnEvManDataSent;
        public event EvManNetworkConnectedEventHandler OnEvManNetworkConnected;
        public event EvManNetworkConnectionFailEventHandler OnEvManNetworkConnectionFail;
        public event EvManNetworkDisconnectedEventHandler OnEvManNetworkDisconnected;
        public event EvManNetworkExceptionEventHandler OnEvManNetworkException;
        public event EvManResendEventHandler OnEvManResend;
        public event EvManSendFailEventHandler OnEvManSendFail;


    }
}
