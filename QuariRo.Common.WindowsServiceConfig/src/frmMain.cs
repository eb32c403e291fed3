/*
 * Lists the event sources stored in the database in a grid, shows the settings of the selected
 * one, and lets the user add, edit, delete, enable or disable sources. Configs are loaded through
 * EventSourceDBWorker into four cached lists, copied as rows into a typed DataSet table that the
 * grid shows through a binding source, and rebuilt from the selected row whenever an action needs
 * the full config object. Every change goes back to the database, may restart the matching service
 * through the ServiceDispatcher, and then reloads the lists and rows from scratch. The load
 * handler must run first: it localizes the labels, connects the dispatcher that the action
 * handlers use, binds the grid to the form's own DataSet and does the first load. CheckControls
 * runs after each action to keep the toolbar in step with the selected row and with the cached
 * Barrier configs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.DB;
using QuariRo.Common.EventSources;
using QuariRo.Common.EventSources.DB;
using QuariRo.Common.Logging;
using QuariRo.Common.WindowsServiceConfig.Properties;
using QuariRo.Common.EventSources.Configurations.TransportProtocol;

namespace QuariRo.Common.WindowsServiceConfig
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// One static logger is shared by every handler; the action handlers log failures here
        /// instead of letting exceptions reach the UI thread.
        /// </summary>
        private static readonly AndromedaLogger logger = new AndromedaLogger();

        /// <summary>
        /// Holds CML and Jupiter configs together, because GetEventSources fills it from both DB
        /// queries and the create/edit dialog for both types is the same. Stays null until the
        /// first GetEventSources call.
        /// </summary>
        private List<CmlEventSourceConfig> m_cmlJupiterConfigs;
        /// <summary>
        /// Neman configs from the last load; null until GetEventSources first runs.
        /// </summary>
        private List<NemanEventSourceConfig> m_nemanConfigs;
        // Created here, since CheckControls reads it when the grid is bound before the first load.
        private List<BarrierEventSourceConfig> m_barrierConfigs = new List<BarrierEventSourceConfig>();
        /// <summary>
        /// Universal configs from the last load; null until GetEventSources first runs.
        /// GetAllConfigs throws while this or the other two lazily created lists are still null.
        /// </summary>
        private List<CommonEventSourceConfig> m_commonConfigs;

        /// <summary>
        /// The table the grid actually shows once the load handler rebinds the binding source to
        /// it. Rows are cleared and re-added on every reload, so they are a view of the cached
        /// lists, not the source of truth.
        /// </summary>
        private readonly DSEventSource m_dsEventSource = new DSEventSource();
        /// <summary>
        /// Created and connected only in the load handler, so any handler that restarts a service
        /// relies on the form having loaded first.
        /// </summary>
        private ServiceDispatcher m_serviceDispatcher;


        /// <summary>
        /// After the designer setup, the Neman, Barrier and Universal add items are shown only when
        /// the locale file reports Russian. The CML item stays visible as the designer left it, and
        /// the Jupiter item stays hidden as the designer left it.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();

            if (AndlocaleIniFile.Instance.IsRussianLanguage())
            {
                _btnAddNemanEventSource.Visible = true;
                _btnAddBarrierEventSource.Visible = true;
                _btnAddCommonEventSource.Visible = true;
            }
        }

        /// <summary>
        /// Gives the typed DataSet row behind the binding source's current item. It returns null
        /// when nothing is selected or when the current item is not a DataRowView holding an
        /// EventSourceRow, and the handlers check for that null before doing anything.
        /// </summary>
        private DSEventSource.EventSourceRow CurrentRow
        {
            get
            {
                var drvCur = eventSourceTableBindingSource.Current as DataRowView;
                return drvCur != null ? drvCur.Row as DSEventSource.EventSourceRow : null;
            }
        }

        /// <summary>
        /// Copies one config into a new grid row. Params holds the config's ToString text, which
        /// the GetConfigFromCurrentRow helpers later pass back to CreateFromDB to rebuild the full
        /// object. The type GUID is stored so the row can be mapped back to its EventSourceType.
        /// </summary>
        private void AddConfigToDataSource(BaseEventSourceConfig cfg)
        {
            DSEventSource.EventSourceRow row = m_dsEventSource.EventSource.NewEventSourceRow();
            row.EventSourceId = cfg.EventSourceId;
            row.Enabled = cfg.Enabled;
            row.EventSourceTypeName = cfg.EventSourceType.Name;
            row.EventSourceTypeGuid = cfg.EventSourceType.Id;
            row.Title = cfg.Name;
            row.Description = cfg.Description;
            row.Params = cfg.ToString();
            m_dsEventSource.EventSource.AddEventSourceRow(row);
        }

        /// <summary>
        /// Asks for confirmation, deletes the selected source from the database, restarts its
        /// service if needed and reloads. Declining returns before the reload, and only the finally
        /// block's CheckControls still runs.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (CurrentRow == null) return;

                // The question text is formatted with the row's title column. A negative answer
                // leaves the database and the grid untouched.
                if (!DialogsHelper.ShowQuestion(
                    String.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_QUESTION_EVENT_SOURCE_DELETE", Resources.QuestionEventSourceDelete), CurrentRow["title"]),
                    AndlocaleIniFile.Instance.ReadValue("WSC_DLG_TITLE_DELETE", Resources.DialogTitleDelete)))
                    return;
                
                // The config is rebuilt from the row before deletion, because the row disappears
                // on reload while the type and the Enabled flag are still needed below.
                var source = GetConfigFromCurrentRow();
                
                try
                {
                    // A database error is only logged; the code then goes on to the restart and
                    // the reload, so the grid shows whatever the database really holds afterwards.
                    EventSourceDBWorker.ModifyEventSourceConfig(source, DbOperation.Delete, source.EventSourceType);
                    logger.Info(AndlocaleIniFile.Instance.ReadValue("WSC_LOG_EVENT_SOURCE_DELETED", Resources.LogEventSourceDeleted), source);
                }
                catch (Exception exception)
                {
                    logger.Error(exception);
                }

                // The service is restarted only when the deleted source was enabled.
                if (source.Enabled)
                    m_serviceDispatcher.RestartService(source.EventSourceType);

                GetEventSources();
            }
            catch (Exception exception)
            {
                logger.Error(exception);
            }
            finally
            {
                CheckControls();
            }
        }

        /// <summary>
        /// Marks the selected source disabled in the database and restarts its service. Because the
        /// reload sits in finally, it also runs when the user declines the question, unlike in the
        /// delete handler.
        /// </summary>
        private void btnDisable_Click(object sender, EventArgs e)
        {
            try
            {
                if (CurrentRow == null) return;

                if (!DialogsHelper.ShowQuestion(
                    String.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_QUESTION_EVENT_SOURCE_DISABLE", Resources.QuestionEventSourceDisable), CurrentRow["title"]),
                    AndlocaleIniFile.Instance.ReadValue("WSC_DLG_TITLE_EVENT_SOURCES", Resources.DialogTitleEventSource)))
                    return;

                // The config object is rebuilt from the row, changed in memory by Disable, and
                // then written back with an Update.
                var source = GetConfigFromCurrentRow();

                source.Disable();
                try
                {
                    EventSourceDBWorker.ModifyEventSourceConfig(source, DbOperation.Update, source.EventSourceType);
                    logger.Info(AndlocaleIniFile.Instance.ReadValue("WSC_LOG_EVENT_SOURCE_DISABLED", Resources.LogEventSourceDisabled), source);
                }
                catch (Exception exception)
                {
                    logger.Error(exception);
                }
                
                // The restart runs even when the Update above failed and was only logged.
                m_serviceDispatcher.RestartService(source.EventSourceType);
            }
            catch (Exception exception)
            {
                logger.Error(exception);
            }
            finally
            {
                GetEventSources();
                CheckControls();
            }
        }

        /// <summary>
        /// Same path as a double-click on the grid: ShowEditForm picks the dialog from the selected
        /// row's type.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            ShowEditForm();
        }

        /// <summary>
        /// Enables the selected source after confirmation. The change is saved only when it passes
        /// the host/port conflict check or is a Barrier source reading from a COM port. Otherwise
        /// an error lists the clashing host and port and nothing is written. Whatever the outcome,
        /// finally reloads the grid.
        /// </summary>
        private void btnEnable_Click(object sender, EventArgs e)
        {
            try
            {
                if (CurrentRow == null) return;

                if (!DialogsHelper.ShowQuestion(
                    String.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_QUESTION_EVENT_SOURCE_ENABLE", Resources.QuestionEventSourceEnable), CurrentRow["title"]),
                    AndlocaleIniFile.Instance.ReadValue("WSC_DLG_TITLE_EVENT_SOURCES", Resources.DialogTitleEventSource)))
                    return;

                var config = GetConfigFromCurrentRow();

                // Enable changes only this in-memory copy; the cached lists still hold the source
                // as disabled until the reload, and the conflict check below compares against
                // those lists.
                config.Enable();
                
                // True only for a Barrier source whose UseComPort equals 1. Such a source skips
                // the network conflict check.
                bool barrierHaspChecked = false;
                
                // The type is compared by reference to the registered Barrier type, the same way
                // GetConfigFromCurrentRow chooses the Barrier factory.
                if (ReferenceEquals(config.EventSourceType, EventSourceType.BarrierEventSourceType))
                {
                    var barrierConfig = GetConfigFromCurrentRowBarrier();
                    if (barrierConfig != null)
                    {
                        if (barrierConfig.UseComPort == 1)
                            barrierHaspChecked = true;
                    }
                    // This warning is shown for every Barrier enable, COM or TCP. Its fallback
                    // text is empty, so what the user sees depends on the locale file.
                    DialogsHelper.ShowWarning(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_BARRIER_HASP_WARNING", ""));
                }

                string errorMessage;
                // Short-circuit order matters: when barrierHaspChecked is true the conflict test
                // is not called at all. errorMessage is read only in the else branch, which is
                // reached only after the test has run and set it.
                if (barrierHaspChecked || TestConflictedConfigurations(config, out errorMessage))
                {
                    try
                    {
                        // A failed Update is only logged, and the restart below still runs.
                        EventSourceDBWorker.ModifyEventSourceConfig(config, DbOperation.Update, config.EventSourceType);
                        logger.Info(AndlocaleIniFile.Instance.ReadValue("WSC_LOG_EVENT_SOURCE_ENABLED", Resources.LogEventSourceEnabled), config);
                    }
                    catch (Exception exception)
                    {
                        logger.Error(exception);
                    }

                    m_serviceDispatcher.RestartService(config.EventSourceType);

                }
                else
                {
                    // Chooses which endpoint the error names: a Universal source with a TCP/IP
                    // transport reports the transport's host and port; any other source, including
                    // a Universal one with another transport, reports the config's own Host and
                    // Port.
                    var common = config as CommonEventSourceConfig;
                    if (common != null)
                        if (common.TransportProtocol is TcpIpTransportProtocolConfiguration)
                        {
                            var tcpConfig = (TcpIpTransportProtocolConfiguration) common.TransportProtocol;
                            NotifyNetworkConflict(config.Name, tcpConfig.Host, tcpConfig.Port, errorMessage);
                        }
                        else
                            NotifyNetworkConflict(config.Name, config.Host, config.Port, errorMessage);
                    else
                        NotifyNetworkConflict(config.Name, config.Host, config.Port, errorMessage);
                }
            }
            catch (Exception exception)
            {
                logger.Error(exception);
            }
            finally
            {
                GetEventSources();
                CheckControls();
            }
        }

        /// <summary>
        /// Shows the error used when enabling fails on a network conflict. The outer localized
        /// template gets three arguments in this order: a newline, the formatted conflict text
        /// (name, host, port and the found conflict), and the advice to change the config. Where
        /// each appears depends on the template text.
        /// </summary>
        private void NotifyNetworkConflict(string configName, string host, int port, string found)
        {
            DialogsHelper.ShowError(
                String.Format(
                AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_UNABLE_TO_ENABLE_EVENT_SOURCE", Resources.ErrorEventSourceSave),
                Environment.NewLine,
                String.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_EVENT_SOURCE_NETWORK_CONFLICT", Resources.WarnEventSourceNetworkConflict), configName, host, port, found),
                AndlocaleIniFile.Instance.ReadValue("WSC_DLG_MSG_CHANGE_EVENT_SOURCE_CONFIG", Resources.MessageChangeEventSourceConfig)),
                DialogsHelper.TitleWarning);
        }

        /// <summary>
        /// Syncs the toolbar with the selection. Edit and Delete need a row; Enable and Disable are
        /// switched by visibility, so for a selected row exactly one of them shows, matching its
        /// Enabled flag, and with no row both are hidden.
        /// </summary>
        private void CheckControls()
        {
            btnEdit.Enabled = CurrentRow != null;
            btnDelete.Enabled = CurrentRow != null;
            btnEnable.Visible = CurrentRow != null && !CurrentRow.Enabled;
            btnDisable.Visible = CurrentRow != null && CurrentRow.Enabled;

            // The Barrier add item is handled only in the Russian locale, which is also the only
            // locale where the constructor shows it. It reads the Barrier list cached by the last
            // load, not the database.
            if (AndlocaleIniFile.Instance.IsRussianLanguage())
            {
                //  Проверяем наличие активных конфигурации барьера. Если одна уже активна, то добавление/активация второй запрещается.
                _btnAddBarrierEventSource.Enabled = CheckNoActiveBarrierConfigs();
            }
        }

        /// <summary>
        /// Opens the edit dialog for the current row; with no valid current row ShowEditForm does
        /// nothing.
        /// </summary>
        private void dgEventSources_DoubleClick(object sender, EventArgs e)
        {
            ShowEditForm();
        }

        /// <summary>
        /// Fills the details group box for the newly selected row. Every type-specific label pair
        /// is hidden first, and then only the pairs for the row's type are shown, so values left
        /// over from a previously selected source of another type never stay visible. Channel
        /// number and internal number are set for every type. Any exception, including a failure to
        /// rebuild the config, hides the box and is logged.
        /// </summary>
        private void eventSourceTableBindingSource_CurrentChanged(object sender, EventArgs e)
        {
            try
            {
                if (eventSourceTableBindingSource.Current != null)
                {
                    // GetConfigFromCurrentRow gives null for a type GUID it does not know. The
                    // property reads below then throw, and the catch hides the box.
                    var cfg = GetConfigFromCurrentRow();
                    lblCommChannelNumValue.Text = cfg.ChannelNum.ToString();
                    lblDescriptionValue.Text = cfg.Description;
                    lblInternalNumberValue.Text = cfg.InternalNumber.ToString();
                    lblNetworkInterfaceTitle.Visible =
                    lblNetworkInterfaceValue.Visible =
                    lblChannelTypeCaption.Visible =
                    lblChannelTypeValue.Visible =
                    lblObjNumShiftTitle.Visible =
                    lblObjNumShiftValue.Visible =
                    lblReconnectFilterIntervalTitle.Visible =
                    lblReconnectFilterIntervalValue.Visible =
                    lblServerIdTitle.Visible =
                    lblServerIdValue.Visible =
                    lblObjectNumber2000ShiftTitle.Visible =
                    lblObjectNumber2000ShiftValue.Visible =
                    lblObjectNumber2007ShiftTitle.Visible =
                    lblObjectNumber2007ShiftValue.Visible =
                    lblEventFilteredTimeTitle.Visible =
                    lblEventFilteredTimeValue.Visible =
                    lblControlTimeTitle.Visible =
                    lblControlTimeValue.Visible =
                    lblInputChannelTitle.Visible =
                    lblInputChannelValue.Visible =
                    lblComNumberTitle.Visible =
                    lblComNumberValue.Visible =
                    lblComBaudRateTitle.Visible =
                    lblComBaudRateValue.Visible =
                    lblTcpAddressTitle.Visible =
                    lblTcpAddressValue.Visible = 
                    lblProtocolTitle.Visible = lblProtocolValue.Visible = false;
                    // Description title and value are shown only when there is a description, so
                    // an empty one leaves no blank row.
                    lblDescriptionTitle.Visible = lblDescriptionValue.Visible = !String.IsNullOrEmpty(cfg.Description);

                    // CML and Neman sources share the endpoint, channel type and number shift
                    // rows. Neman adds its own rows in the next block, on top of these.
                    if (cfg.EventSourceType == EventSourceType.CmlEventSourceType
                        || cfg.EventSourceType == EventSourceType.NemanEventSourceType)
                    {
                        lblNetworkInterfaceValue.Text = String.Format("{0}:{1}", cfg.Host, cfg.Port);
                        lblChannelTypeValue.Text = cfg.ChannelType.ToString();
                        lblObjNumShiftValue.Text = cfg.ObjectNumberShift.ToString();

                        lblNetworkInterfaceTitle.Visible =
                        lblNetworkInterfaceValue.Visible =
                        lblChannelTypeCaption.Visible =
                        lblChannelTypeValue.Visible =
                        lblObjNumShiftTitle.Visible =
                        lblObjNumShiftValue.Visible = true;
                    }

                    if (cfg.EventSourceType == EventSourceType.NemanEventSourceType)
                    {
                        var cfgNeman = GetConfigFromCurrentRowNeman();
                        if (cfgNeman != null)
                        {
                            // The server id is padded to seven digits, e.g. 42 shows as "0000042".
                            lblServerIdValue.Text = String.Format("{0:0000000}", cfgNeman.ServerId);
                            lblReconnectFilterIntervalValue.Text = cfgNeman.ReconnectFilterInterval.ToString();
                            lblReconnectFilterIntervalTitle.Visible =
                            lblReconnectFilterIntervalValue.Visible =
                            lblServerIdTitle.Visible =
                            lblServerIdValue.Visible = true;
                        }
                    }

                    // Barrier rows: the two number shifts, the filter time and the control time
                    // are always shown, plus either COM port number and speed or a TCP host:port,
                    // depending on UseComPort.
                    if (cfg.EventSourceType == EventSourceType.BarrierEventSourceType)
                    {
                        var cfgBarrier = GetConfigFromCurrentRowBarrier();
                        if (cfgBarrier != null)
                        {
                            lblObjectNumber2000ShiftValue.Text = cfgBarrier.ObjectNumber2000Shift.ToString();
                            lblObjectNumber2007ShiftValue.Text = cfgBarrier.ObjectNumber2007Shift.ToString();
                            lblEventFilteredTimeValue.Text = cfgBarrier.EventFilteredTime.ToString();
                            lblControlTimeValue.Text = cfgBarrier.ControlTime.ToString();
                            lblObjectNumber2000ShiftTitle.Visible =
                            lblObjectNumber2000ShiftValue.Visible =
                            lblObjectNumber2007ShiftTitle.Visible =
                            lblObjectNumber2007ShiftValue.Visible =
                            lblEventFilteredTimeTitle.Visible =
                            lblEventFilteredTimeValue.Visible =
                            lblControlTimeTitle.Visible =
                            lblControlTimeValue.Visible =
                            lblInputChannelTitle.Visible =
                            lblInputChannelValue.Visible = true;

                            // Only the value 1 selects the COM rows; any other value is treated as
                            // TCP/IP.
                            if (cfgBarrier.UseComPort == 1)
                            {
                                lblInputChannelValue.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_INPUT_CHANNEL_COM", "COM порт");
                                lblComNumberValue.Text = cfgBarrier.ComNumber.ToString();
                                lblComBaudRateValue.Text = cfgBarrier.ComBaudRate.ToString();
                                lblComNumberTitle.Visible =
                                lblComNumberValue.Visible =
                                lblComBaudRateTitle.Visible =
                                lblComBaudRateValue.Visible = true;
                            }
                            else
                            {
                                lblInputChannelValue.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_INPUT_CHANNEL_TCP", "TCP/IP");
                                lblTcpAddressValue.Text = String.Format("{0}:{1}", cfgBarrier.Host, cfgBarrier.Port);
                                lblTcpAddressTitle.Visible = 
                                lblTcpAddressValue.Visible = true;
                            }
                        }
                    }

                    // Universal sources show channel type, transport name, protocol name and
                    // number shift, then endpoint rows that depend on the transport: TCP shows
                    // host:port, RS-232 shows port number and baud rate, and any other transport
                    // adds neither.
                    if (cfg.EventSourceType == EventSourceType.CommonEventSourceType)
                    {
                        var cfgCommon = GetConfigFromCurrentRowCommon();
                        if (cfgCommon != null)
                        {
                            lblChannelTypeValue.Text = cfgCommon.ChannelType.ToString();
                            // The transport's localize tag is looked up in the locale file, with
                            // the transport's own name as fallback; the protocol label below does
                            // the same.
                            lblInputChannelValue.Text = AndlocaleIniFile.Instance.ReadValue(
                                cfgCommon.TransportProtocol.ProtocolLocalizeTag,
                                cfgCommon.TransportProtocol.ProtocolName);
                            lblObjNumShiftValue.Text = cfgCommon.ObjectNumberShift.ToString();
                            lblProtocolValue.Text = AndlocaleIniFile.Instance.ReadValue(
                                cfgCommon.EventSourceProtocol.ProtocolLocalizeTag,
                                cfgCommon.EventSourceProtocol.ProtocolName);
                            lblChannelTypeCaption.Visible =
                            lblChannelTypeValue.Visible =
                            lblProtocolTitle.Visible =
                            lblProtocolValue.Visible =
                            lblInputChannelTitle.Visible =
                            lblInputChannelValue.Visible =
                            lblObjNumShiftTitle.Visible =
                            lblObjNumShiftValue.Visible = true;

                            if (cfgCommon.TransportProtocol is TcpIpTransportProtocolConfiguration)
                            {
                                var tcpTransport = (TcpIpTransportProtocolConfiguration) cfgCommon.TransportProtocol;
                                lblTcpAddressValue.Text = String.Format("{0}:{1}", tcpTransport.Host,
                                                                        tcpTransport.Port);
                                lblTcpAddressTitle.Visible =
                                lblTcpAddressValue.Visible = true;
                            }
                            else if (cfgCommon.TransportProtocol is Rs232TransportProtocolConfiguration)
                            {
                                var rsTransport = (Rs232TransportProtocolConfiguration)cfgCommon.TransportProtocol;
                                lblComNumberValue.Text = rsTransport.PortNumber.ToString();
                                lblComBaudRateValue.Text =rsTransport.BaudRate.ToString();
                                lblComNumberTitle.Visible =
                                lblComNumberValue.Visible =
                                lblComBaudRateTitle.Visible =
                                lblComBaudRateValue.Visible = true;
                            }
                        }
                    }
                    // The box is shown only after all labels are set, so it never shows
                    // half-filled values.
                    gbDetails.Show();
                }
                else
                {
                    // With no current item, for example an empty table, the details box is hidden.
                    gbDetails.Hide();
                }
            }
            catch (Exception exception)
            {
                gbDetails.Hide();
                logger.Error(exception);
            }
            finally
            {
                // Runs on every selection change, success or failure, so the toolbar buttons
                // always follow the current row.
                CheckControls();
            }

        }

        /// <summary>
        /// Order matters: labels are localized before any data appears, the dispatcher is connected
        /// before any handler can call RestartService, and the binding source is rebound from the
        /// designer's DataSet to m_dsEventSource before the first load fills that table.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            Localize();

            logger.Info(AndlocaleIniFile.Instance.ReadValue("WSC_LOG_APP_STARTED", Resources.LogAppStarted), Environment.NewLine);

            m_serviceDispatcher = new ServiceDispatcher(logger);
            m_serviceDispatcher.ConnectToServices();

            gbDetails.Hide();
            eventSourceTableBindingSource.DataSource = m_dsEventSource;
            GetEventSources();
        }

        /// <summary>
        /// Builds a new combined list from the four cached lists in the order CML/Jupiter, Neman,
        /// Barrier, Universal. It reflects the last load, not the database, and throws if any list
        /// is still null.
        /// </summary>
        private List<BaseEventSourceConfig> GetAllConfigs()
        {
            return m_cmlJupiterConfigs.Cast<BaseEventSourceConfig>()
                .Concat(m_nemanConfigs.Cast<BaseEventSourceConfig>())
                .Concat(m_barrierConfigs.Cast<BaseEventSourceConfig>())
                .Concat(m_commonConfigs.Cast<BaseEventSourceConfig>())
                .ToList();
        }

        /// <summary>
        /// Returns false as soon as one cached Barrier config is enabled; with no Barrier configs
        /// it returns true.
        /// </summary>
        private bool CheckNoActiveBarrierConfigs()
        {
            foreach (var config in m_barrierConfigs)
            {
                if (config.Enabled)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the full config for the selected row. It returns null when there is no row or
        /// the stored type GUID is not registered. Neman, Barrier and Universal types are matched
        /// by reference and get their own factory; every other registered type, Jupiter included,
        /// goes through the CML factory. A row with a null id passes -1.
        /// </summary>
        private BaseEventSourceConfig GetConfigFromCurrentRow()
        {
            if (CurrentRow == null || !EventSourceType.ExistsEventSourceTypes.ContainsKey(CurrentRow.EventSourceTypeGuid))
                return null;
            var eventSourceType = EventSourceType.ExistsEventSourceTypes[CurrentRow.EventSourceTypeGuid];
            if (ReferenceEquals(eventSourceType, EventSourceType.NemanEventSourceType))
            {
                return NemanEventSourceConfig.CreateFromDB(CurrentRow.IsEventSourceIdNull() ? -1 : CurrentRow.EventSourceId,
                    CurrentRow.Title, CurrentRow.Description, CurrentRow.Enabled, CurrentRow.Params, eventSourceType);
            }
            if (ReferenceEquals(eventSourceType, EventSourceType.BarrierEventSourceType))
            {
                return BarrierEventSourceConfig.CreateFromDB(CurrentRow.IsEventSourceIdNull() ? -1 : CurrentRow.EventSourceId,
                    CurrentRow.Title, CurrentRow.Description, CurrentRow.Enabled, CurrentRow.Params, eventSourceType);
            }
            if (ReferenceEquals(eventSourceType, EventSourceType.CommonEventSourceType))
            {
                // Universal configs are built straight from the DataSet row instead of from the
                // separate fields and the Params text.
                return new CommonEventSourceConfig(CurrentRow);
            }
            return CmlEventSourceConfig.CreateFromDB(CurrentRow.IsEventSourceIdNull() ? -1 : CurrentRow.EventSourceId,
                CurrentRow.Title, CurrentRow.Description, CurrentRow.Enabled, CurrentRow.Params, eventSourceType);
        }

        /// <summary>
        /// Same guard and id handling as GetConfigFromCurrentRow, but always uses the CML factory
        /// with the row's own type, so it works for both CML and Jupiter rows.
        /// </summary>
        private CmlEventSourceConfig GetConfigFromCurrentRowCmlJupiter()
        {
            if (CurrentRow == null || !EventSourceType.ExistsEventSourceTypes.ContainsKey(CurrentRow.EventSourceTypeGuid))
                return null;
            var eventSourceType = EventSourceType.ExistsEventSourceTypes[CurrentRow.EventSourceTypeGuid];
            return CmlEventSourceConfig.CreateFromDB(CurrentRow.IsEventSourceIdNull() ? -1 : CurrentRow.EventSourceId,
                CurrentRow.Title, CurrentRow.Description, CurrentRow.Enabled, CurrentRow.Params, eventSourceType);
        }

        /// <summary>
        /// Always uses the Neman factory; callers call it only for rows already known to be Neman.
        /// </summary>
        private NemanEventSourceConfig GetConfigFromCurrentRowNeman()
        {
            if (CurrentRow == null || !EventSourceType.ExistsEventSourceTypes.ContainsKey(CurrentRow.EventSourceTypeGuid))
                return null;
            var eventSourceType = EventSourceType.ExistsEventSourceTypes[CurrentRow.EventSourceTypeGuid];
            return NemanEventSourceConfig.CreateFromDB(CurrentRow.IsEventSourceIdNull() ? -1 : CurrentRow.EventSourceId,
                CurrentRow.Title, CurrentRow.Description, CurrentRow.Enabled, CurrentRow.Params, eventSourceType);
        }

        /// <summary>
        /// Always uses the Barrier factory; the enable and details code call it only after checking
        /// the type.
        /// </summary>
        private BarrierEventSourceConfig GetConfigFromCurrentRowBarrier()
        {
            if (CurrentRow == null || !EventSourceType.ExistsEventSourceTypes.ContainsKey(CurrentRow.EventSourceTypeGuid))
                return null;
            var eventSourceType = EventSourceType.ExistsEventSourceTypes[CurrentRow.EventSourceTypeGuid];
            return BarrierEventSourceConfig.CreateFromDB(CurrentRow.IsEventSourceIdNull() ? -1 : CurrentRow.EventSourceId,
                CurrentRow.Title, CurrentRow.Description, CurrentRow.Enabled, CurrentRow.Params, eventSourceType);
        }

        /// <summary>
        /// Unlike the other helpers it has no null or type guard, so callers must make sure a
        /// Universal row is selected.
        /// </summary>
        private CommonEventSourceConfig GetConfigFromCurrentRowCommon()
        {
            return new CommonEventSourceConfig(CurrentRow);
        }

        /// <summary>
        /// Reloads all configs from the database and rebuilds the grid while trying to keep the
        /// selected position, then warns about the first host/port conflict it finds. Errors are
        /// logged, not thrown, and CheckControls always runs at the end.
        /// </summary>
        private void GetEventSources()
        {
            try
            {
                // The position is saved before Clear, which would otherwise reset it.
                var pos = eventSourceTableBindingSource.Position >= 0 ? eventSourceTableBindingSource.Position : -1;
                m_dsEventSource.EventSource.Clear();
                if (m_cmlJupiterConfigs == null)
                {
                    m_cmlJupiterConfigs = new List<CmlEventSourceConfig>();
                }
                if (m_nemanConfigs == null)
                {
                    m_nemanConfigs = new List<NemanEventSourceConfig>();
                }
                if (m_barrierConfigs == null)
                {
                    m_barrierConfigs = new List<BarrierEventSourceConfig>();
                }
                if (m_commonConfigs == null)
                {
                    m_commonConfigs = new List<CommonEventSourceConfig>();
                }
                // The existing list objects are cleared and refilled rather than replaced, so CML
                // and Jupiter results go into one shared list.
                m_cmlJupiterConfigs.Clear();
                m_nemanConfigs.Clear();
                m_barrierConfigs.Clear();
                m_commonConfigs.Clear();
                m_cmlJupiterConfigs.AddRange(EventSourceDBWorker.GetCMLEventSourceConfigs());
                m_cmlJupiterConfigs.AddRange(EventSourceDBWorker.GetJupiterEventSourceConfigs());
                m_nemanConfigs.AddRange(EventSourceDBWorker.GetNemanEventSourceConfigs());
                m_barrierConfigs.AddRange(EventSourceDBWorker.GetBarrierEventSourceConfigs());
                m_commonConfigs.AddRange(EventSourceDBWorker.GetCommonEventSourceConfigs());
                // Rows are added grouped by type in the same order as GetAllConfigs, not in
                // database order.
                m_cmlJupiterConfigs.ForEach(AddConfigToDataSource);
                m_nemanConfigs.ForEach(AddConfigToDataSource);
                m_barrierConfigs.ForEach(AddConfigToDataSource);
                m_commonConfigs.ForEach(AddConfigToDataSource);
                // The old position is restored only if it still exists, e.g. position 5 is kept
                // with 6 or more rows but dropped with 4 rows (indices 0 to 3), where the binding
                // source keeps its own position.
                if (pos >= 0 && m_dsEventSource.EventSource.Rows.Count - 1 >= pos)
                    eventSourceTableBindingSource.Position = pos;
                var allConfigs = GetAllConfigs();
                foreach (var cfg in allConfigs)
                {
                    string errorMessage;
                    // Each config is checked against the whole set, itself included. Only the
                    // first conflict is reported, and break stops further checks so the user gets
                    // at most one warning per reload.
                    if (!BaseEventSourceConfig.TestConflictedConfigurations(cfg, allConfigs, out errorMessage))
                    {
                        // The format receives six arguments: name, host, port, the found conflict,
                        // a newline and the change-config advice. Which ones appear depends on the
                        // localized template.
                        DialogsHelper.ShowWarning(
                        String.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_EVENT_SOURCE_NETWORK_CONFLICT", Resources.WarnEventSourceNetworkConflict),
                        cfg.Name, cfg.Host, cfg.Port, 
                        errorMessage,
                        Environment.NewLine, Resources.MessageChangeEventSourceConfig ));
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                // When the failure is a NullReferenceException and the CML/Jupiter list was never
                // created, a specific database-fetch message is logged; every other exception is
                // logged as is.
                if (exception is NullReferenceException && m_cmlJupiterConfigs == null)
                {
                    logger.Error(exception, AndlocaleIniFile.Instance.ReadValue("WSC_LOG_ERROR_DB_CONFIG_FETCH", Resources.LogErrorDBConfigFetch));
                }
                else
                {
                    logger.Error(exception);
                }
            }
            finally
            {
                CheckControls();
            }
        }

        /// <summary>
        /// Each text is read from the locale file with the current designer text as fallback. Every
        /// value label is then reset to the "not selected" placeholder until a row is selected.
        /// </summary>
        private void Localize()
        {
            Text = AndlocaleIniFile.Instance.ReadValue("WSC_TITLE_MAIN", Text);
            btnAdd.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_ADD", btnAdd.Text);
            _btnAddCmlEventSource.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_ADD_CML", _btnAddCmlEventSource.Text);
            _btnAddJupiterEventSource.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_ADD_JUPITER", _btnAddJupiterEventSource.Text);
            _btnAddNemanEventSource.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_ADD_NEMAN", _btnAddNemanEventSource.Text);
            _btnAddBarrierEventSource.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_ADD_BARRIER", _btnAddBarrierEventSource.Text);
            _btnAddCommonEventSource.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_ADD_COMMON", _btnAddCommonEventSource.Text);
            btnEdit.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_EDIT", btnEdit.Text);
            btnDelete.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_DELETE", btnDelete.Text);
            btnDisable.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_DISABLE", btnDisable.Text);
            btnEnable.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_ENABLE", btnEnable.Text);

            titleDataGridViewTextBoxColumn.HeaderText = AndlocaleIniFile.Instance.ReadValue("WSC_COL_TITLE", titleDataGridViewTextBoxColumn.HeaderText);
            ColumnEnabled.HeaderText = AndlocaleIniFile.Instance.ReadValue("WSC_COL_ENABLED", ColumnEnabled.HeaderText);
            eventSourceTypeColumn.HeaderText = AndlocaleIniFile.Instance.ReadValue("WSC_COL_TYPE", eventSourceTypeColumn.HeaderText);

            var noValue = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_NOT_SELECTED", Resources.NoValue);
            gbDetails.Text = AndlocaleIniFile.Instance.ReadValue("WSC_PNL_SETTINGS_TITLE", gbDetails.Text);
            lblChannelTypeCaption.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_CHNL_TYPE", lblChannelTypeCaption.Text);
            lblChannelTypeValue.Text = noValue;
            lblCommChannelNumTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_CHNL_ID", lblCommChannelNumTitle.Text);
            lblCommChannelNumValue.Text = noValue;
            lblDescriptionTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_DESC", lblDescriptionTitle.Text);
            lblDescriptionValue.Text = noValue;
            lblInternalNumberTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_INT_OBJ_NUM", lblInternalNumberTitle.Text);
            lblInternalNumberValue.Text = noValue;
            lblNetworkInterfaceTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_NET_INT", lblNetworkInterfaceTitle.Text);
            lblNetworkInterfaceValue.Text = noValue;
            lblObjNumShiftTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_OBJ_NUM_SHIFT", lblObjNumShiftTitle.Text);
            lblObjNumShiftValue.Text = noValue;
            lblReconnectFilterIntervalTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_RECONNECT_INT", lblReconnectFilterIntervalTitle.Text);
            lblReconnectFilterIntervalValue.Text = noValue;
            lblServerIdTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_SERV_ID", lblServerIdTitle.Text);
            lblServerIdValue.Text = noValue;
            lblObjectNumber2000ShiftTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_OBJNUM_2000_SHIFT", lblObjectNumber2000ShiftTitle.Text);
            lblObjectNumber2000ShiftValue.Text = noValue;
            lblObjectNumber2007ShiftTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_OBJNUM_2007_SHIFT", lblObjectNumber2007ShiftTitle.Text);
            lblObjectNumber2007ShiftValue.Text = noValue;
            lblEventFilteredTimeTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_EVENT_FILTERED_INT", lblEventFilteredTimeTitle.Text);
            lblEventFilteredTimeValue.Text = noValue;
            lblControlTimeTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_CONTROL_TIME_INT", lblControlTimeTitle.Text);
            lblControlTimeValue.Text = noValue;
            lblInputChannelTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_INPUT_CHANNEL", lblInputChannelTitle.Text);
            lblInputChannelValue.Text = noValue;
            lblComNumberTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_COM_PORT_NUM", lblComNumberTitle.Text);
            lblComNumberValue.Text = noValue;
            lblComBaudRateTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_COM_PORT_SPEED", lblComBaudRateTitle.Text);
            lblComBaudRateValue.Text = noValue;
            // The TCP address title reuses the network interface key, so both show the same
            // caption.
            lblTcpAddressTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_NET_INT", lblTcpAddressTitle.Text);
            lblTcpAddressValue.Text = noValue;
            lblProtocolTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_PROTOCOL", lblProtocolTitle.Text);
            lblProtocolValue.Text = noValue;

        }

        /// <summary>
        /// The five add handlers differ only in the EventSourceType they pass to ShowCreateForm.
        /// </summary>
        private void OnBtnAddCmlEventSourceClick(object sender, EventArgs e)
        {
            ShowCreateForm(EventSourceType.CmlEventSourceType);
        }

        private void OnBtnAddJupiterEventSourceClick(object sender, EventArgs e)
        {
            ShowCreateForm(EventSourceType.JupiterEventSourceType);
        }

        private void OnBtnAddNemanEventSourceClick(object sender, EventArgs e)
        {
            ShowCreateForm(EventSourceType.NemanEventSourceType);
        }

        private void OnBtnAddBarrierEventSource_Click(object sender, EventArgs e)
        {
            ShowCreateForm(EventSourceType.BarrierEventSourceType);
        }

        private void OnBtnAddCommonEventSource_Click(object sender, EventArgs e)
        {
            ShowCreateForm(EventSourceType.CommonEventSourceType);
        }

        /// <summary>
        /// Opens the create or edit dialog matching the type and gives it every cached config so it
        /// can check for conflicts. In edit mode the config is rebuilt from the current row; in
        /// create mode a fresh one is made. Cancel returns without reloading (finally still runs
        /// CheckControls). After OK the service is restarted only if the dialog asks for it, and
        /// the grid is reloaded. Errors hide the details box and are logged.
        /// </summary>
        private void ShowConfigForm(bool editMode, EventSourceType eventSourceType)
        {
            try
            {
                if (eventSourceType == EventSourceType.CmlEventSourceType
                    || eventSourceType == EventSourceType.JupiterEventSourceType)
                {
                    using (var frm = new frmEditConfigCmlJupiter())
                    {
                        frm.ExistingSourceConfigs = GetAllConfigs();

                        if (editMode)
                        {
                            var cfg = GetConfigFromCurrentRowCmlJupiter();
                            frm.Config = cfg;
                        }
                        else
                        {
                            // A new config gets the Jupiter type only when Jupiter was requested;
                            // any other type reaching this branch is created as CML.
                            frm.Config = new CmlEventSourceConfig(eventSourceType ==
                                                                   EventSourceType.JupiterEventSourceType
                                                                    ? EventSourceType.JupiterEventSourceType
                                                                    : EventSourceType.CmlEventSourceType);
                        }

                        if (frm.ShowDialog() != DialogResult.OK) return;

                        // This dialog reports the restart need through ServicesWillRestarted; the
                        // other three dialogs use ServicesRestartRequired.
                        if (frm.ServicesWillRestarted)
                            m_serviceDispatcher.RestartService(frm.Config.EventSourceType);
                    }
                }
                else if (eventSourceType == EventSourceType.NemanEventSourceType)
                {
                    using (var frm = new frmEditConfigNeman())
                    {
                        frm.ExistingSourceConfigs = GetAllConfigs();

                        if (editMode)
                        {
                            var cfg = GetConfigFromCurrentRowNeman();
                            frm.Config = cfg;
                        }
                        else
                        {
                            frm.Config = new NemanEventSourceConfig(EventSourceType.NemanEventSourceType);
                        }

                        if (frm.ShowDialog() != DialogResult.OK) return;

                        if (frm.ServicesRestartRequired)
                            m_serviceDispatcher.RestartService(frm.Config.EventSourceType);
                    }
                }
                else if (eventSourceType == EventSourceType.BarrierEventSourceType)
                {
                    using (var frm = new frmEditConfigBarrier())
                    {
                        frm.ExistingSourceConfigs = GetAllConfigs();

                        if (editMode)
                        {
                            var cfg = GetConfigFromCurrentRowBarrier();
                            frm.Config = cfg;
                        }
                        else
                        {
                            frm.Config = new BarrierEventSourceConfig(EventSourceType.BarrierEventSourceType);
                        }

                        if (frm.ShowDialog() != DialogResult.OK) return;

                        if (frm.ServicesRestartRequired)
                            m_serviceDispatcher.RestartService(frm.Config.EventSourceType);
                    }
                }
                else if (eventSourceType == EventSourceType.CommonEventSourceType)
                {
                    using (var frm = new frmEditConfigCommon())
                    {
                        frm.ExistingSourceConfigs = GetAllConfigs();

                        if (editMode)
                        {
                            var cfg = GetConfigFromCurrentRowCommon();
                            frm.Config = cfg;
                        }
                        else
                        {
                            frm.Config = new CommonEventSourceConfig();
                        }

                        if (frm.ShowDialog() != DialogResult.OK) return;

                        if (frm.ServicesRestartRequired)
                            m_serviceDispatcher.RestartService(frm.Config.EventSourceType);
                    }

                }
                // Runs only after a dialog closed with OK or when no branch matched the type.
                GetEventSources();
            }
            catch (Exception exception)
            {
                gbDetails.Hide();
                logger.Error(exception);
            }
            finally
            {
                CheckControls();
            }
        }

        /// <summary>
        /// Create mode: the dialog builds a new config instead of reading the current row.
        /// </summary>
        private void ShowCreateForm(EventSourceType eventSourceType)
        {
            ShowConfigForm(false, eventSourceType);
        }

        /// <summary>
        /// The dialog type comes from the selected row's registered type. With no row or an unknown
        /// type GUID nothing opens.
        /// </summary>
        private void ShowEditForm()
        {
            var cfg = GetConfigFromCurrentRow();
            if (cfg == null) return;
            ShowConfigForm(true, cfg.EventSourceType);
        }

        private bool TestConflictedConfigurations(BaseEventSourceConfig config, out string errorMessage)
        {
            // Checks one config against the configs cached at the last load, not against a fresh
            // database read.
            return BaseEventSourceConfig.TestConflictedConfigurations(config, GetAllConfigs(), out errorMessage);
        }
    }
}
