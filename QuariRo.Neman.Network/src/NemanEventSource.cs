/*
 * Ties a NemanServer to the list of devices the application tracks. ListClients polls the server
 * and brings Devices in line with its open sockets. It adds a NemanDevice for each new endpoint
 * and, after raising ConnectedDeviceClosed, removes each device whose socket is gone. Removing a
 * device from Devices by endpoint closes its socket on the server through the DeviceRemoved
 * subscription.
 */
using System;
using System.Linq;
using System.Threading;

namespace QuariRo.Neman.Network
{
    using QuariRo.Common;
    using QuariRo.Common.EventSources;
    using QuariRo.Common.Logging;

    public class NemanEventSource : IDisposable
    {
        #region Public members

        public event NemanDeviceClosedEventHandler ConnectedDeviceClosed;

        public NemanEventSourceConfig Config { get; private set; }

        public NemanDevicesList Devices { get; private set; }

        public AndromedaLogger Logger { get; private set; }

        public NemanServer Server
        {
            get { return this.m_server; }
        }
        
        #endregion

        private readonly NemanServer m_server;

        #region Ctor

        public NemanEventSource(NemanEventSourceConfig baseConfig)
        {
            this.Config = baseConfig;
            this.Devices = new NemanDevicesList();
            this.Devices.DeviceRemoved += this.DeviceRemoved;
            this.m_server = new NemanServer(baseConfig);
            this.Logger = new AndromedaLogger(
                string.Format(
                    "NemanServer-{0}{1}",
                    baseConfig.Host == "0.0.0.0" ? string.Empty : string.Format("{0}-", baseConfig.Host),
                    baseConfig.Port));
        }

        #endregion Ctor

        public void Dispose()
        {
        }

        /// <summary>
        /// Отслеживает состояние подключения по сети
        /// </summary>
        public void ListClients(bool bUseTryEnter)
        {
            if (this.m_server == null || this.Devices == null)
            {
                return;
            }

            // With bUseTryEnter set, a call made while another thread holds the Devices lock
            // returns at once instead of waiting.
            if (bUseTryEnter)
            {
                if (!Monitor.TryEnter(this.Devices))
                {
                    return;
                }
            }
            else
            {
                Monitor.Enter(this.Devices);
            }

            try
            {
                // Проверяем новых клиентов
                int iClient = 0;
                // ToList takes one snapshot of the server's lazily computed endpoint sequence
                // before the loop.
                var connectedEndpoints = this.m_server.ConnectedDevices.ToList();
                for (; iClient < connectedEndpoints.Count; iClient++)
                {
                    var client = connectedEndpoints[iClient];
                    if (client != null && !this.Devices.Contains(client))
                    {
                        this.Devices.Add(new NemanDevice(client, this));
                        this.Logger.Info("ListClients: {0} подключился ({1})", client, this.Devices.Count);
                    }
                }

                // Проверяем отключения
                int i = 0;
                // The index advances only when nothing is removed, because a removal shifts the
                // next device into slot i.
                while (i < this.Devices.Count)
                {
                    // Проверяем по серверному списку
                    var device = this.Devices[i];
                    if (!this.m_server.ContainsConnection(device.Endpoint))
                    {
                        // Handlers get the device while it is still in the list, and the warning
                        // below logs the count from before removal.
                        this.OnConnectedDeviceClose(device);

                        this.Logger.Warning("ListClients: {0} отключился ({1})", device.Endpoint, this.Devices.Count);
                        // This is the base Remove by object, so DeviceRemoved is not raised and
                        // CloseConnection is not called.
                        this.Devices.Remove(device);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                // ObjectDisposedException is dropped without logging; other errors end the pass
                // and are logged, and the lock is still released in finally.
                if (!(ex is ObjectDisposedException))
                {
                    this.Logger.Error("{0} {1}:{2}", ex.TargetSite.Name, ex.GetType().Name, ex.Message);
                }
            }
            finally
            {
                Monitor.Exit(this.Devices);
            }
        }

        private void DeviceRemoved(DeviceRemovedEventArgs e)
        {
            if (this.m_server != null)
            {
                this.m_server.CloseConnection(e.Endpoint);
            }
        }

        private void OnConnectedDeviceClose(NemanDevice device)
        {
            var handler = this.ConnectedDeviceClosed;
            if (handler != null)
            {
                handler(this, new NemanDeviceEventArgs { Device = device });
            }
        }

    }
}
