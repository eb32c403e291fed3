/*
 * Runs a Windows service that listens for CML devices on configured TCP endpoints, checks them
 * against the database and forwards their events as encoded text messages to EvMan. On start it
 * builds one CMLEventSource per usable config and routes each server's callbacks into
 * OnCMLServerNetworkEvent. From there, received bytes go through ProcessCMLServerData and
 * ProcessCMLResult to one handler per message type. Every outgoing event joins a shared queue,
 * only its head is ever sent, and the head is dropped only when EvMan confirms receipt; a timeout
 * timer forces a reconnect when no receipt comes. Two dictionaries, locked on
 * m_DisconnectedDevices, hold back connection-loss and restore events so short outages and
 * connection takeovers produce none, and periodic timers check sockets, close inactive devices,
 * age those filters and push database commands.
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
using System.Timers;
using QuariRo.CML.Common;
using QuariRo.CML.Network;
using QuariRo.CML.WindowsService.Controllers;
using QuariRo.CML.WindowsService.Models;
using QuariRo.Common;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.EventSources;
using QuariRo.Common.Logging;

namespace QuariRo.CML.WindowsService
{
    /// <summary>
    /// All runtime state lives in instance fields created by OnStart, which must run before any
    /// timer or network callback; those callbacks return early only while _eventSources is still
    /// null and otherwise use the other collections directly.
    /// </summary>
    public class CMLService : ServiceBase
    {
        /// <summary>
        /// Максимальный интервал дисконнекта для фильтрации
        /// </summary>
        private int m_DisconnectFilterInterval = 120;
        /// <summary>
        /// Максимальный интервал реконнекта для фильтрации
        /// </summary>
        private int m_ReconnectFilterInterval = 5;

        /// <summary>
        /// Таймер отправки сообщений в КДП
        /// </summary>
        private Timer m_evManTimeoutTimer = null;
        /// <summary>
        /// Очередь сообщений для КДП
        /// </summary>
        private PendingEvManEvents m_eventsForEvMan = null;
        /// <summary>
        /// Обработчик подключения к КДП
        /// </summary>
        private EvManMessenger m_evManMessenger = null;
        /// <summary>
        /// True only between a connect or a receipt and the next send, so at most one message is
        /// ever waiting for a receipt; every disconnect, failure and teardown path clears it.
        /// </summary>
        private bool m_allowSendToEvMan = false;

        #region constants

        /// <summary>
        /// Each value below is a multiple of 65536 plus a small number; IsNordGSM compares a
        /// device's HWVERSION with these exact sums, so any other value takes the non-NordGSM paths
        /// in ProcessPanelEvent and in command sending.
        /// </summary>
        private const int NordGSM51_HWVersion = 65536 + 5; ///..NordGSM51
        private const int NordGSM52_HWVersion = 131072 + 5; ///..NordGSM52
        private const int NordGSM53_HWVersion = 196608 + 5; ///..NordGSM53
        private const int NordGSM54_HWVersion = 262144 + 5; ///..NordGSM54
        private const int NordGSM55_HWVersion = 327680 + 5; ///..NordGSM55
        private const int NordGSM57_HWVersion = 458752 + 5; ///..NordGSM57
        private const int NordGSM58_HWVersion = 524288 + 5; ///..NordGSM58

        private const int NordGSM181_HWVersion = 65536 + 18; ///..NordGSM181
        private const int NordWRL182_HWVersion = 131072 + 18; ///..NordWRL182
        private const int NordGSMMini131_HWVersion = 65536 + 13; ///..NordGSMMini131
        private const int NordGSMMini132_HWVersion = 131072 + 13; ///..NordGSMMini132
        private const int NordGSMMini133_HWVersion = 196608 + 13; ///..NordGSMMini133
        private const int NordGSMAir151_HWVersion = 65536 + 15; ///..NordGSMAir151
        private const int NordGSMAir152_HWVersion = 131072 + 15; ///..NordGSMAir152
        private const int NordRFLAN_HWVersion = 9; ///..NordRFLan

        private const int NordProB315_411_HWVersion = 65536 + 41; ///..NordProB315_411
        private const int NordProB316_511_HWVersion = 65536 + 51; ///..NordProB316_511
        private const int NordProB317_311_HWVersion = 65536 + 31; ///..NordProB317_311

        private const int NordProAirC315_412_HWVersion = 131072 + 41; ///..NordProAirC315_412
        private const int NordProAirC316_512_HWVersion = 131072 + 51; ///..NordProAirC316_512
        private const int NordProAirC317_312_HWVersion = 131072 + 31; ///..NordProAirC317_312

        private const int NordMaxB514_301_HWVersion = 65536 + 30; ///..NordMaxB514_301
        private const int NordMaxB515_401_HWVersion = 65536 + 40; ///..NordMaxB515_401
        private const int NordMaxB516_501_HWVersion = 65536 + 50; ///..NordMaxB516_501

        private const int NordMaxAirC514_302_HWVersion = 131072 + 30; ///..NordMaxAirC514_302
        private const int NordMaxAirC515_402_HWVersion = 131072 + 40; ///..NordMaxAirC515_402
        private const int NordMaxAirC516_502_HWVersion = 131072 + 50; ///..NordMaxAirC516_502

        private const int NordMaxLTEB561_303_HWVersion = 196608 + 30; ///..NordMaxLTEB561_303
        private const int NordMaxLTEB562_503_HWVersion = 196608 + 50; ///..NordMaxLTEB562_503
        private const int NordMaxLTEB563_403_HWVersion = 196608 + 40; ///..NordMaxLTEB563_403

        private const int NordMaxAirLTEC561_304_HWVersion = 262144 + 30; ///..NordMaxAirLTEC561_304
        private const int NordMaxAirLTEC562_504_HWVersion = 262144 + 50; ///..NordMaxAirLTEC562_504
        private const int NordMaxAirLTEC563_404_HWVersion = 262144 + 40; ///..NordMaxAirLTEC563_404

        private const int SoyuzLTEG461_521_HWVersion = 65536 + 52; ///..SoyuzLTEG461_521
        private const int SoyuzLTEG462_222_HWVersion = 131072 + 22; ///..SoyuzLTEG462_222

        private const int NordMiniD331_532_HWVersion = 131072 + 53; ///..NordMiniD331_532
        private const int NordMiniAirF331_552_HWVersion = 131072 + 55; ///..NordMiniAirF331_552

        private const int NordProB331_513_HWVersion = 196608 + 51; ///..NordProB331_513
        private const int NordProAirC331_514_HWVersion = 262144 + 51; ///..NordProAirC331_514
        private const int NordProAirC332_515_HWVersion = 327680 + 51; ///..NordProAirC332_515

        private const int NordMaxB531_505_HWVersion = 327680 + 50; ///..NordMaxB531_505
        private const int NordMaxAirC531_506_HWVersion = 393216 + 50; ///..NordMaxAirC531_506

        private const int SergeantGSMG231_592_HWVersion = 131072 + 59; ///..SergeantGSMG231_592

        #endregion

        #region Timers

        /// <summary>
        /// Socket check every 5 s, one-shot 30 s retry of CreateCMLServers, inactivity and filter
        /// check every 5 s, command push every 2 s; each periodic handler stops its own timer while
        /// it runs, so runs never overlap.
        /// </summary>
        private Timer m_checkSocketsTimer = null;
        private Timer m_tmrWaitAndRestart = null;
        private Timer m_checkConnectedDevicesTimer = null;
        private Timer m_SendCMLCommandTimer = null;

        #endregion
        /// <summary>
        /// One entry per listening server; every server callback finds its source by comparing
        /// Server references, so a source must be in this collection before its server starts
        /// listening.
        /// </summary>
        private SynchronizedCollection<CMLEventSource> _eventSources = null;
        /// <summary>
        /// Maps object number (ACCNUM plus ObjectNumberShift) to the moment its connection was
        /// lost; while an entry exists, that loss has not yet been reported to EvMan.
        /// </summary>
        private Dictionary<uint, DateTime> m_DisconnectedDevices = null;
        /// <summary>
        /// Maps object number to the moment its old connection was replaced by a new one with the
        /// same IDC; while the entry exists, the next DeviceDisconnected for that number is
        /// absorbed.
        /// </summary>
        private Dictionary<uint, DateTime> m_ReconnectedDevices = null;

        private IContainer components = null;

        /// <summary>
        /// Service-wide logger; each CMLEventSource also carries its own Logger, which is used for
        /// messages about that source's devices.
        /// </summary>
        private static readonly AndromedaLogger logger = new AndromedaLogger("CMLWindowsService");

        /// <summary>
        /// Only sets the service name; every collection, timer and server is created in OnStart.
        /// </summary>
        public CMLService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // The collections are created before the timers start because the timer handlers
                // check only _eventSources for null. Servers are created last, so the first ticks
                // may see an empty collection.
                m_eventsForEvMan = new PendingEvManEvents();
                _eventSources = new SynchronizedCollection<CMLEventSource>();
                m_DisconnectedDevices = new Dictionary<uint, DateTime>();
                m_ReconnectedDevices = new Dictionary<uint, DateTime>();

                m_checkSocketsTimer = new Timer { Interval = 5 * 1000 };
                m_checkSocketsTimer.Elapsed += CheckSockets;
                m_checkSocketsTimer.Start();

                m_checkConnectedDevicesTimer = new Timer { Interval = 5 * 1000 };
                m_checkConnectedDevicesTimer.Elapsed += OnCheckConnectedDevicesTimer;
                m_checkConnectedDevicesTimer.Start();

                m_SendCMLCommandTimer = new Timer { Interval = 2 * 1000 };
                m_SendCMLCommandTimer.Elapsed += OnSendCMLCommandTimer;
                m_SendCMLCommandTimer.Start();

                // CreateCMLServers catches its own failures and retries after 30 s, so the catch
                // below sees only errors from the setup above.
                CreateCMLServers();
            }
            catch (Exception exc)
            {
                logger.Error(exc, "OnStart");
            }
        }
        
        /// <summary>
        /// Every 2 s, asks the database for the next pending command of each authenticated NordGSM
        /// device and sends at most one command per device per tick; stopping the timer for the
        /// whole run keeps a slow database from causing overlapping runs.
        /// </summary>
        private void OnSendCMLCommandTimer(object sender, ElapsedEventArgs e)
        {
            if (_eventSources == null) { return; }

            m_SendCMLCommandTimer.Stop();
            try
            {
                // An exception inside one source ends that source's device loop but is logged
                // here, and the loop goes on with the next source.
                foreach (CMLEventSource server in _eventSources.Where(server => server != null))
                {
                    try
                    {
                        foreach ( ConnectedDevice device in server.Devices.Where(device => device != null && IsNordGSM(device.HWVERSION) && device.Authenticated))
                        {
                            SendCommandOrSetting(server.Server, device, server.Logger);
                        }
                    }
                    catch (Exception exc)
                    {
                        logger.Error(exc, "OnSendCMLCommandTimer");
                    }
                }
            }
            finally
            {
                m_SendCMLCommandTimer.Start();
            }
        }

        /// <summary>
        /// A controller is created and disposed on every attempt, even when CMLCommandGetNext,
        /// keyed by the device's IDC, returns nothing. The parameter named logger hides the static
        /// field, so errors go to the source's logger and never reach the timer.
        /// </summary>
        private void SendCommandOrSetting(QuariRo.CML.Network.CMLServer server, ConnectedDevice device, ILogger logger)
        {
            try
            {
                using (SendCommandController controller = new SendCommandController(server, device, logger))
                {
                    CMDCommandModel command = DBWorker.CMLCommandGetNext(device.IDC);
                    if (command != null)
                    {
                        controller.Send(command);
                    }
                }
            }
            catch (Exception exc)
            {
                logger.Error(exc, "SendCommandOrSetting: {0}", device);
            }
        }

        /// <summary>
        /// Tears down any existing messenger first so that only one set of handlers is ever
        /// attached, then reads host and port from the ini file afresh and starts connecting.
        /// </summary>
        private void CreateEvManMessenger()
        {
            try
            {
                if (m_evManMessenger != null)
                {
                    DestroyEvMan();
                }
                m_evManMessenger = new EvManMessenger(AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort());
                // All handlers are attached before Connect, so a result reported during the call
                // itself is not missed.
                m_evManMessenger.OnEvManConfirmReceive += EvManConfirmReceive;
                m_evManMessenger.OnEvManNetworkConnected += OnEvManNetworkConnected;
                m_evManMessenger.OnEvManNetworkConnectionFail += OnEvManNetworkConnectionFail;
                m_evManMessenger.OnEvManNetworkDisconnected += OnEvManNetworkDisconnected;
                m_evManMessenger.OnEvManNetworkException += OnEvManNetworkException;
                m_evManMessenger.OnEvManResend += OnEvManResend;
                m_evManMessenger.OnEvManDataSent += OnEvManDataSent;
                m_evManMessenger.OnEvManSendFail += OnEvManSendFail;
                m_evManMessenger.Connect();
            }
            catch (Exception exc)
            {
                logger.Error(exc, "CreateEvManMessenger");
            }
        }

        /// <summary>
        /// Creates the timer once and afterwards only restarts it, so every call leaves a single 5
        /// s countdown running from that moment; callers that need 10 s stop the timer and set
        /// Interval themselves.
        /// </summary>
        private void CreateEvManTimeoutTimer()
        {
            if (m_evManTimeoutTimer == null)
            {
                m_evManTimeoutTimer = new Timer
                {
                    Interval = 5000
                };
                m_evManTimeoutTimer.Elapsed += TimeoutTimer_Elapsed;
            }
            m_evManTimeoutTimer.Stop();
            m_evManTimeoutTimer.Interval = 5000;
            m_evManTimeoutTimer.Start();
        }

        /// <summary>
        /// Behaves as a one-shot timer. A missing or disconnected messenger is rebuilt at once,
        /// while a connected one that let the 5 s receipt deadline pass is dropped and the timer
        /// rearmed for 10 s; on that tick the messenger is null and the first branch reconnects.
        /// </summary>
        private void TimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_evManTimeoutTimer.Stop();

            if (m_evManMessenger == null || (!m_evManMessenger.Connected))
            {
                CreateEvManMessenger();
            }
            else
            {
                DestroyEvMan();
                m_evManTimeoutTimer.Interval = 10000;
                m_evManTimeoutTimer.Start();
            }
        }

        /// <summary>
        /// Blocks further sends until EvManConfirmReceive arrives and arms the 5 s receipt
        /// deadline.
        /// </summary>
        private void OnEvManDataSent(EventArgs e)
        {
            m_allowSendToEvMan = false;
            CreateEvManTimeoutTimer();
        }

        /// <summary>
        /// When sending is not currently allowed, the failure is ignored and any running countdown
        /// is left as it is; otherwise the 5 s countdown restarts, leading to a reconnect if
        /// nothing else arrives.
        /// </summary>
        private void OnEvManSendFail(EventArgs e)
        {
            if (m_allowSendToEvMan)
            {
                logger.Warning("Ошибка отправки события.");
                CreateEvManTimeoutTimer();
            }
        }

        /// <summary>
        /// Sends the same queue head again, since only a receipt removes it, and restarts the 5 s
        /// receipt deadline.
        /// </summary>
        private void OnEvManResend(EventArgs e)
        {
            m_evManTimeoutTimer.Stop();

            SendToEvMan();
            CreateEvManTimeoutTimer();
        }

        private void OnEvManNetworkException(EvManNetworkErrorEventArgs e)
        {
            logger.Error("OnEvManNetworkException: {0}", e.ReceivedException);
            // reconnect by the timeout timer (5 s), not at once: an unreachable EvMan would loop without pause
            CreateEvManTimeoutTimer();
        }

        /// <summary>
        /// Dereferences both m_evManMessenger and m_evManTimeoutTimer, so both must exist.
        /// Unsubscribing every handler stops late callbacks of the old messenger from touching the
        /// flag or timer, and clearing the field makes the next timeout or Send call build a new
        /// messenger; queued messages stay.
        /// </summary>
        private void DestroyEvMan()
        {
            m_allowSendToEvMan = false;
            m_evManTimeoutTimer.Stop();
            m_evManMessenger.Disconnect();
            m_evManMessenger.OnEvManConfirmReceive -= EvManConfirmReceive;

            m_evManMessenger.OnEvManNetworkConnected -= OnEvManNetworkConnected;
            m_evManMessenger.OnEvManNetworkConnectionFail -= OnEvManNetworkConnectionFail;
            m_evManMessenger.OnEvManNetworkDisconnected -= OnEvManNetworkDisconnected;
            m_evManMessenger.OnEvManNetworkException -= OnEvManNetworkException;
            m_evManMessenger.OnEvManResend -= OnEvManResend;
            m_evManMessenger.OnEvManDataSent -= OnEvManDataSent;
            m_evManMessenger.OnEvManSendFail -= OnEvManSendFail;

            m_evManMessenger = null;

            logger.Warning("Принудительно отключен от {0}:{1}.",
                AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort());
        }

        /// <summary>
        /// Waits 10 s; the timeout handler then finds the messenger not connected and calls
        /// CreateEvManMessenger.
        /// </summary>
        private void OnEvManNetworkDisconnected(EventArgs e)
        {
            m_allowSendToEvMan = false;
            m_evManTimeoutTimer.Stop();
            m_evManTimeoutTimer.Interval = 10000;
            m_evManTimeoutTimer.Start();
            logger.Warning("Отключен от {0}:{1}.",
                AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort());
        }

        /// <summary>
        /// The retry goes through TimeoutTimer_Elapsed after 5 s rather than happening immediately.
        /// </summary>
        private void OnEvManNetworkConnectionFail(EventArgs e)
        {
            m_allowSendToEvMan = false;
            logger.Warning("Ошибка подключения к {0}:{1}.",
                AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort());

            m_evManTimeoutTimer.Stop();
            m_evManTimeoutTimer.Interval = 5000;
            m_evManTimeoutTimer.Start();
        }

        /// <summary>
        /// Stops any pending reconnect, allows sending and pushes the current queue head, which is
        /// either a new message or the one whose receipt never came.
        /// </summary>
        private void OnEvManNetworkConnected(EventArgs e)
        {
            m_evManTimeoutTimer.Stop();
            m_allowSendToEvMan = true;
            logger.Info("Подключен к {0}:{1}.",
                AndromedaIniFile.Instance.GetEvManHost(), AndromedaIniFile.Instance.GetEvManPort());
            SendToEvMan();
        }

        /// <summary>
        /// The receipt is taken to confirm index 0, the only message ever in flight, so that head
        /// is removed and the next one goes out; with an empty queue only the flag is set, and the
        /// next Send call sends at once.
        /// </summary>
        private void EvManConfirmReceive(EventArgs e)
        {
            logger.Info("Получена квитанция");
            m_evManTimeoutTimer.Stop();
            m_allowSendToEvMan = true;
            if ((m_eventsForEvMan != null) && (m_eventsForEvMan.Count > 0))
            {
                m_eventsForEvMan.RemoveAt(0);
                SendToEvMan();
            }
        }

        /// <summary>
        /// Sends only the head and never removes it. Only the queue is checked for null, so callers
        /// must ensure m_evManMessenger exists; when any condition fails, the message waits in the
        /// queue for the next connect or receipt.
        /// </summary>
        private void SendToEvMan()
        {
            if ((m_eventsForEvMan != null)&&(m_evManMessenger.Connected) &&(m_eventsForEvMan.Count> 0)&& m_allowSendToEvMan)
            {
                m_evManMessenger.SendToServer(m_eventsForEvMan[0]);
            }
        }

        /// <summary>
        /// Reports at most one expired outage per call: the first entry older than
        /// m_DisconnectFilterInterval gets ZZWF stamped with its original loss time, is removed,
        /// and the method returns at once, so the removal never disturbs a continuing foreach. With
        /// the 5 s timer, ten expired entries take about 50 s to drain. Exceptions are caught and
        /// ignored.
        /// </summary>
        private void CheckDisconnectedDevice()
        {
            // оба фильтра меняют и таймер, и сетевые потоки: доступ к ним под одной блокировкой
            lock (m_DisconnectedDevices)
            {
                try
                {
                    foreach (var item in m_DisconnectedDevices)
                    {
                        if ((DateTime.Now - item.Value).TotalSeconds > m_DisconnectFilterInterval)
                        {
                            SendObjectSysEventToEventManager("ZZWF", item.Key, item.Value);
                            m_DisconnectedDevices.Remove(item.Key);
                            logger.Info("CheckDisconnectedDevice: Объект {0} удален из фильтра переподключений", item.Key);
                            return;
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Uses the same one-per-call pattern for the takeover filter, but an expired entry is
        /// dropped without sending any event.
        /// </summary>
        private void CheckReconnectedDevice()
        {
            lock (m_DisconnectedDevices)
            {
                try
                {
                    foreach (var item in m_ReconnectedDevices)
                    {
                        if ((DateTime.Now - item.Value).TotalSeconds > m_ReconnectFilterInterval)
                        {
                            m_ReconnectedDevices.Remove(item.Key);
                            logger.Info("CheckReconnectedDevice: Объект {0} удален из фильтра повторных подключений", item.Key);
                            return;
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Searches every source, not only the new device's own, for another device with the same
        /// non-empty IDC, excluding newDevice, and takes the first match. The old device's object
        /// number uses the shift of the source it belongs to.
        /// </summary>
        private void CloseExistingDeviceConnection(ConnectedDevice newDevice, string sID)
        {
            ConnectedDevice deviceToClose = null;
            CMLEventSource eventSource = null;
            foreach (CMLEventSource source in _eventSources)
            {
                if (source.Devices.Count(x => !string.IsNullOrEmpty(x.IDC) && x.IDC == sID && x != newDevice) > 0)
                {
                    eventSource = source;
                    deviceToClose = source.Devices.First(x => !string.IsNullOrEmpty(x.IDC) && x.IDC == sID && x != newDevice);
                    break;
                }

            }
            if (deviceToClose != null)
            {
                logger.Warning("Повторное подключение.\n Существующее подключение: {0}\n Новое подключение: {1}\n Существующее подключение будет закрыто.", deviceToClose, newDevice);
                uint objectNumber = deviceToClose.ACCNUM + eventSource.Config.ObjectNumberShift;
                // Records the takeover before closing: a loss entry, then a reconnect entry. If
                // closing raises ConnectedDeviceClosed, its DeviceDisconnected only consumes the
                // reconnect entry, and when the new device passes its check, DeviceConnected
                // removes the fresh loss entry, so the handover sends neither ZZWF nor ZZWE.
                DeviceDisconnected(objectNumber);
                DeviceReconnected(objectNumber);
                // Closing comes last so the filters already hold the takeover when any close
                // notification arrives.
                eventSource.Server.CloseConnection(deviceToClose.Endpoint);
            }

        }

        /// <summary>
        /// Decides the restore event. An object with no pending outage gets ZZWE now; one whose
        /// outage exceeded m_DisconnectFilterInterval and is still unreported gets ZZWF with the
        /// loss time, then ZZWE; a shorter outage is removed silently. Example: lost 10:00:00, back
        /// 10:03:00 before the timer reported it, so ZZWF 10:00:00 then ZZWE 10:03:00 are queued in
        /// that order.
        /// </summary>
        private void DeviceConnected(uint objectNumber)
        {
            lock (m_DisconnectedDevices)
            {
                DateTime disconnectTime;
                if (!m_DisconnectedDevices.TryGetValue(objectNumber, out disconnectTime))
                {
                    SendObjectSysEventToEventManager("ZZWE", objectNumber, DateTime.Now);
                    return;
                }
                if ((DateTime.Now - disconnectTime).TotalSeconds > m_DisconnectFilterInterval)
                {
                    SendObjectSysEventToEventManager("ZZWF", objectNumber, disconnectTime);
                    SendObjectSysEventToEventManager("ZZWE", objectNumber, DateTime.Now);
                }
                m_DisconnectedDevices.Remove(objectNumber);
                logger.Info("DeviceConnected: Объект {0} удален из фильтра переподключений", objectNumber);
            }
        }
        /// <summary>
        /// A pending takeover entry absorbs this disconnect because it belongs to the replaced
        /// connection. A repeat disconnect of an object already waiting keeps the first loss time
        /// and reports and removes it only when expired; a first disconnect starts the wait. Add
        /// cannot meet a duplicate key because TryGetValue failed under the same lock.
        /// </summary>
        private void DeviceDisconnected(uint objectNumber)
        {
            lock (m_DisconnectedDevices)
            {
                if (m_ReconnectedDevices.ContainsKey(objectNumber))
                {
                    m_ReconnectedDevices.Remove(objectNumber);
                    logger.Info("DeviceDisconnected: Объект {0} удален из фильтра повторных подключений", objectNumber);
                    return;
                }
                DateTime disconnectTime;
                if (m_DisconnectedDevices.TryGetValue(objectNumber, out disconnectTime))
                {
                    if ((DateTime.Now - disconnectTime).TotalSeconds > m_DisconnectFilterInterval)
                    {
                        SendObjectSysEventToEventManager("ZZWF", objectNumber, disconnectTime);
                        m_DisconnectedDevices.Remove(objectNumber);
                        logger.Info("DeviceDisconnected: Объект {0} удален из фильтра переподключений", objectNumber);
                    }
                    return;
                }
                m_DisconnectedDevices.Add(objectNumber, DateTime.Now);
                logger.Info("DeviceDisconnected: Объект {0} добавлен в фильтр переподключений", objectNumber);
            }
        }
        /// <summary>
        /// Removing before Add means a second takeover within the window refreshes the timestamp
        /// instead of throwing on a duplicate key.
        /// </summary>
        private void DeviceReconnected(uint objectNumber)
        {
            lock (m_DisconnectedDevices)
            {
                if (m_ReconnectedDevices.ContainsKey(objectNumber))
                {
                    m_ReconnectedDevices.Remove(objectNumber);
                    logger.Info("DeviceReconnected: Объект {0} удален из фильтра повторных подключений", objectNumber);
                }
                m_ReconnectedDevices.Add(objectNumber, DateTime.Now);
                logger.Info("DeviceReconnected: Объект {0} добавлен в фильтр повторных подключений", objectNumber);
            }
        }
        /// <summary>
        /// Devices with ACCNUM 0 never enter the filters, and a sender that is not a CMLEventSource
        /// is ignored.
        /// </summary>
        private void OnEventSourceConnectedDeviceClosed(object sender, ConnectedDeviceEventArgs e)
        {
            CMLEventSource eventSource = sender as CMLEventSource;
            if ((eventSource != null) && (e.Device.ACCNUM != 0))
            {
                DeviceDisconnected(e.Device.ACCNUM + eventSource.Config.ObjectNumberShift);
            }
        }

        /// <summary>
        /// Корректирует время события на -1 сек в случае рестарта по выключению питания
        /// </summary>
        /// <param name="eventCode">Код события</param>
        /// <param name="datetime">Время, сообщенное в событии</param>
        private static DateTime ChangeTimeByEventCode(string eventCode, DateTime datetime)
        {
            // ToUpper makes the match case-insensitive. The shift happens before formatting, so
            // 12:00:00 is sent as 11:59:59, and a midnight time rolls back into the previous day.
            if (eventCode.ToUpper() == "E470")
            {
                return datetime.AddSeconds(-1);
            }
            else
            {
                return datetime;
            }
        }
        
        /// <summary>
        /// Builds a system event about the source itself, with fixed 00 and 1 in place of the
        /// config's channel values, InternalNumber in the first six-digit slot and the object
        /// number in the trailing slot. Example: InternalNumber 7, ZZWG, object 1234, 09:05:03 on
        /// day 4 of month 3 gives 5001 18000007ZZWG00123409:05:03-04/03 plus the code-20 character;
        /// no year is ever sent.
        /// </summary>
        public void SendEventSourceSysEventToEventManager(BaseEventSourceConfig config, string eventCode, uint objectNumber, DateTime dateTime)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('5');
            sb.AppendFormat("{0:00}", 0);
            sb.AppendFormat("{0}", 1);
            sb.Append(" 18");
            sb.AppendFormat("{0:000000}", config.InternalNumber);
            sb.Append(eventCode);
            sb.AppendFormat("{0:000000}", objectNumber);
            sb.AppendFormat("{0:00}:{1:00}:{2:00}-{3:00}/{4:00}", dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Day, dateTime.Month);
            sb.Append((char)20);

            byte[] buffer = Encoding.UTF8.GetBytes(sb.ToString());
            m_eventsForEvMan.Add(buffer);
            // The message is queued even when no messenger exists; then the only action is to
            // create one, and the queued message goes out when OnEvManNetworkConnected sends the
            // head.
            if (m_evManMessenger != null)
            {
                logger.Info("Ready: {0} ({1})", sb.ToString(), m_eventsForEvMan.Count);
                SendToEvMan();
            }
            else
            {
                logger.Error("SendEventSourceSysEventToEventManager: No EvMan connection");
                CreateEvManMessenger();
            }
        }

        /// <summary>
        /// Same layout as the event-source variant, but the object number fills the first six-digit
        /// slot and the trailing slot is always 000000. Example: object 42, ZZWF, 23:59:58 gives
        /// 5001 18000042ZZWF000000 followed by the time, day/month and the code-20 character.
        /// </summary>
        public void SendObjectSysEventToEventManager(string eventCode, uint objectNumber, DateTime dateTime)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('5');
            sb.AppendFormat("{0:00}", 0);
            sb.AppendFormat("{0}", 1);
            sb.Append(" 18");
            sb.AppendFormat("{0:000000}", objectNumber);
            sb.Append(eventCode);
            sb.AppendFormat("{0:000000}", 0);
            sb.AppendFormat("{0:00}:{1:00}:{2:00}-{3:00}/{4:00}", dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Day, dateTime.Month);
            sb.Append((char)20);

            byte[] buffer = Encoding.UTF8.GetBytes(sb.ToString());
            // As in the other senders, queueing happens first, so an event raised while EvMan is
            // down is kept and sent after the next connect.
            m_eventsForEvMan.Add(buffer);
            if (m_evManMessenger != null)
            {
                logger.Info("Ready: {0} ({1})", sb.ToString(), m_eventsForEvMan.Count);
                SendToEvMan();
            }
            else
            {
                logger.Error("SendObjectSysEventToEventManager: No EvMan connection");
                CreateEvManMessenger();
            }
        }

        /// <summary>
        /// Отправка события в ПЦН
        /// </summary>
        /// <param name="objectNumber">Номер объекта</param>
        /// <param name="eventCode">Код события</param>
        /// <param name="partNumber">Номер раздела</param>
        /// <param name="zoneUser">Номер шлейфа, или код пользователя</param>
        /// <param name="dateTime">Дата и время</param>
        /// <param name="config">настройки CML-источника событий</param>
        public void SendToEventManager(uint objectNumber, string eventCode, uint partNumber, uint zoneUser, DateTime dateTime, BaseEventSourceConfig config)
        {
            // The time correction runs before the time is formatted, so the shifted value is the
            // one EvMan sees.
            dateTime = ChangeTimeByEventCode(eventCode, dateTime);
            StringBuilder sb = new StringBuilder();
            // Both header fields come from the config: ChannelNum padded to two digits and
            // ChannelType.Index as written. Part and zone/user are at least three uppercase hex
            // digits each. Example: channel 3, type index 2, object 1234, code E130, part 1, zone
            // 10 gives 5032 18001234E13000100A, then time and the code-20 character.
            sb.Append('5');
            sb.AppendFormat("{0:00}", config.ChannelNum);
            sb.AppendFormat("{0}", config.ChannelType.Index);
            sb.Append(" 18");
            sb.AppendFormat("{0:000000}", objectNumber);
            sb.Append(eventCode);
            sb.Append(partNumber.ToString("X3"));
            sb.Append(zoneUser.ToString("X3"));
            sb.AppendFormat("{0:00}:{1:00}:{2:00}-{3:00}/{4:00}", dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Day, dateTime.Month);
            sb.Append((char)20);

            byte[] buffer = Encoding.UTF8.GetBytes(sb.ToString());
            m_eventsForEvMan.Add(buffer);
            if (m_evManMessenger != null)
            {
                logger.Info("Ready: {0} ({1})", sb.ToString(), m_eventsForEvMan.Count);
                SendToEvMan();
            }
            else
            {
                logger.Error("SendToEventManager: No EvMan connection");
                CreateEvManMessenger();
            }
        }

        public void SendToEventManager(uint objectNumber, uint eventCode, uint partNumber, uint zoneUser, DateTime dateTime, BaseEventSourceConfig config)
        {
            // The code becomes at least four uppercase hex digits, for example 0x1A3 gives 01A3,
            // before the string overload builds the message.
            SendToEventManager(objectNumber, string.Format("{0:X4}", eventCode), partNumber, zoneUser, dateTime, config);
        }

        /// <summary>
        /// Проверка передатчика в базе
        /// </summary>
        /// <param name="objectNumber">Номер объекта</param>
        /// <param name="systemEventCode">Событие журнала CONAN, отсылаемое в КСПД</param>
        private bool CheckDeviceTransmitter(uint objectNumber, ACCOUNT acc, out string systemEventCode)
        {
            // Maps the database result to an accept flag and an optional system event. -1 still
            // accepts but reports ZZWG; 0 and 1 accept and store IDC, CSN and versions through
            // RegisterTransmitterID; -3 and -2 reject with ZZWH or ZZWI; int.MinValue, any other
            // value and any exception reject with no event. The out value starts empty, so every
            // return path leaves it set.
            systemEventCode = string.Empty;
            try
            {
                int retCode = DBWorker.CheckDeviceTransmitter(objectNumber, acc.IDCAsString);

                switch (retCode)
                {
                    case int.MinValue:
                        {
                            logger.Error("Ошибка при проверке передатчика. ACCOUNT: {0}", objectNumber);
                            return false;
                        }
                    case -3:
                        {
                            logger.Warning("Передатчик {0} есть в базе, но за ним закреплен другой идентификатор", objectNumber);
                            systemEventCode = "ZZWH";
                            return false;
                        }
                    case -2:
                        {
                            logger.Warning("Передатчик {0}:{1} есть в базе, но он закреплен за другим объектом", objectNumber, acc.IDCAsString);
                            systemEventCode = "ZZWI";
                            return false;
                        }
                    case -1:
                        {
                            logger.Warning("Передатчика {0} нет в базе или у него другой тип оборудования", objectNumber);
                            systemEventCode = "ZZWG";
                            return true;
                        }
                    case 0:
                        {
                            DBWorker.RegisterTransmitterID(objectNumber, acc.IDCAsString, acc.CSN, acc.HWVERSION, acc.SWVERSION);
                            return true;
                        }
                    case 1:
                        {
                            DBWorker.RegisterTransmitterID(objectNumber, acc.IDCAsString, acc.CSN, acc.HWVERSION, acc.SWVERSION);
                            return true;
                        }
                    default: break;
                }
                return false;
            }
            catch (Exception exc)
            {
                logger.Error("CheckDeviceTransmitter. {0} {1}: {2}", exc.TargetSite.Name, exc.GetType(), exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Handles an ACCOUNT message. A device without an IDC is closed outright; a passing check
        /// authenticates the device and clears any pending outage. A failing check reports its
        /// system event and closes the connection. Returning false stops ProcessCMLResult before it
        /// replies.
        /// </summary>
        private bool ProcessAccount(CMLEventSource eventSource, ConnectedDevice device, ACCOUNT account)
        {
            // The inactivity limit is 2.2 times the configured ping interval, with a floor of 5 s:
            // interval 30 gives 66 s, interval 5 gives 11 s, and interval 3 gives 5 s.
            if (eventSource.Config.PingInterval >= 5)
            {
                device.PingPeriodInSec = (int)(eventSource.Config.PingInterval * 2.2);
            }
            else
            {
                device.PingPeriodInSec = 5;
            }
            if (account.HasIDC)
            {
                // если передатчик уже был подключен, то закроем старое подключение
                CloseExistingDeviceConnection(device, account.IDCAsString);

                uint objectNumber = account.ACCNUM + eventSource.Config.ObjectNumberShift;
                string systemEvent;
                if (CheckDeviceTransmitter(objectNumber, account, out systemEvent))
                {
                    if (!string.IsNullOrEmpty(systemEvent))
                    {
                        // The ZZWG system event of an accepted device is queued before
                        // DeviceConnected may queue ZZWE, so EvMan receives them in that order.
                        SendEventSourceSysEventToEventManager(eventSource.Server.Config, systemEvent, objectNumber, DateTime.Now);
                    }
                    device.Authenticate(account);
                    DeviceConnected(objectNumber);
                    return true;
                }
                if (!string.IsNullOrEmpty(systemEvent))
                {
                    SendEventSourceSysEventToEventManager(eventSource.Server.Config, systemEvent, objectNumber, DateTime.Now);
                }
                eventSource.Server.CloseConnection(device.Endpoint);
                return false;
            }
            // A device without an IDC is reported only in the source's log; no system event is
            // sent to EvMan.
            eventSource.Logger.Error("ProcessAccount. Ошибка авторизации {0}, нет идентификатора ({1})", device.Endpoint, account.ToShortString());
            eventSource.Server.CloseConnection(device.Endpoint);
            return false;
        }

        /// <summary>
        /// Differs from CheckDeviceTransmitter: result 0 accepts without writing anything, result 1
        /// registers the IDC with zero CSN and versions, and -2 has no case, so it reaches the
        /// default and is rejected without a system event.
        /// </summary>
        private bool CheckObjectTransmitter(uint objectNumber, string transmitterID, out string systemEventCode)
        {
            systemEventCode = string.Empty;
            try
            {
                int retCode = DBWorker.CheckObjectTransmitter(objectNumber, transmitterID);

                switch (retCode)
                {
                    case int.MinValue:
                        {
                            logger.Error("Ошибка при проверке объекта. OBJECTNUM: {0}", objectNumber);
                            return false;
                        }
                    case -3:
                        {
                            logger.Warning("Объект {0} есть в базе, но за ним закреплен другой идентификатор передатчика", objectNumber);
                            systemEventCode = "ZZWH";
                            return false;
                        }
                    case -1:
                        {
                            logger.Warning("Объекта {0} нет в базе или у него другой тип оборудования", objectNumber);
                            systemEventCode = "ZZWG";
                            return true;
                        }
                    case 0:
                        {
                            return true;
                        }
                    case 1:
                        {
                            DBWorker.RegisterTransmitterID(objectNumber, transmitterID, 0, 0, 0);
                            return true;
                        }
                    default: break;
                }
                return false;
            }
            catch (Exception exc)
            {
                logger.Error("CheckObjectTransmitter. {0} {1}: {2}", exc.TargetSite.Name, exc.GetType(), exc.Message);
                return false;
            }
        }

        private bool ProcessPanelEvent(CMLEventSource eventSource, ConnectedDevice device, PANEL_EVENT pe)
        {
            // Panel events are handled only from an authenticated device; any other sender is
            // disconnected.
            if (!device.Authenticated)
            {
                eventSource.Logger.Warning("ProcessPanelEvent: передача событий без авторизации. \n Подключение: {0}\n Подключение будет закрыто.", device);
                eventSource.Server.CloseConnection(device.Endpoint);
                return false;
            }

            uint objectNumber;
            // A non-zero OBJECTNUM in the event overrides the device's own account number; both
            // are shifted by ObjectNumberShift.
            if (pe.OBJECTNUM != 0)
            {
                objectNumber = pe.OBJECTNUM + eventSource.Config.ObjectNumberShift;
            }
            else
            {
                objectNumber = device.ACCNUM + eventSource.Config.ObjectNumberShift;
            }

            DateTime panelDateTime = pe.EventTime.ToDateTime();
            // A panel time in the year 2000 is replaced with device.ValidEventDateTime.
            if (panelDateTime.Year == 2000)
            {
                panelDateTime = device.ValidEventDateTime;
            }

            // Keeps each device's event times strictly increasing: a time not after the previous
            // one becomes previous plus 1 s, so previous 10:00:00 and reported 09:59:50 gives
            // 10:00:01. When the previous time already lies 5 s or more ahead of now, the reported
            // time is kept.
            if (panelDateTime <= device.LastEventDateTime)
            {
                if (device.LastEventDateTime < DateTime.Now.AddSeconds(5))
                {
                    panelDateTime = device.LastEventDateTime.AddSeconds(1);
                }
            }
            device.LastEventDateTime = panelDateTime;

            // For NordGSM devices with a non-zero partition, except the two listed codes, the
            // database may map the partition to an object of its own. The conversions swap decimal
            // and hex readings of the same digits: PART 0x12 becomes 12, object 1234 is read as
            // 0x1234 = 4660, and a returned 4660 is printed as hex 1234, then parsed as decimal
            // 1234.
            if (IsNordGSM(device.HWVERSION) && (pe.PART != 0) && pe.CODE != 13136 && pe.CODE != 4944)
            {
                int iNumberObject;
                int nPart = Convert.ToInt32(pe.PART.ToString("X2")); 
                int number = Convert.ToInt32(objectNumber.ToString(), 16);
                DBWorker.GetObjectNumberAsPart(out iNumberObject, device.IDC, number, nPart);
                if (iNumberObject > 0)
                {
                    iNumberObject = Convert.ToInt32(iNumberObject.ToString("X"));
                    // Sent under the mapped object with partition 0; a result of 0 or less falls
                    // through to the normal send below.
                    SendToEventManager((uint) iNumberObject, pe.CODE, 0, pe.ZONEUSER, panelDateTime, eventSource.Server.Config);
                    return true;
                }
            }

            // NordGSM devices skip the per-event object check; for every other device, each event
            // verifies the object against the device's IDC.
            if (IsNordGSM(device.HWVERSION))
            {
                SendToEventManager(objectNumber, pe.CODE, pe.PART, pe.ZONEUSER, panelDateTime, eventSource.Server.Config);
                return true;
            }

            string systemEvent;
            if (CheckObjectTransmitter(objectNumber, device.IDC, out systemEvent))
            {
                if (!string.IsNullOrEmpty(systemEvent))
                {
                    SendEventSourceSysEventToEventManager(eventSource.Server.Config, systemEvent, objectNumber, DateTime.Now);
                }
                SendToEventManager(objectNumber, pe.CODE, pe.PART, pe.ZONEUSER, panelDateTime, eventSource.Server.Config);
                return true;
            }
            if (!string.IsNullOrEmpty(systemEvent))
            {
                SendEventSourceSysEventToEventManager(eventSource.Server.Config, systemEvent, objectNumber, DateTime.Now);
            }
            // A failed object check closes the connection after reporting the system event, and
            // the event itself is not forwarded.
            eventSource.Server.CloseConnection(device.Endpoint);
            return false;
        }

        private bool ProcessPing(CMLEventSource eventSource, ConnectedDevice device)
        {
            // A ping needs only an authenticated device; the reply and any time resync are handled
            // afterwards by ProcessCMLResult.
            if (!device.Authenticated)
            {
                eventSource.Logger.Warning("ProcessPing: передача пингов без авторизации. \n Подключение: {0}\n Подключение будет закрыто.", device);
                eventSource.Server.CloseConnection(device.Endpoint);
                return false;
            }
            return true;
        }

        private bool ProcessEvack(CMLEventSource eventSource, ConnectedDevice device, EVACK evack)
        {
            if (!device.Authenticated)
            {
                eventSource.Logger.Warning("ProcessEvack: передача пингов без авторизации. \n Подключение: {0}\n Подключение будет закрыто.", device);
                eventSource.Server.CloseConnection(device.Endpoint);
                return false;
            }
            try
            {
                // An EVACK whose event number matches no stored command is accepted as it is. A
                // matching one goes to ProcessCommandController, which also receives this service,
                // and its TryProcess result decides whether ProcessCMLResult goes on. Exceptions
                // return false.
                CMDCommandModel command = DBWorker.CMLCommandInfo((int)evack.EventNum);

                if (command == null) { return true; }

                using (ProcessCommandController controller = new ProcessCommandController(this, eventSource.Server, device, logger))
                {
                    return controller.TryProcess(command, evack);
                }
            }
            catch (Exception exc)
            {
                logger.Error(exc, "ProcessEvack: {0}", device);
                return false;
            }
        }

        private void ProcessCMLServerData(CMLEventSource eventSource, IPEndPoint endpoint, byte[] input)
        {
            // While EvMan is missing or not connected, incoming device data is dropped before
            // parsing, so the device gets no reply and none of its events are queued.
            if (m_evManMessenger == null || !m_evManMessenger.Connected)
            {
                return;
            }

            ConnectedDevice device = eventSource.Devices[endpoint];
            if (device == null)
            {
                eventSource.Logger.Warning("Подключение {0} не найдено в списке устройств.", endpoint.ToString());
                eventSource.Server.CloseConnection(endpoint);
                return;
            }
            // One read may hold several CML messages, and each result is handled in order; a
            // result whose handler returns false affects only itself.
            List<CMLProcessResult> results = device.ProcessCMLData(input);
            if (results.Count > 1)
            {
                eventSource.Logger.Info("{0} количество полученных сообщений: {1}", endpoint, results.Count);
            }
            foreach (var result in results)
            {
                ProcessCMLResult(eventSource, device, result);
            }
        }

        /// <summary>
        /// For a successful result the matching handler runs first, and a false from it returns
        /// before any reply, so ResultBytes and the follow-up commands are not sent. A failed parse
        /// is only logged, yet its ResultBytes still go back to the device.
        /// </summary>
        private void ProcessCMLResult(CMLEventSource eventSource, ConnectedDevice device, CMLProcessResult cmlResult)
        {
            if (cmlResult.Success)
            {
                // Refreshed for every successful message, pings included.
                device.LastActivity = DateTime.Now;
                if (cmlResult.EventDetails is PING)
                {
                    eventSource.Logger.Debug("{0} {1}", device.Endpoint, cmlResult.Message);
                }
                else
                {
                    eventSource.Logger.Info("{0} {1}", device.Endpoint, cmlResult.Message);
                }
                if (cmlResult.EventDetails != null)
                {
                    if ((cmlResult.EventDetails is ACCOUNT) && !ProcessAccount(eventSource, device, (ACCOUNT)cmlResult.EventDetails))
                    {
                        return;
                    }
                    if ((cmlResult.EventDetails is PANEL_EVENT) && !ProcessPanelEvent(eventSource, device, (PANEL_EVENT)cmlResult.EventDetails))
                    {
                        return;
                    }
                    if ((cmlResult.EventDetails is PING) && !ProcessPing(eventSource, device))
                    {
                        return;
                    }
                    // Если пришло сообщение ЕVACK, то посылаем на обработку
                    if (cmlResult.EventDetails is EVACK)
                    {
                        EVACK evack = (EVACK)cmlResult.EventDetails;
                        if (!ProcessEvack(eventSource, device, evack)) { return; }
                    }
                }
            }
            else
            {
                eventSource.Logger.Error(string.Format("ProcessCMLResult: {0}, {1}", device.Endpoint, cmlResult.Message));
            }

            // The reply goes out before the time and ping commands, so the device gets the
            // acknowledgement of its ACCOUNT first.
            if (cmlResult.ResultBytes.Length > 0)
            {
                eventSource.Server.SendToClient(device.Endpoint, cmlResult.ResultBytes);
            }

            // After an accepted ACCOUNT the device always gets the current time and, when
            // configured, the ping interval; later pings trigger another time sync only when
            // device.NeedSetTime is true.
            if (cmlResult.EventDetails is ACCOUNT)
            {
                SendCommandTime(eventSource, device);
                SendCommandPingInterval(eventSource, device.Endpoint);
            }
            if (cmlResult.EventDetails is PING && device.NeedSetTime)
            {
                SendCommandTime(eventSource, device);
            }
        }
        

        private void SendCommandTime(CMLEventSource eventSource, ConnectedDevice device)
        {
            try
            {
                // Command id 1 carries the service's local time both as the command stamp and as
                // the value to set. UpdateLastSetTime runs before the send, so it is recorded even
                // if SendToClient then throws; exceptions are only logged.
                byte[] buffer = new COMMAND(1, cml_time.FromDateTime(DateTime.Now), new CMLCmd_TIME(CMLCommandType.Current, cml_time.FromDateTime(DateTime.Now))).ToByteArray();
                device.UpdateLastSetTime();
                eventSource.Server.SendToClient(device.Endpoint, buffer);
                eventSource.Logger.Info("{0} синхронизировано время", device.Endpoint);

            }
            catch (Exception exc)
            {
                eventSource.Logger.Error("SendCommandTime: {0}, {1}", device.Endpoint, exc);
            }
        }

        private void SendCommandPingInterval(CMLEventSource eventSource, IPEndPoint endpoint)
        {
            // Command id 2; a PingInterval of zero or less sends nothing.
            if (eventSource.Config.PingInterval > 0)
            {
                try
                {
                    byte[] buffer = new COMMAND(2, cml_time.FromDateTime(DateTime.Now),
                        new CMLCmd_PING(CMLCommandType.Current, eventSource.Config.PingInterval)).ToByteArray();
                    eventSource.Server.SendToClient(endpoint, buffer);
                    eventSource.Logger.Info("{0} установлен PING {1} сек.", endpoint, eventSource.Config.PingInterval);
                }
                catch (Exception exc)
                {
                    eventSource.Logger.Error("SendCommandPingInterval: {0}, {1}", endpoint, exc);
                }
            }
        }

        private void OnCMLServerLogMessage(object sender, MessageEventArgs e)
        {
            // Maps the sender back to its source with Single, so exactly one source must hold that
            // server. Every message is logged at Error level; the Error type only adds the
            // exception's method, type and text.
            CMLServer server = (CMLServer)sender;
            CMLEventSource eventSource;
            if (_eventSources.Count > 0)
            {
                eventSource = _eventSources.Single(x=> x.Server == server);
            }
            else
            {
                return;
            }

            if (e.Type == MessageType.Error)
            {
                eventSource.Logger.Error("OnCMLServerLogMessage. {0} {1}: {2} {3}", e.Exception.TargetSite.Name,
                    e.Exception.GetType(), e.Exception.Message, e.Message);
            }
            else
            {
                eventSource.Logger.Error("OnCMLServerLogMessage. {0}", e.Message);
            }
        }

        private void OnCMLServerNetworkEvent(object sender, NetworkEventEventArgs e)
        {
            CMLServer server = null;
            CMLEventSource eventSource = null;
            // The cast and lookup are guarded: a sender that is not a CMLServer, or that matches
            // no source or several, is logged and the event ignored.
            try
            {
                server = (CMLServer)sender;
                if (_eventSources.Count > 0)
                {
                    eventSource = _eventSources.Single(x => x.Server == server);
                }
                else
                {
                    return;
                }
            }
            catch (Exception exc)
            {
                logger.Error("ServerNetworkEvent: {0}", exc);
                return;
            }
            switch (e.EventType)
            {
                // Connect and disconnect only maintain the source's device list; the outage
                // filters are fed by ProcessAccount and the ConnectedDeviceClosed event, not here.
                case NetworkEventType.ClientConnected: //Client connected
                    eventSource.AddConnectedDevice(e.EndPoint as IPEndPoint, true);
                    break;
                case NetworkEventType.ClientDisconnected: //Client disconnected
                    eventSource.RemoveConnectedDevice(e.EndPoint as IPEndPoint);
                    break;
                case NetworkEventType.ServerStarted: //Server started
                    eventSource.Logger.Info("Сервер {0}:{1} запущен", server.ServerIP, server.Port);
                    break;
                case NetworkEventType.ServerStopped: //Server stopped
                    eventSource.Logger.Info("Сервер {0}:{1} остановлен", server.ServerIP, server.Port);
                    break;
                case NetworkEventType.CommandSendingError:
                    // Refreshes the client list with the flag cleared, then logs the endpoint when
                    // one is known and the message text otherwise.
                    eventSource.ListClients(false);
                    if (e.EndPoint != null)
                    {
                        eventSource.Logger.Error("ServerNetworkEvent. {0} {1}:{2}", e.EventType,
                            (e.EndPoint as IPEndPoint).Address, (e.EndPoint as IPEndPoint).Port);
                    }
                    else
                    {
                        eventSource.Logger.Error("ServerNetworkEvent. {0} {1}", e.EventType,
                            e.Message);
                    }
                    break;
                case NetworkEventType.DataReceived: //Data is received
                    if (e.HasByteData && e.EndPoint != null)
                    {
                        ProcessCMLServerData(eventSource, e.EndPoint as IPEndPoint, e.ByteData);
                    }
                    break;
                case NetworkEventType.Exception:
                    // After a server exception the listener is started again; a source without a
                    // logger skips both the log and the restart.
                    if (eventSource.Logger == null)
                    {
                        return;
                    }
                    eventSource.Logger.Error("ServerNetworkEvent: {0}", e.EventType);
                    eventSource.Server.StartListen();
                    break;
                default:
                    // Every other event type is handled like CommandSendingError, but a source
                    // without a logger stops after the list refresh.
                    eventSource.ListClients(false);
                    if (eventSource.Logger == null)
                    {
                        return;
                    }
                    if (e.EndPoint != null)
                    {
                        eventSource.Logger.Error("ServerNetworkEvent. {0} {1}:{2}", e.EventType,
                            (e.EndPoint as IPEndPoint).Address, (e.EndPoint as IPEndPoint).Port);
                    }
                    else
                    {
                        eventSource.Logger.Error("ServerNetworkEvent. {0} {1}", e.EventType,
                            e.Message);
                    }
                    break;
            }
        }

        private void CreateCMLServers()
        {
            try
            {
                // A null config list, or any exception anywhere below, schedules another attempt
                // in 30 s through WaitAndRestart.
                List<CmlEventSourceConfig> configEventSources = EventSourceDBWorker.GetCMLEventSourceConfigs();
                List<string> availableAddresses = new List<string>();
                if (configEventSources != null)
                {
                    // Only IPv4 addresses on Ethernet and Wi-Fi interfaces count as available
                    // hosts.
                    availableAddresses.AddRange(
                        from ni in NetworkInterface.GetAllNetworkInterfaces().Where(
                            ni => ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                        from ip in ni.GetIPProperties().UnicastAddresses
                        where ip.Address.AddressFamily == AddressFamily.InterNetwork
                        select ip.Address.ToString());
                    foreach (var config in configEventSources)
                    {
                        bool AnyBind = false;
                        bool Needcreate = false;
                        if (config.Enabled)
                        {
                            if ((!availableAddresses.Contains(config.Host)) && (config.Host != "0.0.0.0"))
                            {
                                logger.Error("CreateCMLServers: Интерфейс {0} больше не доступен", config.Host);
                                AnyBind = true;
                                // на 0.0.0.0 порт занят любым другим источником с тем же портом
                                Needcreate = (configEventSources.Count(w => (w.Port == config.Port) && (w.EventSourceId != config.EventSourceId)) == 0);
                            }
                            else
                            {
                                // Otherwise a server starts only when no other config shares both
                                // host and port. Two configs with the same host on port 5000
                                // therefore each see the other, and neither starts; each logs the
                                // error below.
                                Needcreate = (configEventSources.Count(w => (w.Host == config.Host) && (w.Port == config.Port) && (w.EventSourceId != config.EventSourceId)) == 0);
                            }
                            if (AnyBind)
                            {
                                logger.Warning("CreateCMLServers: Запуск сервера на 0.0.0.0:{1} вместо {0}:{1}", config.Host, config.Port);
                            }
                            if(Needcreate)
                            {
                                CMLEventSource eventSource;
                                if (AnyBind)
                                {
                                    // The fallback copy keeps every setting but the host;
                                    // PingInterval and ChannelType are not constructor arguments
                                    // and are copied separately.
                                    eventSource = new CMLEventSource(
                                        new CmlEventSourceConfig("0.0.0.0", config.Port, config.InternalNumber, config.ChannelNum, 
                                        config.ObjectNumberShift, config.Enabled, config.Name, config.Description,
                                        config.CryptoMethod) { PingInterval = config.PingInterval, ChannelType = config.ChannelType });
                                }
                                else
                                {
                                    eventSource= new CMLEventSource(config);
                                }
                                // The source is added and its handlers attached before StartListen
                                // because every server callback looks up its source in
                                // _eventSources, and a callback arriving earlier would find none.
                                _eventSources.Add(eventSource);
                                eventSource.Server.NetworkEvent += OnCMLServerNetworkEvent;
                                eventSource.Server.LogMessage += OnCMLServerLogMessage;
                                eventSource.ConnectedDeviceClosed += OnEventSourceConnectedDeviceClosed;
                                eventSource.Server.StartListen();
                            }
                            else
                            {
                                logger.Error("CreateCMLServers: Ошибка запуска на 0.0.0.0:{1} и {0}:{1}", config.Host, config.Port);
                            }
                        }
                    }
                    // the timer first: the connect callback of the messenger stops it and may come at once
                    CreateEvManTimeoutTimer();
                    // EvMan is contacted only after configs were read; on the retry path the
                    // messenger is created by the later successful attempt.
                    CreateEvManMessenger();
                    logger.Info("CreateCMLServers: Служба запущена");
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

        /// <summary>
        /// One-shot retry: the handler stops and forgets the timer before calling CreateCMLServers,
        /// which may schedule a new one.
        /// </summary>
        private void WaitAndRestart()
        {
            logger.Warning("WaitAndRestart: Нет источников событий, {0}", AndromedaIniFile.Instance.GetIniFile().Path);

            m_tmrWaitAndRestart = new Timer(30 * 1000);
            m_tmrWaitAndRestart.Elapsed += delegate
            {
                m_tmrWaitAndRestart.Stop();
                m_tmrWaitAndRestart = null;
                CreateCMLServers();
            };
            m_tmrWaitAndRestart.Start();
        }

        protected override void OnStop()
        {
            try
            {
                // The periodic timers are stopped first, so no new tick starts while the service
                // is torn down.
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
                if (m_checkConnectedDevicesTimer != null)
                {
                    m_checkConnectedDevicesTimer.Stop();
                    m_checkConnectedDevicesTimer.Dispose();
                    m_checkConnectedDevicesTimer = null;
                }
                if (m_SendCMLCommandTimer != null)
                {
                    m_SendCMLCommandTimer.Stop();
                    m_SendCMLCommandTimer.Dispose();
                    m_SendCMLCommandTimer = null;
                }
                // EvMan teardown has its own try so that a failure there cannot keep the event
                // sources from being disposed.
                try
                {
                    if (m_evManMessenger != null)
                    {
                        DestroyEvMan();
                    }
                }
                catch { }

                if (_eventSources != null)
                {
                    // Disposes and removes the head until the collection is empty.
                    while (_eventSources.Count > 0)
                    {
                        _eventSources[0].Dispose();
                        _eventSources.RemoveAt(0);
                    }
                }
                logger.Info("Служба остановлена");
            }
            catch (Exception exc)
            {
                logger.Error(exc, "OnStop");
            }
        }

        private void CheckSockets(object sender, ElapsedEventArgs e)
        {
            // Every 5 s, each server checks its sockets and its client list is refreshed with the
            // flag set; an error on one source is logged, and the remaining sources are still
            // checked.
            if (_eventSources == null) { return; }

            m_checkSocketsTimer.Stop();
            try
            {
                foreach (CMLEventSource server in _eventSources)
                {
                    try
                    {
                        server.Server.CheckSockets();
                        server.ListClients(true);
                    }
                    catch (Exception exc)
                    {
                        logger.Error(exc, "CheckSockets");
                    }
                }
            }
            finally
            {
                m_checkSocketsTimer.Start();
            }
        }

        private void OnCheckConnectedDevicesTimer(object sender, ElapsedEventArgs e)
        {
            // Every 5 s the tick ages both filters by at most one entry each, then closes every
            // device its source reports as inactive. The device list stays locked while closing,
            // and the closed count is logged against both the list size and the server's
            // CMLDeviceCount.
            if (_eventSources == null) { return; }

            m_checkConnectedDevicesTimer.Stop();
            try
            {
                CheckDisconnectedDevice();
                CheckReconnectedDevice();
                foreach (CMLEventSource server in _eventSources.Where(server => server != null))
                {
                    try
                    {
                        int count = 0;
                        lock (server.Devices)
                        {
                            foreach (ConnectedDevice device in server.Devices.Where(device => device != null && device.IsInactive))
                            {
                                server.Server.CloseConnection(device.Endpoint);
                                server.Logger.Debug("OnCheckConnectedDevicesTimer: {0} отключено, тайм-аут ({1})", device, device.PingPeriodInSec);
                                count++;
                            }
                            if (count > 0)
                            {
                                server.Logger.Warning("OnCheckConnectedDevicesTimer: {0} отключено ({1} / {2})", count, server.Devices.Count, server.Server.CMLDeviceCount);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        logger.Error(exc, "OnCheckConnectedDevicesTimer");
                    }
                }
            }
            finally
            {
                m_checkConnectedDevicesTimer.Start();
            }
        }

        /// <summary>
        /// Exact match against the constants above; any other value returns false. The result gates
        /// command polling in OnSendCMLCommandTimer and both the partition mapping and the skipped
        /// object check in ProcessPanelEvent.
        /// </summary>
        private bool IsNordGSM(uint deviceHWVersion)
        {
            switch (deviceHWVersion)
            {
                case NordGSM51_HWVersion:
                case NordGSM52_HWVersion:
                case NordGSM53_HWVersion:
                case NordGSM54_HWVersion:
                case NordGSM55_HWVersion:
                case NordGSM57_HWVersion:
                case NordGSM58_HWVersion:
                case NordGSM181_HWVersion:
                case NordWRL182_HWVersion:
                case NordGSMMini131_HWVersion:
                case NordGSMMini132_HWVersion:
                case NordGSMMini133_HWVersion:
                case NordGSMAir151_HWVersion:
                case NordGSMAir152_HWVersion:
                case NordRFLAN_HWVersion:
                case NordProB315_411_HWVersion:
                case NordProB316_511_HWVersion:
                case NordProB317_311_HWVersion:
                case NordProAirC315_412_HWVersion:
                case NordProAirC316_512_HWVersion:
                case NordProAirC317_312_HWVersion:
                case NordMaxB514_301_HWVersion:
                case NordMaxB515_401_HWVersion:
                case NordMaxB516_501_HWVersion:
                case NordMaxAirC514_302_HWVersion:
                case NordMaxAirC515_402_HWVersion:
                case NordMaxAirC516_502_HWVersion:
                case NordMaxLTEB561_303_HWVersion:
                case NordMaxLTEB562_503_HWVersion:
                case NordMaxLTEB563_403_HWVersion:
                case NordMaxAirLTEC561_304_HWVersion:
                case NordMaxAirLTEC562_504_HWVersion:
                case NordMaxAirLTEC563_404_HWVersion:
                case SoyuzLTEG461_521_HWVersion:
                case SoyuzLTEG462_222_HWVersion:
                case NordMiniD331_532_HWVersion:
                case NordMiniAirF331_552_HWVersion:
                case NordProB331_513_HWVersion:
                case NordProAirC331_514_HWVersion:
                case NordProAirC332_515_HWVersion:
                case NordMaxB531_505_HWVersion:
                case NordMaxAirC531_506_HWVersion:
                case SergeantGSMG231_592_HWVersion:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Disposes only the designer container; timers and event sources are released in OnStop.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ServiceName is the name under which ServiceBase reports this service to the service
        /// control manager.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "CMLWindowsService";
        }
    }
}
