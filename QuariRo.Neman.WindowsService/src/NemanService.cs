/*
 * A Windows service that, on start, creates an EvMan sender from the INI file's host and port and
 * a connection control built with the ReconnectFilterInterval setting. It then starts one network
 * listener for each enabled event-source config read from the database, and the sender and
 * connection control are shared by every source. If the config read returns null or any step
 * throws, a 30-second timer reruns source creation. Stopping the service disposes the retry timer,
 * stops the sender, then disposes and empties the source list.
 */
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.EvMan;
using QuariRo.Common.EventSources;
using QuariRo.Common.Logging;
using QuariRo.Neman.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Timers;

namespace QuariRo.Neman.WindowsService
{
    public class NemanService : ServiceBase
    {
        static readonly AndromedaLogger Logger = new AndromedaLogger("NemanService");
        /// <summary>
        /// Holds only sources whose server started, because a source is added after Start succeeds;
        /// retries run on the timer's thread.
        /// </summary>
        SynchronizedCollection<NemanEventSource> EventSources;
        EvManSender EvMan;
        Common.DeviceConnectionControl ConnectionControl;

        public NemanService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                EventSources = new SynchronizedCollection<NemanEventSource>();
                // The sender must exist before ConnectionControl and the sources, since both are
                // given EvMan.
                CreateEvManMessenger();
                // The setting's default value is 120.
                ConnectionControl = new Common.DeviceConnectionControl(Logger, EvMan, Properties.Settings.Default.ReconnectFilterInterval);
                CreateEventSources();
                Logger.Warning("Service started");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "OnStart");
            }
        }

        protected override void OnStop()
        {
            try
            {
                if (m_tmrWaitAndRestart != null) { m_tmrWaitAndRestart.Dispose(); m_tmrWaitAndRestart = null; }
                // Caught separately so a failing sender stop still lets the sources below be
                // disposed.
                try { if (EvMan != null) EvMan.Stop(false); }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error to disconnect from Event Manager");
                }
                if (EventSources != null)
                    while (EventSources.Count > 0)
                    {
                        // Always takes index 0, disposing before removing, so the loop ends
                        // exactly when the collection is empty.
                        EventSources[0].Dispose();
                        EventSources.RemoveAt(0);
                    }
                Logger.Warning("Service stopped");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "OnStop");
            }
        }

        private void CreateEventSources()
        {
            try
            {
                List<NemanEventSourceConfig> configs = EventSourceDBWorker.GetNemanEventSourceConfigs();
                if (configs == null) { Wait30SecAndRestart(); return; }

                List<string> hostList = new List<string>();
                hostList.AddRange(
                    NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    .SelectMany(ni => ni.GetIPProperties().UnicastAddresses, (ni, ip) => new { ni, ip })
                    .Where(e => e.ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(e => e.ip.Address.ToString())
                    );

                foreach (NemanEventSourceConfig config in configs)
                {
                    // A retry skips the listeners that an earlier attempt already started.
                    if (config.Enabled && !EventSources.Any(s => s.Config.EventSourceId == config.EventSourceId))
                    {
                        if (!hostList.Contains(config.Host) && config.Host != "0.0.0.0") { Logger.Error("Interface {0} is not available", config.Host); config.Host = "0.0.0.0"; }
                        NemanEventSource es = new NemanEventSource(config, ConnectionControl, this.EvMan);
                        // A source whose server fails to start is disposed, never added, and the
                        // rethrow stops the loop over the remaining configs.
                        try { es.Server.Start(); }
                        catch { es.Dispose(); throw; }
                        EventSources.Add(es);
                    }
                }
            }
            catch
            {
                // Any failure, including one while starting a listener partway through the list,
                // schedules another attempt for the listeners not yet started.
                Wait30SecAndRestart();
            }
        }

        private void Wait30SecAndRestart()
        {
            Logger.Error(AndromedaIniFile.Instance.GetIniFile().Path);
            Logger.Error("There are no event sources");
            // A fresh timer is created for each failure; the interval is 30000 ms.
            m_tmrWaitAndRestart = new System.Timers.Timer(30000);
            m_tmrWaitAndRestart.Elapsed += new ElapsedEventHandler((object e, ElapsedEventArgs r) =>
            {
                // System.Timers.Timer repeats by default, so the handler stops it to run creation
                // once.
                m_tmrWaitAndRestart.Stop();
                m_tmrWaitAndRestart = null;
                CreateEventSources();
            });
            m_tmrWaitAndRestart.Start();
        }

        private void CreateEvManMessenger()
        {
            try
            {
                // An existing sender is stopped and dropped before a new one replaces it.
                if (EvMan != null) DestroyEvMan();
                EvMan = new EvManSender(AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort(), Logger);
                EvMan.OnEvManNetworkConnected += OnEvManNetworkConnected;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error in CreateEvManMessenger()");
            }
        }

        private void DestroyEvMan()
        {
            // Called only when EvMan is not null, as checked by its caller.
            EvMan.Stop(false);
            EvMan = null;
            Logger.Error("Forced disconnection from {0}:{1}.", AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort());
        }

        void OnEvManNetworkConnected(EventArgs e)
        {
            Logger.Warning("Connected to {0}:{1}.", AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort());
        }

        #region Designer
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, if any, before the base service cleanup.
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private System.Timers.Timer m_tmrWaitAndRestart;

        private void InitializeComponent()
        {
            this.ServiceName = "Neman Event Source Service";

        }
        #endregion
    }
}
