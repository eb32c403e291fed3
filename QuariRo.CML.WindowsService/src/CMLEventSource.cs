/*
 * Couples a CMLServer, which owns the network connections, with a CMLDevicesList that mirrors
 * which remote endpoints are connected. ListClients reconciles the two. It adds endpoints the
 * server reports and drops devices the server no longer knows, raising ConnectedDeviceClosed for
 * each dropped device. Removing a device by endpoint through the list raises DeviceRemoved, and
 * this class answers by closing that connection on the server. Add, remove and reconcile all lock
 * the Devices object. After Dispose sets Devices to null, they return without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using QuariRo.CML.Common;
using QuariRo.CML.Network;
using QuariRo.Common;
using QuariRo.Common.EventSources;
using QuariRo.Common.Logging;

namespace QuariRo.CML.WindowsService
{
    internal class CMLEventSource : IDisposable
    {

        private const string DEFAULT_MASTERKEY = "CML_Protocol_Default_Crypt_Password";
        /// <summary>
        /// Passed to CMLServer as the listen backlog.
        /// </summary>
        private const int SocketListenBackLog = 5000;
        private readonly CMLServer m_server;

        public CMLEventSource(CmlEventSourceConfig baseConfig)
        {
            this.Config = baseConfig;
            this.Devices = new CMLDevicesList();
            // Makes list removals by endpoint close the matching server connection.
            this.Devices.DeviceRemoved += DeviceRemoved;
            this.m_server = new CMLServer(baseConfig, DEFAULT_MASTERKEY, SocketListenBackLog);
            this.Logger = new AndromedaLogger(
                $"CMLServer-{(baseConfig.Host == "0.0.0.0" ? string.Empty : $"{baseConfig.Host}-")}{baseConfig.Port}");
        }

        public event ConnectedDeviceEventHandler ConnectedDeviceClosed;

        public CmlEventSourceConfig Config { get; private set; }

        public CMLDevicesList Devices { get; private set; }

        public AndromedaLogger Logger { get; private set; }

        public CMLServer Server
        {
            get { return m_server; }
        }

        /// <summary>
        /// Stops the server and empties the list. Afterwards Devices is null, so the other public
        /// methods return early. Clear is the base method and does not raise DeviceRemoved.
        /// </summary>
        public void Dispose()
        {
            this.Config = null;
            if (m_server != null)
            {
                m_server.StopServer();
            }
            this.Logger = null;
            this.Devices.Clear();
            this.Devices = null;
        }
        
        public void AddConnectedDevice(IPEndPoint endPoint, bool bUseLogger)
        {
            if (Devices == null)
            {
                return;
            }
            // Locks the Devices object itself. Monitor locks are reentrant, so ListClients can
            // call this method while it already holds the same lock.
            Monitor.Enter(Devices);
            try
            {
                this.Devices.Add(new ConnectedDevice(endPoint));
            }
            finally
            {
                Monitor.Exit(Devices);
            }
            // Logs after the lock is released, reporting the list count next to the server's own
            // device count.
            if (bUseLogger)
            {
                this.Logger.Warning("AddConnectedDevice: {0} подключился ({1} / {2})", endPoint, Devices.Count, m_server.CMLDeviceCount);
            }
        }

        public void RemoveConnectedDevice(IPEndPoint endPoint)
        {
            if (Devices == null)
            {
                return;
            }
            // Stays empty unless a device was removed, which is what gates the log line in the
            // finally block.
            string zDisconnectLog = "";
            Monitor.Enter(Devices);
            try
            {
                foreach (ConnectedDevice device in Devices)
                {
                    // IPEndPoint does not overload ==, so this matches only the same endpoint
                    // instance, unlike the list's match on address text and port.
                    if (device.Endpoint == endPoint)
                    {
                        // Calls the base Remove(ConnectedDevice), which does not raise
                        // DeviceRemoved, so the server connection is not closed here. The method
                        // returns right away so the enumeration is never advanced after the list
                        // has changed.
                        Devices.Remove(device);

                        OnConnectedDeviceClose(device);

                        zDisconnectLog = device.ToString();
                        return;
                    }
                }
            }
            finally
            {
                Monitor.Exit(Devices);
                // Runs after Monitor.Exit, so the log write happens outside the lock.
                if (zDisconnectLog != "")
                {
                    this.Logger.Warning("RemoveConnectedDevice: {0} отключился ({1} / {2})", zDisconnectLog,
                        Devices.Count, m_server.CMLDeviceCount);
                }
            }
        }

        public void ListClients(bool bUseTryEnter)
        {
            // проверим что все в порядке
            if (m_server == null || Devices == null)
            {
                return;
            }

            if (bUseTryEnter)
            {
                // In try mode, a pass that finds the list already locked is skipped entirely
                // rather than waiting.
                if (!Monitor.TryEnter(Devices))
                {
                    return;
                }
            }
            else
            {
                Monitor.Enter(Devices);
            }
            
            int nConnects = 0, nDisconnects = 0;
            try
            {
                // добавим в список клиентов (если их там еще нет)
                foreach (CMLDevice cmlDevice in m_server.CMLDeviceList)
                {
                    IPEndPoint cmlDeviceEp = cmlDevice.RemoteEndpoint;
                    if ((cmlDeviceEp != null) && !Devices.Contains(cmlDeviceEp))
                    {
                        // Re-enters the Devices lock this thread already holds; logging is turned
                        // off and the additions are counted instead.
                        AddConnectedDevice(cmlDeviceEp, false);
                        nConnects++;
                    }
                }

                // проверим на выбывание из списка
                for (int i = 0; i < Devices.Count; )
                {
                    ConnectedDevice device = Devices[i];

                    // Compares the device's endpoint object with the server's endpoints, so a
                    // device is dropped as soon as the server no longer reports it.
                    if (!m_server.ContainsEndPoint(device.Endpoint))
                    {
                        // Uses the base Remove, so DeviceRemoved is not raised; the server no
                        // longer reports this endpoint anyway.
                        Devices.Remove(device);

                        OnConnectedDeviceClose(device);

                        nDisconnects++;
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown. Devices added or dropped before it still
                // count toward the summaries below.
                this.Logger.Error("ListClients. {0} {1}:{2}", ex.TargetSite.Name, ex.GetType().Name, ex.Message);
            }
            finally
            {
                Monitor.Exit(Devices);
            }

            // The summaries are written after the lock is released, using the final list count.
            if (nConnects > 0)
            {
                this.Logger.Warning("ListClients: {0} подключилось ({1} / {2})", nConnects, Devices.Count,
                    m_server.CMLDeviceCount);
            }
            if (nDisconnects > 0)
            {
                this.Logger.Warning("ListClients: {0} отключилось ({1} / {2})", nDisconnects, Devices.Count,
                    m_server.CMLDeviceCount);
            }
        }

        /// <summary>
        /// Handler for DeviceRemoved; closes the server side of a connection whose device was
        /// removed from the list by endpoint.
        /// </summary>
        private void DeviceRemoved(DeviceRemovedEventArgs e)
        {
            if (m_server != null)
            {
                m_server.CloseConnection(e.Endpoint);
            }
        }

        /// <summary>
        /// Called while the Devices lock is held, so ConnectedDeviceClosed handlers run inside that
        /// lock.
        /// </summary>
        private void OnConnectedDeviceClose(ConnectedDevice device)
        {
            if (ConnectedDeviceClosed != null)
            {
                ConnectedDeviceClosed(this, new ConnectedDeviceEventArgs{Device = device});
            }
        }
    }
}
