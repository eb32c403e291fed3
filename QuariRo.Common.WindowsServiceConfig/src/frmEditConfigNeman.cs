using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.DB;
using System.ComponentModel;
using QuariRo.Common.EventSources;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using QuariRo.Common.Logging;
using QuariRo.Common.WindowsServiceConfig.Properties;

namespace QuariRo.Common.WindowsServiceConfig
{
    public partial class frmEditConfigNeman : Form
    {
        /// <summary>
        /// Возвращает или задает конфигурацию источника событий.
        /// </summary>
        public NemanEventSourceConfig Config { get; set; }
        /// <summary>
        /// Сохраненные конфигурации источников событий.
        /// </summary>
        public List<BaseEventSourceConfig> ExistingSourceConfigs { get; set; }
        /// <summary>
        /// Необходим рестарт сервисов для применения изменений.
        /// </summary>
        public bool ServicesRestartRequired { get; private set; }

        private List<string> m_possibleHosts;
        /// <summary>
        /// Read by OnFormClosing; false keeps the dialog open after Save's DialogResult.OK has
        /// started a close.
        /// </summary>
        private bool m_canClose = true;
        /// <summary>
        /// Static, so one logger is shared by every instance of the dialog.
        /// </summary>
        private static readonly AndromedaLogger logger = new AndromedaLogger();

        public frmEditConfigNeman()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resets the flag so the Cancel close goes through even after a failed Save left it false.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            m_canClose = true;
        }

