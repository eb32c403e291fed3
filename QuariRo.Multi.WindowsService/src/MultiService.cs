/*
 * Hosts all enabled event sources as one Windows service. OnStart builds a single EvManSender from
 * the ini file's host and port, then one CommonEventSource per enabled database row, all sharing
 * that sender and the static logger. OnStop stops the sender, then disposes and drops the sources;
 * errors there are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.ComponentModel;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.EventSources;
using QuariRo.Common.EvMan;
using QuariRo.Common.Logging;

namespace QuariRo.Multi.WindowsService
{
    public class MultiService : ServiceBase
    {
        private static readonly AndromedaLogger Logger = new AndromedaLogger("MultiService");

        private EvManSender EvMan;
        private IContainer components;
        /// <summary>
        /// Holds the sources so OnStop can dispose them; the synchronized collection locks around
        /// each call.
        /// </summary>
        private SynchronizedCollection<IDisposable> EventSources = new SynchronizedCollection<IDisposable>();

        public MultiService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // The sender is built first because each source receives it in its constructor; if
                // building it fails, the error is only logged and the sources get whatever EvMan
                // holds, null on a first start.
                CreateEvManMessenger();
                CreateEventSources();
                Logger.Warning("Service started");
            }
            catch (Exception e)
            {
                // Errors are logged and rethrown, so the service does not report Running when
                // startup fails.
                Logger.Error(e, "OnStart");
                throw;
            }
        }

        protected override void OnStop()
        {
            try
            {
                try
                {
                    if (EvMan != null)
                    {
                        EvMan.Stop(false);
                        EvMan = null;
                    }
                }
                catch (Exception exx)
                {
                    Logger.Error(exx, "Error to disconnect from Event Manager");
                }

                if (EventSources != null)
                    while (EventSources.Count > 0)
                    {
                        // Disposes and removes from the front, one at a time, until the collection
                        // is empty.
                        EventSources[0].Dispose();
                        EventSources.RemoveAt(0);
                    }

                Logger.Warning("Service stopped");
            }
            catch (Exception e)
            {
                Logger.Error(e, "OnStop");
            }
        }

        #region clines

        private void CreateEvManMessenger()
        {
            try
            {
                var EvManHost = AndromedaIniFile.Instance.GetEvManHost();
                var EvManPort = AndromedaIniFile.Instance.GetEvManPort();

                // A sender left over from an earlier start is stopped before a new one replaces
                // it.
                if (EvMan != null)
                {
                    EvMan.Stop(false);
                    EvMan = null;
                    Logger.Error("Forced disconnection from {0}:{1}.", EvManHost, EvManPort);
                }

                EvMan = new EvManSender(EvManHost, EvManPort, Logger);
                EvMan.OnEvManNetworkConnected += e => { Logger.Warning("EvMan: Connected to {0}:{1}.", EvManHost, EvManPort); };
                EvMan.OnEvManNetworkDisconnected += e => { Logger.Warning("EvMan: Disconnected to {0}:{1}.", EvManHost, EvManPort); };
            }
            catch (Exception e)
            {
                Logger.Error(e, "EvMan: Creation error.");
            }
        }

        private void CreateEventSources()
        {
            // Each constructor makes its first connect attempt synchronously, so OnStart waits on
            // every open; a source that fails stays in the list and keeps retrying on its own
            // timer.
            foreach (var config in EventSourceDBWorker.GetCommonEventSourceConfigs().Where(a => a.Enabled).ToList())
            {
                var eventSource = new CommonEventSource(config, EvMan, Logger);
                EventSources.Add(eventSource);
            }
        }

        #endregion

        /// <summary>
        /// Only designer components are freed here; event sources are released in OnStop.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            // 
            // MultiService
            // 
            this.ServiceName = "C.Nord Multi Event Source";
        }
    }
}
