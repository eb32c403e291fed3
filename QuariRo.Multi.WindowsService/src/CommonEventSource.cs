/*
 * Runs one configured event source by opening a COM port listener or a TCP server from its
 * database row, retrying every 30 seconds until an open succeeds. The constructor makes the first
 * attempt itself and later attempts come from the timer; both go through TryConnect, which reloads
 * the row, picks the transport and restarts the timer on any failure. Each successful open posts
 * EventSourceStarted to the shared EvManSender. A deleted row disposes the object, and Dispose
 * frees the timer and the open listener.
 */
using System;
using System.Linq;
using System.Timers;
using QuariRo.Common.EventSources;
using QuariRo.Common.EventSources.Configurations.TransportProtocol;
using QuariRo.Common.EvMan;
using QuariRo.Common.Logging;
using QuariRo.LLR8000.Common;
using QuariRo.LLR8000.Network;
using QuariRo.LLR8000.ComPort;

namespace QuariRo.Multi.WindowsService
{
    public class CommonEventSource : IDisposable
    {
        /// <summary>
        /// Replaced by the row read on every connect attempt; it supplies the database ID for the
        /// next lookup and becomes null when that row is gone.
        /// </summary>
        private CommonEventSourceConfig Config { get; set; }

        private EvManSender EvMan { get; }

        private AndromedaLogger Logger { get; }

        /// <summary>
        /// The COM listener or TCP server now running; it is set only after that constructor
        /// succeeds and is released in Dispose.
        /// </summary>
        private IDisposable EventSourceInstance { get; set; }

        /// <summary>
        /// Выполнение проверки наличия свегурации и переконнекта через определённое время
        /// </summary>
        private System.Timers.Timer ReconnectTimer = new System.Timers.Timer(30000);

        #region Events

        public CommonEventSource(CommonEventSourceConfig config, EvManSender evMan, AndromedaLogger logger)
        {
            Logger = logger;
            EvMan = evMan;
            Config = config;
            // Elapsed calls the same method used for the first attempt, but on a thread-pool
            // thread rather than the caller's.
            ReconnectTimer.Elapsed += TryConnect;
            TryConnect();
            // Enabled here means the first attempt failed, because TryConnect restarts the timer
            // only in its catch; a missing row disposed the timer. A COM or TCP source that failed
            // posts EventSourceStoped.
            if (ReconnectTimer?.Enabled == true)
            {
                if (Config.TransportProtocol is Rs232TransportProtocolConfiguration)
                    EvMan?.AddEvent(SystemEventEnum.EventSourceStoped.ToString(),
                        Config.InternalNumber, DateTime.Now, 0, 0);
                else if (Config.TransportProtocol is TcpIpTransportProtocolConfiguration)
                    EvMan?.AddEvent(SystemEventEnum.EventSourceStoped.ToString(),
                        Config.InternalNumber, DateTime.Now, 0, 0);
            }
        }

        private void TryConnect(object sender = null, ElapsedEventArgs e=null)
        {
            // Stopped first so no tick fires while an attempt runs; it is started again only in
            // the catch, so after a success it stays off and retries end.
            ReconnectTimer.Stop();
            try
            {
                var oldconfig = Config;
                // Looks the row up by the ID of the config held now, so database edits are picked
                // up on every retry.
                Config = EventSourceDBWorker.GetCommonEventSourceConfig(a => a.EventSourceID == Config.EventSourceId);
                if (Config == null)
                {
                    Logger.Warning($"Configuration '{oldconfig}' was replaced. New configuration is '{Config}'.");
                    // Dispose frees the timer and any open listener and sets the timer to null, so
                    // no further retries happen.
                    Dispose();
                    return;
                }

                // An unknown transport type throws below and is handled like a failed open:
                // logged, then retried in 30 seconds.
                if (Config.TransportProtocol is Rs232TransportProtocolConfiguration tp232)
                    CreateComPortListener(tp232);
                else if (Config.TransportProtocol is TcpIpTransportProtocolConfiguration tpTcpIp)
                    CreateServer(tpTcpIp);
                else
                    throw new Exception(
                            $"A wrong transport protocol type '{Config.TransportProtocol.ProtocolName}', use TCP or COM instead");
            }
            catch (Exception exception)
            {
                Logger.Error("Can not run EventSource. " + exception.Message);
                ReconnectTimer.Start();
            }
        }

        private void CreateComPortListener(Rs232TransportProtocolConfiguration transport)
        {
            try
            {
                EventSourceInstance = new LLR8000ComPortListener(Config, EvMan);
                Logger.Warning($"EventSource started. COM port listener {transport.PortNumber}, BaudRate: {transport.BaudRate}");
                EvMan?.AddEvent(SystemEventEnum.EventSourceStarted.ToString(),
                    Config.InternalNumber, DateTime.Now, 0, 0);
            }
            catch (Exception e)
            {
                // Rethrown with the port and baud rate added so the error logged by TryConnect
                // names the port; EventSourceStarted is not sent.
                throw new Exception(
                    $"COM port listener {transport.PortNumber}, BaudRate: {transport.BaudRate}: " + e.Message);
            }
        }

        private void CreateServer(TcpIpTransportProtocolConfiguration transport)
        {
            // Collects, as strings, the IPv4 unicast addresses of every Wi-Fi and Ethernet adapter
            // on the machine.
            var interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().Where(a =>
                a.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 ||
                a.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet).SelectMany(a => a.GetIPProperties().UnicastAddresses).Where(a => a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).Select(a => a.Address.ToString()).ToList();
            if (!interfaces.Contains(transport.Host) && transport.Host != "0.0.0.0")
            {
                Logger.Error("Interface {0} is not available", transport.Host);
                transport.Host = "0.0.0.0";
            }

            try
            {
                EventSourceInstance = new LLR8000Server(Config, EvMan);
                Logger.Warning($"EventSource started. Server {transport.Host}:{transport.Port}");
                EvMan?.AddEvent(SystemEventEnum.EventSourceStarted.ToString(),
                    Config.InternalNumber, DateTime.Now, 0, 0);
            }
            catch (Exception e)
            {
                throw new Exception($"Server {transport.Host}:{transport.Port}: " + e.Message);
            }
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CommonEventSource()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only the disposing path frees anything; the finalizer passes false and does nothing.
        /// Fields are nulled, so a second call does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ReconnectTimer != null) { ReconnectTimer.Dispose(); ReconnectTimer = null; }
                if (EventSourceInstance != null) { EventSourceInstance.Dispose(); EventSourceInstance = null; }
            }
        }

        #endregion
    }
}