        /// <summary>
        /// Runs before the close that btnSave's DialogResult.OK triggers, so the flag it sets
        /// decides whether OnFormClosing lets the dialog close.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                int serverid;
                // A failed parse leaves serverid at 0, so a blank or non-numeric box saves
                // ServerId 0.
                int.TryParse(tbServerId.Text, out serverid);
                // A positive EventSourceId marks a source that already has a database record, so
                // it is updated; otherwise a new record is inserted.
                DbOperation dbOperation = Config.EventSourceId > 0 ? DbOperation.Modify : DbOperation.Insert;
                // Relies on CheckControls having kept Save disabled while nothing is selected,
                // since index -1 would throw here.
                Config.Host = m_possibleHosts[cbNetworkInterface.SelectedIndex];
                Config.Port = (int)numPort.Value;
                Config.InternalNumber = (uint)numInternalNumber.Value;
                Config.ChannelNum = (uint)numCommChannel.Value;
                Config.ObjectNumberShift = (uint)numObjectNumShift.Value;
                Config.ReconnectFilterInterval = (int)numReconnectFilterInterval.Value;
                Config.Enabled = chkEnabled.Checked;
                Config.Name = tbTitle.Text.Trim();
                Config.Description = tbDescription.Text.Trim();
                Config.ServerId = serverid;                
                // Config already holds the form's values here, so the conflict check sees the
                // edited host and port even though nothing is saved if it fails.
                if (!IsPossibleSourceConfig())
                {
                    m_canClose = false;
                    return;
                }
                m_canClose = true;
                EventSourceDBWorker.ModifyEventSourceConfig(Config, dbOperation, Config.EventSourceType);
                // A new source asks for a restart only when it is enabled; a disabled new source
                // leaves the flag as it was.
                if (dbOperation == DbOperation.Insert)
                {
                    logger.Info(AndlocaleIniFile.Instance.ReadValue("WSC_LOG_EVENT_SOURCE_CREATED",
                        Resources.LogEventSourceCreated), Config);
                    if (Config.Enabled)
                    {
                        ServicesRestartRequired = true;
                    }
                }
                else
                {
                    logger.Info(AndlocaleIniFile.Instance.ReadValue("WSC_LOG_EVENT_SOURCE_SAVED",
                        Resources.LogEventSourceSaved), Config);
                    // For an existing source the restart need is taken from the config's own
                    // ServiceRestartRequired flag.
                    ServicesRestartRequired = Config.ServiceRestartRequired;
                }
                // Cleared after it has been copied out, so the next save of the same object starts
                // from false.
                Config.ServiceRestartRequired = false;                
            }
            catch(Exception ex)
            {
                logger.Error(ex, AndlocaleIniFile.Instance.ReadValue("WSC_LOG_ERROR_DB_SAVE",
                     Resources.LogErrorDBSave));
                // The source was not saved, so the dialog stays open.
                m_canClose = false;
            }            
        }

        /// <summary>
        /// Called from Load and from the title and interface change events, the only controls wired
        /// to InputControlValueChanged.
        /// </summary>
        private void CheckControls()
        {
            btnSave.Enabled = !string.IsNullOrEmpty(tbTitle.Text.Trim()) && cbNetworkInterface.Items.Count > 0 && 
                cbNetworkInterface.SelectedIndex >= 0;
        }


        /// <summary>
        /// Each IPv4 address adds one combo item and one m_possibleHosts entry in the same step,
        /// which keeps the two lists aligned; an interface with several IPv4 addresses yields
        /// several entries.
        /// </summary>
        private void FillNetworkInterfaceList()
        {
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var networkInterface in interfaces)
            {
                if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet &&
                    networkInterface.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
                {
                    continue;
                }
                var ipProps = networkInterface.GetIPProperties();
                foreach (var info in ipProps.UnicastAddresses)
                {
                    if (info.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        // The combo shows the address with the interface name in brackets, while
                        // m_possibleHosts keeps the bare address that is saved as Config.Host.
                        cbNetworkInterface.Items.Add(string.Format("{0} [{1}]", info.Address, networkInterface.Name));
                        m_possibleHosts.Add(info.Address.ToString());
                    }
                }
            }
        }

        private void frmEditConfig_Load(object sender, EventArgs e)
        {
            Localize();
            cbNetworkInterface.Items.Clear();
            /* Адрес для произвольного сетевого интерфейса */
            cbNetworkInterface.Items.Add("0.0.0.0");
            // Rebuilt together with the combo items on every load so index 0 of both is the
            // any-interface address.
            m_possibleHosts = new List<string>() { "0.0.0.0" };
            try
            {
                FillNetworkInterfaceList();
                cbNetworkInterface.SelectedIndex = 0;                
                tbTitle.Text = Config.Name;
                // A new source (no positive id) starts with its event source type's description
                // instead of its own.
                tbDescription.Text =  Config.EventSourceId > 0 ? Config.Description : Config.EventSourceType.Description;
                // A value outside a control's Minimum..Maximum throws. The catch logs it, and the
                // fields after it keep their designer defaults. The config allows channel numbers
                // up to 255, so a larger one is shown as the box's maximum.
                numPort.Value = Config.Port;
                chkEnabled.Checked = Config.Enabled;
                numInternalNumber.Value = Config.InternalNumber;
                numCommChannel.Value = Math.Min(Config.ChannelNum, numCommChannel.Maximum);
                numObjectNumShift.Value = Config.ObjectNumberShift;
                numReconnectFilterInterval.Value = Config.ReconnectFilterInterval;
                // Pads to seven digits to match the box's MaxLength of 7; for example ServerId 42
                // shows as 0000042 and parses back to 42.
                tbServerId.Text = string.Format("{0:0000000}", Config.ServerId);
                if (m_possibleHosts.Contains(Config.Host))
                {
                    cbNetworkInterface.SelectedIndex = m_possibleHosts.IndexOf(Config.Host);
                }
                else
                {
                    DialogsHelper.ShowWarning(string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_NETWORK_INTERFACE_NOT_FOUND",
                             Resources.ErrorNetworkInterfaceNotFound), Config.Host, Environment.NewLine));
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex);
            }
            finally
            {
                // In finally so the Save button reflects whatever was loaded, even when loading
                // stopped on an exception.
                CheckControls();
            }
        }

        private void InputControlValueChanged(object sender, EventArgs e)
        {
            CheckControls();
        }

        /// <summary>
        /// Shows a localized error built from the source's name, host, port and the conflict
        /// details, and returns false on conflict so the save stops and the dialog stays open.
        /// </summary>
        private bool IsPossibleSourceConfig()
        {
            string details;
            if (!BaseEventSourceConfig.TestConflictedConfigurations(Config, ExistingSourceConfigs, out details))
            {
                DialogsHelper.ShowError(string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_EVENT_SOURCE_SAVE",
                         Resources.ErrorEventSourceSave),
                        Environment.NewLine, string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_EVENT_SOURCE_NETWORK_CONFLICT", 
                        Resources.WarnEventSourceNetworkConflict), Config.Name, Config.Host, Config.Port, details),
                        AndlocaleIniFile.Instance.ReadValue("WSC_DLG_MSG_CHANGE_EVENT_SOURCE_CONFIG", Resources.MessageChangeEventSourceConfig)), 
                        DialogsHelper.TitleWarning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each control's designer text is passed along with its key to AndlocaleIniFile.ReadValue,
        /// and the result replaces that text.
        /// </summary>
        private void Localize()
        {
            Text = AndlocaleIniFile.Instance.ReadValue("WSC_TITLE_EVENT_SOURCE", Text);
            btnSave.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_SAVE", btnSave.Text);
            btnCancel.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_CANCEL", btnCancel.Text);
            chkEnabled.Text = AndlocaleIniFile.Instance.ReadValue("WSC_CHK_ENABLED", chkEnabled.Text);
            lblTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_TITLE", lblTitle.Text);
            lblDescription.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_DESC", lblDescription.Text);
            lblNetworkInterface.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_NET_INT", lblNetworkInterface.Text);
            lblPort.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_PORT", lblPort.Text);
            lblObjectNumber.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_INT_OBJ_NUM", lblObjectNumber.Text);
            lblObjectNumberShift.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_OBJ_NUM_SHIFT", lblObjectNumberShift.Text);
            lblChannelNum.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_CHNL_ID", lblChannelNum.Text);
            lblReconnectFilterInterval.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_RECONNECT_INT", lblReconnectFilterInterval.Text);
            lblServerId.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_SERV_ID", lblServerId.Text);
        }

        /// <summary>
        /// Any close, including the window's own close button, is cancelled while m_canClose is
        /// false.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (!m_canClose)
            {
                e.Cancel = true;
                return;
            }
        }
    }
}
