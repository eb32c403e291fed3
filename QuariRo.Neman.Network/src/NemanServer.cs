/*
 * Runs a TCP listener that accepts clients one after another and keeps each as a ConnectedDevice
 * in m_clients. Each client has a chain of asynchronous reads: SetupReceiveCallback starts a read,
 * and OnReceivedData raises a Received NetworkEvent with a copy of the bytes before starting the
 * next read. A zero-byte read closes and drops the client. The accept and read callbacks and the
 * public methods all share m_clients and lock on the list itself. Start must run before any client
 * can connect, and Stop closes every client and the listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

namespace QuariRo.Neman.Network
{
    using QuariRo.Common;
    using QuariRo.Common.EventSources;

    public class NemanServer : IDisposable
    {
        #region Ctor

        /// <summary>
        /// Validation and the Host, Port, ServerId and filter interval come from the other
        /// constructor. Setting Config afterwards makes Start listen on Config.LocalEndPoint
        /// instead of Host and Port.
        /// </summary>
        public NemanServer(NemanEventSourceConfig config)
            : this(config.Host, config.Port, config.ServerId, config.ReconnectFilterInterval)
        {
            this.Config = config;
        }

        private readonly List<ConnectedDevice> m_clients = new List<ConnectedDevice>();

        /// <summary>
        /// An out-of-range port throws before any property is set; the host string is not checked
        /// here and is only parsed by Start when Config is null.
        /// </summary>
        public NemanServer(string host, int port, int serverId, int reconnectFilterInterval)
        {
            if (port < 1 || port > 65535)
            {
                throw new ArgumentOutOfRangeException("port", "Сетевой порт должен быть в промежутке 1..65535!");
            }
            this.Host = host;
            this.Port = port;
            this.ReconnectFilterInterval = reconnectFilterInterval;
            this.ServerId = serverId;
        }

        #endregion

        #region Public members

        /// <summary>
        /// Событие логирования
        /// </summary>
        public event MessageEventHandler LogMessage;

        /// <summary>
        /// Событие "сетевое событие": подключение, отключение, получение сообщения
        /// </summary>
        public event NetworkEventEventHandler NetworkEvent;

        /// <summary>
        /// Конфигурация источника событий
        /// </summary>
        public NemanEventSourceConfig Config { get; private set; }

        public IEnumerable<IPEndPoint> ConnectedDevices
        {
            // This is lazy and takes no lock. Each enumeration walks m_clients by index as the
            // list stands at that moment. It yields the remote endpoint of every client whose
            // socket exists, is connected and reports an endpoint.
            get
            {
                for (int i = 0; i < this.m_clients.Count; )
                {
                    var dev = this.m_clients[i++];
                    if (dev != null && dev.Client.Client != null && dev.Client.Client.Connected && dev.Client.Client.RemoteEndPoint != null)
                    {
                        yield return (IPEndPoint)dev.Client.Client.RemoteEndPoint;
                    }
                }
            }
        }

        /// <summary>
        /// Хост
        /// </summary>
        public string Host { get; private set; }

        /// <summary>
        /// Порт
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Интервал в секундах, при котором сначала необходимо проверить подтверждены ли сообщения
        /// командой на квитирование, и только потом отправлять события в шину
        /// </summary>
        public int ReconnectFilterInterval { get; private set; }

        /// <summary>
        /// Номер контроллера
        /// </summary>
        public int ServerId { get; private set; }

        /// <summary>
        /// Проверяет сокет-коннекты
        /// </summary>
        public void CheckSockets()
        {
            if (this.m_clients == null)
            {
                return;
            }

            Monitor.Enter(this.m_clients);
            try
            {
                int i = 0;
                // After a removal the next entry moves into slot i, so i advances only when the
                // entry stays. Entries are dropped without being closed and without a
                // NetworkEvent.
                while (i < this.m_clients.Count)
                {
                    try
                    {
                        var device = this.m_clients[i];
                        // A TcpClient closed before its stream was taken has no socket left.
                        if (device.Client.Client == null || !device.Client.Connected)
                        {
                            this.m_clients.Remove(device);
                            continue;
                        }

                        i++;
                    }
                    catch (System.Exception ex)
                    {
                        if (this.LogMessage != null)
                        {
                            this.LogMessage(this, new MessageEventArgs(MessageType.Warning,
                                string.Format("CheckSockets(): {0}", ex)));
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this.m_clients);
            }
        }

        /// <summary>
        /// Закрывает сокет, связанный с заданной конечной точкой
        /// </summary>
        /// <param name="endpoint"></param>
        public void CloseConnection(IPEndPoint endpoint)
        {
            if (this.m_clients == null)
            {
                return;
            }

            Monitor.Enter(this.m_clients);
            try
            {
                // Matches by RemoteEndPoint value among connected sockets; reading it from a closed
                // socket throws and would end the whole search.
                var device = this.m_clients.FirstOrDefault(d => d.Client.Client != null && d.Client.Client.Connected && Equals(d.Client.Client.RemoteEndPoint, endpoint));
                if (device == null)
                {
                    return;
                }
                // The entry is removed even if Close throws, and no NetworkEvent is raised for
                // this close.
                try
                {
                    device.Client.Close();
                }
                finally
                {
                    this.m_clients.Remove(device);
                }
            }
            finally
            {
                Monitor.Exit(this.m_clients);
            }
        }

        /// <summary>
        /// Проверяет наличие соединения с заданной конечной точкой
        /// </summary>
        /// <param name="endpoint"></param>
        /// <returns></returns>
        public bool ContainsConnection(IPEndPoint endpoint)
        {
            if (this.m_clients == null)
            {
                return false;
            }

            Monitor.Enter(this.m_clients);
            try
            {
                // IPEndPoint equality compares address and port. Any exception returns false,
                // which ListClients treats the same as a lost connection.
                return this.m_clients.Where(dev => dev.Client.Client != null && dev.Client.Connected).Any(
                    dev => Equals(dev.Client.Client.RemoteEndPoint, endpoint));
            }
            catch
            {
                return false;
            }
            finally
            {
                Monitor.Exit(this.m_clients);
            }
        }

        public void Dispose()
        {
            this.Stop();
        }

        public void Start()
        {
            try
            {
                // With a config the listen address is Config.LocalEndPoint. Otherwise an empty
                // Host means all interfaces, and an unparsable Host throws FormatException, which
                // the catch below logs.
                if (this.Config != null)
                {
                    this.m_listener = new TcpListener(this.Config.LocalEndPoint);
                }
                else
                {
                    var ep = string.IsNullOrEmpty(this.Host)
                        ? new IPEndPoint(IPAddress.Any, this.Port)
                        : new IPEndPoint(IPAddress.Parse(this.Host), this.Port);

                    this.m_listener = new TcpListener(ep);
                }

                this.m_listener.Start();
                this.OnNetworkEvent(new NetworkEventEventArgs(NetworkEventType.Started));
                this.OnLogMessage(new MessageEventArgs(MessageType.General, "Сервер запущен"));
                // The listener is passed as state, so OnConnect can end this accept and start the
                // next one on the same listener.
                this.m_listener.BeginAcceptTcpClient(this.OnConnect, this.m_listener);
            }
            catch (Exception ex)
            {
                // Failures are only logged and not rethrown, so the call itself gives no sign of
                // whether the server started.
                this.OnLogMessage(new MessageEventArgs(ex));
            }
        }

        public void Stop()
        {
            try
            {
                if (this.m_clients != null)
                {
                    System.Threading.Monitor.Enter(this.m_clients);
                    try
                    {
                        // A failure closing one client is swallowed, so the others are still
                        // closed before the list is cleared.
                        foreach (ConnectedDevice device in this.m_clients)
                        {
                            try
                            {
                                device.Client.Close();
                            }
                            catch
                            {
                            }
                        }
                        this.m_clients.Clear();
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(this.m_clients);
                    }
                }

                // Stoped is raised only when a listener exists; the stopped message is logged
                // either way.
                if (this.m_listener != null)
                {
                    this.m_listener.Stop();
                    this.m_listener.Server.Close();
                    this.m_listener = null;
                    this.OnNetworkEvent(new NetworkEventEventArgs(NetworkEventType.Stoped));
                }

                this.OnLogMessage(new MessageEventArgs(MessageType.General, "Сервер остановлен"));
            }
            catch (Exception ex)
            {
                this.OnLogMessage(new MessageEventArgs(ex));
            }
        }

        #endregion Public members

        #region Handlers

        protected void OnLogMessage(MessageEventArgs e)
        {
            // The handler is copied first, so an unsubscribe on another thread between the null
            // check and the call cannot leave it null.
            var handler = this.LogMessage;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void OnNetworkEvent(NetworkEventEventArgs e)
        {
            var handler = this.NetworkEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion Handlers
        
        #region Internal methods

        private TcpListener m_listener;

        private void OnConnect(IAsyncResult result)
        {
            // AsyncState is the listener passed by Start or by the previous accept.
            var listener = result.AsyncState as TcpListener;

            if (listener == null)
            {
                return;
            }

            try
            {
                var client = listener.EndAcceptTcpClient(result);

                // Returning here, or on a null listener above, leaves no accept pending, so no
                // further clients are accepted.
                if (!client.Connected)
                {
                    return;
                }

                // The read starts before the device joins m_clients, and the device is added even
                // when starting the read failed and closed the client. Such entries fail the
                // Connected checks elsewhere, and CheckSockets drops them.
                var device = new ConnectedDevice(client);
                this.SetupReceiveCallback(device);

                Monitor.Enter(this.m_clients);
                try
                {
                    this.m_clients.Add(device);
                }
                finally
                {
                    Monitor.Exit(this.m_clients);
                }

                // The accept is re-armed only after the client is stored, so a single accept is
                // pending at a time.
                listener.BeginAcceptTcpClient(this.OnConnect, listener);
            }
            catch (ObjectDisposedException)
            {
                // An accept on a disposed listener ends up here; Closed is raised and accepting
                // ends.
                this.OnNetworkEvent(new NetworkEventEventArgs(NetworkEventType.Closed));
                listener.Stop();
            }
            catch (Exception ex)
            {
                // Any other failure raises Error with the listener socket's remote endpoint if
                // that socket reports connected, and Closed with the message otherwise. In both
                // cases the listener is stopped and no accept stays pending.
                this.OnNetworkEvent(
                    listener.Server.Connected
                        ? new NetworkEventEventArgs(NetworkEventType.Error, listener.Server.RemoteEndPoint, ex.Message)
                        : new NetworkEventEventArgs(NetworkEventType.Closed, ex.Message));

                listener.Stop();
            }
        }

        private void OnReceivedData(IAsyncResult ar)
        {
            try
            {
                var device = ar.AsyncState as ConnectedDevice;
                // A device that is already closed is left without calling EndRead and without
                // starting another read.
                if (device == null || !device.Client.Connected)
                {
                    return;
                }

                var client = device.Client;
                // EndRead returns the number of bytes placed at the start of device.Buffer; zero
                // means the remote side closed the connection.
                int bytesRead = client.GetStream().EndRead(ar);

                if (bytesRead < 1)
                {
                    try
                    {
                        // If the client has already been closed, this returns before Close, but
                        // the finally block still takes it out of the list and raises Closed.
                        if (!client.Connected)
                        {
                            return;
                        }
                        client.Close();
                    }
                    finally
                    {
                        lock (this.m_clients)
                        {
                            this.m_clients.Remove(device);
                        }
                        this.OnNetworkEvent(new NetworkEventEventArgs(NetworkEventType.Closed));
                    }

                    return;
                }

                // GetMessage copies only the first bytesRead bytes, so 5 bytes in the 1024-byte
                // buffer give a 5-element array. This leaves out stale bytes from longer earlier
                // reads and lets handlers keep the copy after the buffer is reused. The message is
                // empty if the whole buffer is zero. Handlers run on this callback thread before
                // the next read starts.
                this.OnNetworkEvent(new NetworkEventEventArgs(NetworkEventType.Received, client.Client.RemoteEndPoint,
                    device.GetMessage(bytesRead)));

                this.SetupReceiveCallback(device);
            }
            catch (Exception ex)
            {
                // On failure the error is logged and Error is raised without an endpoint; no next
                // read starts, and the device stays in m_clients.
                this.OnLogMessage(new MessageEventArgs(MessageType.Error, ex.Message));
                this.OnNetworkEvent(new NetworkEventEventArgs(NetworkEventType.Error));
            }
        }

        private void SetupReceiveCallback(ConnectedDevice device)
        {
            try
            {
                // A closed client is skipped silently, without a Closed event.
                if (!device.Client.Connected)
                {
                    return;
                }

                var stream = device.Client.GetStream();
                // Each read is offered the whole buffer, with the device as state for
                // OnReceivedData.
                stream.BeginRead(device.Buffer, 0, device.Buffer.Length, this.OnReceivedData, device);
            }
            catch (Exception ex)
            {
                if (this.LogMessage != null)
                {
                    this.LogMessage(this, new MessageEventArgs(ex));
                }

                // The endpoint text is captured before Close, because the closed socket can no
                // longer be queried.
                if (device.Client.Client.RemoteEndPoint != null)
                {
                    var remoteEndpointString = device.Client.Client.RemoteEndPoint.ToString();
                    device.Client.Close();
                    this.OnNetworkEvent(new NetworkEventEventArgs(NetworkEventType.Closed, remoteEndpointString));
                }
                else
                {
                    this.OnNetworkEvent(new NetworkEventEventArgs(NetworkEventType.Closed));
                }

                // The buffer is zeroed after the close, so IsReceivedCompleteMessage returns false
                // and GetMessage returns an empty array for this device.
                device.ClearBuffer();
            }
        }
        #endregion Internal methods
    }
}
