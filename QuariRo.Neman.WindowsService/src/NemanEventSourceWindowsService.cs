/*
 * Runs a Windows service that reads Neman event-source configurations, starts one NemanEventSource
 * listener for each enabled config with a unique host:port, and forwards events derived from
 * device traffic to an EvMan messenger. Received bytes go from ServerNetworkEvent to
 * ProcessServerData, which parses a NemanMessage, binds the connection's device to the message's
 * source id and queues ZZWE, ZZUG or LOG1-derived events. When an identified device closes, its
 * object number waits in a reconnect filter. A 5-second timer sends ZZWF for entries older than
 * their source's ReconnectFilterInterval, unless a message from the same source id removes the
 * entry first. A 500 ms timer polls every server's sockets, and a 30-second timer retries
 * CreateServers when no configs could be read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Timers;

using QuariRo.Common;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.EventSources;
using QuariRo.Common.Logging;
using QuariRo.Common.EvMan;

using QuariRo.Neman.Common;
using QuariRo.Neman.Network;

namespace QuariRo.Neman.WindowsService
{
    public class NemanEventSourceWindowsService : ServiceBase
    {
        /// <summary>
        /// Static logger for service-wide messages; messages about one listener go to that source's
        /// own eventSource.Logger instead.
        /// </summary>
        private static readonly AndromedaLogger logger = new AndromedaLogger("NemanEventSourceWindowsService");
        /// <summary>
        /// Period of the reconnect timer in milliseconds (5 s). The per-source
        /// ReconnectFilterInterval it is checked against is in seconds.
        /// </summary>
        private const double RECONNECT_CHECK_INTERVAL = 5000d;

        /// <summary>
        /// Keyed by the unshifted ObjectNumber of devices whose connection closed. The close
        /// handler, the reconnect timer and ProcessServerData all share it and lock on the
        /// dictionary itself when adding or removing entries.
        /// </summary>
        private readonly Dictionary<uint, NemanDevice> m_reconnectFilter;
        private EvManMessenger m_evManMessenger;
        private System.Timers.Timer m_reconnectTimer;
        private System.Timers.Timer m_checkSocketsTimer;
        private System.Timers.Timer m_tmrWaitAndRestart;
        
        /// <summary>
        /// Synchronized because System.Timers.Timer callbacks read it on thread-pool threads while
        /// CreateServers and OnStop add and remove entries.
        /// </summary>
        private System.Collections.Generic.SynchronizedCollection<NemanEventSource> m_servers;

        private System.ComponentModel.IContainer components = null;

        public NemanEventSourceWindowsService()
        {
            InitializeComponent();
            // Created in the constructor rather than in OnStart, so it outlives a stop; OnStop
            // only clears it.
            m_reconnectFilter = new Dictionary<uint, NemanDevice>();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // Both timers start before CreateServers. CheckSockets handles an empty list, and
                // the reconnect timer finds an empty filter until a device closes.
                m_servers = new System.Collections.Generic.SynchronizedCollection<NemanEventSource>();
                m_checkSocketsTimer = new System.Timers.Timer(500);
                m_checkSocketsTimer.Elapsed += CheckSockets;
                m_checkSocketsTimer.Start();

                m_reconnectTimer = new System.Timers.Timer(RECONNECT_CHECK_INTERVAL);
                m_reconnectTimer.Elapsed += OnReconnectTimerElapsed;
                m_reconnectTimer.Start();

                // CreateServers catches its own exceptions and schedules a retry, so the catch
                // below mostly covers collection and timer setup.
                CreateServers();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "OnStart");
            }
        }

        protected override void OnStop()
        {
            try
            {
                // The retry timer is stopped first, so a retry that has not fired yet does not
                // rebuild servers while the service shuts down.
                if (m_tmrWaitAndRestart != null)
                {
                    m_tmrWaitAndRestart.Stop();
                    m_tmrWaitAndRestart.Dispose();
                    m_tmrWaitAndRestart = null;
                }

                if (m_checkSocketsTimer != null)
                {
                    m_checkSocketsTimer.Stop();
                    m_checkSocketsTimer.Dispose();
                    m_checkSocketsTimer = null;
                }

                if (m_reconnectTimer != null)
                {
                    m_reconnectTimer.Stop();
                    m_reconnectTimer.Dispose();
                    m_reconnectTimer = null;
                }

                // Clearing drops any pending ZZWF reports: devices still waiting in the filter are
                // not reported at stop.
                if (m_reconnectFilter != null)
                {
                    lock (m_reconnectFilter)
                    {
                        try
                        {
                            m_reconnectFilter.Clear();
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex);
                        }
                    }
                }

                try
                {
                    // Stop is called only on a connected messenger. The instance and its handlers
                    // stay in place, and the next CreateEvManMessenger unhooks and replaces them
                    // through DestroyEvMan.
                    if (m_evManMessenger != null && m_evManMessenger.Connected)
                    {
                        m_evManMessenger.Stop();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Ошибка при отключении от Менеджера событий");
                }

                if (m_servers != null)
                {
                    // Each source is disposed while still at index 0 and then removed, until the
                    // list is empty.
                    while (m_servers.Count > 0)
                    {
                        m_servers[0].Dispose();
                        m_servers.RemoveAt(0);
                    }
                }

                logger.Warning("Служба остановлена");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "OnStop");
            }
        }

        private void CheckSockets(object sender, ElapsedEventArgs e)
        {
            if (m_servers == null) { return; }

            // Works on a snapshot, so Add or RemoveAt from other threads do not disturb the loop.
            // A failure in one source is logged and the loop goes on to the next.
            List<NemanEventSource> sourcesServers = m_servers.ToList();
            int i = 0;
            while (i < sourcesServers.Count)
            {
                NemanEventSource sourceServer = sourcesServers[i++];
                if (sourceServer != null)
                {
                    try
                    {
                        sourceServer.Server.CheckSockets();
                        sourceServer.ListClients(true);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "CheckSockets");
                    }
                }
            }
        }


        private void CreateServers()
        {
            try
            {
                // A null result takes the retry path. An empty list is not null: it starts no
                // servers but still creates the messenger and logs the start.
                List<NemanEventSourceConfig> configs = EventSourceDBWorker.GetNemanEventSourceConfigs();
                List<string> localIps = new List<string>();

                if (configs != null)
                {
                    localIps.AddRange(NetworkInterface.GetAllNetworkInterfaces()
                                                      .Where(ni =>
                                                      ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                                                      ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                                                      .SelectMany(ni => ni.GetIPProperties().UnicastAddresses, (ni, ip) => new {ni, ip})
                                                      .Where(d => d.ip.Address.AddressFamily == AddressFamily.InterNetwork)
                                                      .Select(d => d.ip.Address.ToString())
                                                      );

                    foreach (NemanEventSourceConfig config in configs)
                    {
                        bool invalidAddress = false, uniqueAddress = false;

                        if (config.Enabled)
                        {
                            if (!localIps.Contains(config.Host) && config.Host != "0.0.0.0")
                            {
                                logger.Error("Интерфейс {0} больше не доступен", config.Host);
                                invalidAddress = true;
                            }

                            uniqueAddress = configs.Count(w => w.Host == config.Host && w.Port == config.Port && w.EventSourceId != config.EventSourceId) == 0;

                            if (invalidAddress)
                            {
                                logger.Error("Запуск сервера на 0.0.0.0:{1} вместо {0}:{1}", config.Host, config.Port);
                            }
                            
                            if (uniqueAddress)
                            {
                                m_servers.Add(invalidAddress
                                              ? new NemanEventSource(new NemanEventSourceConfig("0.0.0.0", config.Port, config.InternalNumber, config.ChannelNum, config.ObjectNumberShift, config.Enabled, config.Name, config.Description, config.ServerId, config.ReconnectFilterInterval))
                                              : new NemanEventSource(config)
                                             );

                                // Handlers are attached before Start, so network events raised by
                                // Start itself reach ServerNetworkEvent.
                                m_servers[m_servers.Count - 1].Server.NetworkEvent += ServerNetworkEvent;
                                m_servers[m_servers.Count - 1].Server.LogMessage += ServerLogMessage;
                                m_servers[m_servers.Count - 1].Server.Start();
                            }
                            else
                            {
                                logger.Error("Ошибка запуска на 0.0.0.0:{1} и {0}:{1}", config.Host, config.Port);
                            }
                        }
                    }

                    // Close notifications are attached after all sources exist.
                    // OnConnectedDeviceClosed recovers the source from the sender.
                    foreach (NemanEventSource eventSource in m_servers)
                    {
                        eventSource.ConnectedDeviceClosed += OnConnectedDeviceClosed;
                    }

                    // The messenger is created after the listeners start. Until it reports
                    // Connected, ProcessServerData and OnConnectedDeviceClosed ignore traffic and
                    // closes.
                    CreateEvManMessenger();
                    logger.Warning("Служба запущена");
                }
                else
                {
                    WaitAndRestart();
                }
            }
            catch
            {
                WaitAndRestart();
            }
        }

        private void OnConnectedDeviceClosed(object sender, NemanDeviceEventArgs e)
        {
            NemanEventSource eventSource = sender as NemanEventSource;
            // Ignores closes while the messenger is down and devices that never sent a message
            // (ObjectNumber 0). A number already in the filter is also skipped, so its first close
            // time is kept.
            if (eventSource == null || m_evManMessenger == null || !m_evManMessenger.Connected || e.Device.ObjectNumber <= 0 || m_reconnectFilter.ContainsKey(e.Device.ObjectNumber)) { return; }

            // Stopping and restarting the timer resets its 5-second period, so the next check runs
            // a full period after the latest close.
            m_reconnectTimer.Stop();
            // This close time starts the filter interval and is the timestamp later sent with
            // ZZWF.
            e.Device.LastEventDateTime = DateTime.Now;
            lock (m_reconnectFilter)
            {
                try
                {
                    m_reconnectFilter.Add(e.Device.ObjectNumber, e.Device);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
            m_reconnectTimer.Start();
        }

        private void OnReconnectTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            try
            {
                List<NemanDevice> filteredWithTimeout = new List<NemanDevice>();
                lock (m_reconnectFilter)
                {
                    try
                    {
                        // Selects entries whose age in seconds is strictly greater than their own
                        // source's interval. Example: interval 30, close at t=0, checks every 5 s:
                        // at t=30 the age is not over 30, so the entry leaves at the first check
                        // after that, and ZZWF carries the t=0 time.
                        filteredWithTimeout.AddRange(m_reconnectFilter.Where(d => (DateTime.Now - d.Value.LastEventDateTime).TotalSeconds > d.Value.EventSource.Config.ReconnectFilterInterval).Select(filtered => filtered.Value));
                        // Entries are removed inside the lock, but events are sent after it is
                        // released, so messenger calls never hold the filter.
                        foreach (NemanDevice device in filteredWithTimeout)
                        {
                            m_reconnectFilter.Remove(device.ObjectNumber);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }
                }
                if (!filteredWithTimeout.Any()) { return; }

                foreach (NemanDevice device in filteredWithTimeout)
                {
                    // Sent with the shifted object number and the recorded close time, not the
                    // time of sending.
                    m_evManMessenger.AddEvent("ZZWF", device.ShiftedObjectNumber, device.LastEventDateTime);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Handles one received frame. It looks up the device for the endpoint, checks the server
        /// id, binds the device to the frame's source id on its first message or on a quick
        /// reconnect, and turns LOG1 messages into events.
        /// </summary>
        private void ProcessServerData(NemanEventSource eventSource, IPEndPoint endPoint, byte[] input)
        {
            if (m_evManMessenger == null || !m_evManMessenger.Connected) { return; }
            // A null entry means the connection is not known as a device; it is closed without
            // parsing.
            NemanDevice device = eventSource.Devices[endPoint];
            if (device == null)
            {
                logger.Warning("Подключение {0} не найдено в списке устройств.", endPoint.ToString());
                eventSource.Server.CloseConnection(endPoint);
                return;
            }

            // Once a mismatch is seen, every later frame on this device object is ignored, so ZZUG
            // is reported only once per device.
            if(device.IsServerIdMismatch) { return; }

            try
            {
                NemanMessage msg = NemanMessage.FromBytes(input);

                // The frame must be addressed to this source's ServerId. On a mismatch, ZZUG is
                // sent with the raw, unshifted SourceId and the connection is closed.
                if (eventSource.Config.ServerId != msg.DestinationId)
                {
                    logger.Warning("Идентификатор сервера {0:0000000} не совпадает с DST прибора {1:0000000}.", eventSource.Config.ServerId, msg.DestinationId);
                    m_evManMessenger.AddEvent("ZZUG", (uint)msg.SourceId, DateTime.Now);
                    eventSource.Server.CloseConnection(endPoint);
                    device.IsServerIdMismatch = true;
                    return;
                }

                lock (m_reconnectFilter)
                {
                    try
                    {
                        // A device whose object number is still in the filter came back within the
                        // interval. Clearing IsFirstMessage suppresses a second ZZWE (so the new
                        // connection takes its number here), and removing the entry means no ZZWF is
                        // sent for that close.
                        if (m_reconnectFilter.ContainsKey((uint)msg.SourceId))
                        {
                            device.IsFirstMessage = false;
                            device.ObjectNumber = (uint)msg.SourceId;
                            device.ObjectNumberShift = eventSource.Config.ObjectNumberShift;
                            m_reconnectFilter.Remove((uint)msg.SourceId);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }
                }

                // The first message binds the device to the frame's SourceId and the config's
                // shift, then sends ZZWE with the resulting shifted number.
                if (device.IsFirstMessage)
                {
                    device.ObjectNumber = (uint)msg.SourceId;
                    device.ObjectNumberShift = eventSource.Config.ObjectNumberShift;
                    m_evManMessenger.AddEvent("ZZWE", device.ShiftedObjectNumber, DateTime.Now);
                    device.IsFirstMessage = false;
                }

                // Only LOG1 messages produce further events; other message types are accepted
                // without action. A LOG1 parse failure is logged on its own, and any ZZWE already
                // queued stays.
                if (msg.MessageType == NemanMessageType.Log1)
                {
                    try
                    {
                        Log1 log1 = Log1.Parse(msg.ReceivedData);
                        // Arg2 is passed before Arg1 in this call.
                        m_evManMessenger.AddEvent(eventSource.Config, Log1.MessageToContactID(log1.Message), device.ShiftedObjectNumber, (uint)log1.Arg2, (uint)log1.Arg1, DateTime.Now);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Не удалось распознать сообщение LOG1");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Не удалось распознать сообщение от {0}", endPoint);
            }
        }

        private void ServerLogMessage(object sender, MessageEventArgs e)
        {
            NemanServer server = sender as NemanServer;
            if (server == null) { return; }

            // The owning source is found by server equality. Messages from a server no longer in
            // m_servers are dropped.
            NemanEventSource eventSource = m_servers.FirstOrDefault(es => es.Server.Equals(server));
            if (eventSource == null) { return;}

            if (e.Type == MessageType.Exception)
            {
                // TargetSite can be null, so an empty name is logged in its place. Both branches
                // log at Error level, even for non-exception messages.
                eventSource.Logger.Error("ServerLogMessage. {0} {1}: {2} {3}", e.Exception.TargetSite == null ? String.Empty : e.Exception.TargetSite.Name, e.Exception.GetType(), e.Exception.Message, e.Message);
            }
            else
            {
                eventSource.Logger.Error("ServerLogMessage. {0}", e.Message);
            }
        }

        private void ServerNetworkEvent(object sender, NetworkEventEventArgs e)
        {
            NemanServer server = sender as NemanServer;
            if (server == null) { return; }

            NemanEventSource eventSource = m_servers.FirstOrDefault(s => s.Server.Equals(server));
            if (eventSource == null) { return; }

            // ClientDisconnected does nothing here; device closes reach the service only through
            // ConnectedDeviceClosed. Every other event refreshes the client list first.
            switch (e.EventType)
            {
                case NetworkEventType.ServerStarted:
                case NetworkEventType.ServerStopped:
                case NetworkEventType.ClientConnected:
                case NetworkEventType.NetworkError:
                    eventSource.ListClients(false);
                    if (e.EventType == NetworkEventType.ServerStarted)     { eventSource.Logger.Warning("Сервер {0}:{1} запущен",   server.Host, server.Port); }
                    else if (e.EventType == NetworkEventType.ServerStopped) { eventSource.Logger.Warning("Сервер {0}:{1} остановлен", server.Host, server.Port); }
                    else if (e.EventType == NetworkEventType.NetworkError)
                    {
                        IPEndPoint errEndPoint = e.EndPoint as IPEndPoint;
                        if (errEndPoint != null)
                        {
                            eventSource.Logger.Error("ServerNetworkEvent. {0} {1}:{2}", e.EventType.ToString(), errEndPoint.Address, errEndPoint.Port);
                        }
                        else
                        {
                            eventSource.Logger.Error("ServerNetworkEvent. {0} {1}", e.EventType.ToString(), e.Message);
                        }
                    }
                    break;

                case NetworkEventType.MessageReceived:
                    IPEndPoint endPoint = e.EndPoint as IPEndPoint;
                    if (!e.HasByteData || endPoint == null) { break; }

                    eventSource.ListClients(false);
                    // Builds a hex dump for the debug log; for example, bytes 0x01 and 0xAF become
                    // "01 AF ".
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in e.ByteData)
                    {
                        sb.AppendFormat("{0:X2} ", b);
                    }

                    eventSource.Logger.Debug("{0} << {1}", e.EndPoint, sb);
                    ProcessServerData(eventSource, endPoint, e.ByteData);
                    break;

                case NetworkEventType.ClientDisconnected:
                    break;

                default:
                    eventSource.ListClients(false);
                    IPEndPoint errED = e.EndPoint as IPEndPoint;
                    if (errED != null)
                    {
                        eventSource.Logger.Error("ServerNetworkEvent. {0} {1}:{2}", e.EventType.ToString(), errED.Address, errED.Port);
                    }
                    else
                    {
                        eventSource.Logger.Error("ServerNetworkEvent. {0} {1}", e.EventType.ToString(), e.Message);
                    }
                    break;
            }
        }

        /// <summary>
        /// Logs the ini path and schedules one retry 30 s later. The retry stops its timer and
        /// calls CreateServers, which may schedule another, so retries repeat every 30 s until
        /// configs are read.
        /// </summary>
        private void WaitAndRestart()
        {
            logger.Error(AndromedaIniFile.Instance.GetIniFile().Path);
            logger.Error("Нет источников событий.");
            m_tmrWaitAndRestart = new System.Timers.Timer(30 * 1000);
            m_tmrWaitAndRestart.Elapsed += (sender, evt) =>
                                       {
                                           m_tmrWaitAndRestart.Stop();
                                           m_tmrWaitAndRestart = null;
                                           CreateServers();
                                       };
            m_tmrWaitAndRestart.Start();
        }

        private void CreateEvManMessenger()
        {
            try
            {
                // Any existing messenger is stopped and its handlers removed before the
                // replacement, so the old instance raises nothing into this service.
                if (m_evManMessenger != null) { DestroyEvMan(); }
                // EvMan host and port are read from the ini file each time a messenger is created.
                m_evManMessenger = new EvManMessenger(AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort(), logger);
                m_evManMessenger.OnEvManConfirmReceive      += OnEvManConfirmReceive;
                m_evManMessenger.OnEvManNetworkConnected    += OnEvManNetworkConnected;
                m_evManMessenger.OnEvManNetworkConnectionFail += OnEvManNetworkConnectionFail;
                m_evManMessenger.OnEvManNetworkDisconnected += OnEvManNetworkDisconnected;
                m_evManMessenger.OnEvManNetworkException    += OnEvManNetworkException;
                m_evManMessenger.OnEvManResend              += OnEvManResend;
                m_evManMessenger.OnEvManDataSent            += OnEvManDataSent;
                m_evManMessenger.OnEvManSendFail            += OnEvManSendFail;
                // A failure here is only logged. m_evManMessenger can then be null, and the null
                // guards make the service drop events until a later CreateServers succeeds.
                m_evManMessenger.Start();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Ошибка в CreateEvManMessenger()");
            }
        }

        private void DestroyEvMan()
        {
            // Requires a non-null m_evManMessenger; the only caller checks this first.
            m_evManMessenger.Stop();
            m_evManMessenger.OnEvManConfirmReceive       -= OnEvManConfirmReceive;
            m_evManMessenger.OnEvManNetworkConnected     -= OnEvManNetworkConnected;
            m_evManMessenger.OnEvManNetworkConnectionFail -= OnEvManNetworkConnectionFail;
            m_evManMessenger.OnEvManNetworkDisconnected  -= OnEvManNetworkDisconnected;
            m_evManMessenger.OnEvManNetworkException     -= OnEvManNetworkException;
            m_evManMessenger.OnEvManResend               -= OnEvManResend;
            m_evManMessenger.OnEvManDataSent             -= OnEvManDataSent;
            m_evManMessenger.OnEvManSendFail             -= OnEvManSendFail;
            m_evManMessenger = null;
            logger.Error("Принудительно отключен от {0}:{1}.", AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort());
        }

        /// <summary>
        /// The EvMan callbacks below only log and change no service state.
        /// </summary>
        private void OnEvManConfirmReceive(EventArgs e)
        {
            logger.Info("Получена квитанция");
        }

        private void OnEvManDataSent(EventArgs e)
        {
            logger.Info("Отправлены данные в Менеджер событий");
        }

        private void OnEvManNetworkConnected(EventArgs e)
        {
            logger.Warning("Подключен к {0}:{1}.", AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort());
        }

        private void OnEvManNetworkConnectionFail(EventArgs e)
        {
            logger.Error("Ошибка подключения к {0}:{1}.", AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort());
        }

        private void OnEvManNetworkDisconnected(EventArgs e)
        {
            logger.Error("Отключен от {0}:{1}.", AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort());
        }

        private void OnEvManNetworkException(EvManNetworkErrorEventArgs e)
        {
            logger.Error(e.ReceivedException, "Ошибка связи с Менеджером событий");
        }

        private void OnEvManResend(EventArgs e)
        {
            logger.Error("Повторная отправка сообщения в Менеджер Событий");
        }

        private void OnEvManSendFail(EventArgs e)
        {
            logger.Error("Ошибка отправки события.");
        }

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose( bool disposing )
        {
            // Disposes designer components, if any, before the base ServiceBase cleanup.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
			ServiceName = "Neman Event Source Service";
        }
        #endregion
    }
}
