/*
 * Edits one Barrier event source configuration in a modal dialog and saves it to the database. On
 * Load the form fills its two lookup lists and matching combo boxes, then copies the values of
 * Config into the controls. On Save it copies them back into Config. For a TCP source it checks
 * for conflicts with ExistingSourceConfigs, then writes through EventSourceDBWorker. The
 * m_canClose flag is shared by the button handlers and OnFormClosing: since btnSave carries
 * DialogResult.OK, a failed Save clears the flag so the close that follows is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.DB;
using QuariRo.Common.EventSources;
using QuariRo.Common.Logging;
using QuariRo.Common.WindowsServiceConfig.Properties;

namespace QuariRo.Common.WindowsServiceConfig
{
    public partial class frmEditConfigBarrier : Form
    {
        /// <summary>
        /// One logger is shared by every instance of the dialog; it records creation, saving and
        /// errors.
        /// </summary>
        private static readonly AndromedaLogger logger = new AndromedaLogger();

        public frmEditConfigBarrier()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be set before the form is shown, because Load reads from it and Save writes into it
        /// and then persists this same object.
        /// </summary>
        public BarrierEventSourceConfig Config { get; set; }
        /// <summary>
        /// Other sources that a TCP configuration is checked against in IsPossibleSourceConfig; it
        /// is not read for COM sources.
        /// </summary>
        public List<BaseEventSourceConfig> ExistingSourceConfigs { get; set; }
        /// <summary>
        /// Read by the caller after the dialog closes. It is true after inserting an enabled
        /// source, or after an update whose Config had its own restart flag set.
        /// </summary>
        public bool ServicesRestartRequired { get; private set; }
        /// <summary>
        /// Starts true so a dialog that never tried to save closes normally; Save and Cancel change
        /// it before OnFormClosing reads it.
        /// </summary>
        private bool m_canClose = true;
        private List<string> m_possibleHosts;
        /// <summary>
        /// Baud rates in the same order as the cbComBaudRate items; FillChannelsComboBoxs creates
        /// both together.
        /// </summary>
        private List<uint> m_baudRate;

        /// <summary>
        /// Resets the flag so that Cancel always closes the dialog, even after a failed save.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
            => m_canClose = true;

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // A new source has no positive id yet, so it is inserted. For example, id 0 gives
                // eInsert and id 12 gives eUpdate.
                DbOperation operation = Config.EventSourceId <= 0 ? DbOperation.eInsert : DbOperation.eUpdate;
                Config.Host = m_possibleHosts[cbNetworkInterface.SelectedIndex];
                Config.Port = (int)numPort.Value;
                Config.InternalNumber = (uint)numInternalNumber.Value;
                // The value comes from the box, so a stored channel of 150 that Load showed as 99
                // is written back as 99.
                Config.ChannelNum = (uint) numCommChannel.Value;
                Config.Enabled = chkEnabled.Checked;
                Config.Name = tbTitle.Text.Trim();
                Config.Description = tbDescription.Text.Trim();
                Config.ObjectNumber2000Shift = (uint) numObjectNum2000Shift.Value;
                Config.ObjectNumber2007Shift = (uint) numObjectNum2007Shift.Value;
                Config.EventFilteredTime = (uint)numEventFilteredTime.Value;
                Config.ControlTime = (uint)numControlTime.Value;
                // Combo index 0 is the COM item and index 1 is TCP/IP, as FillChannelsComboBoxs
                // adds them, so index 0 stores 1.
                Config.UseComPort = (uint)(cbInpChannel.SelectedIndex == 0 ? 1 : 0);
                Config.ComNumber = (uint) numComNumber.Value;
                // m_baudRate holds the same values in the same order as the combo items. With no
                // rate selected (a stored rate not in the list) the stored rate is kept.
                Config.ComBaudRate = cbComBaudRate.SelectedIndex < 0 ? Config.ComBaudRate : m_baudRate[cbComBaudRate.SelectedIndex];

                // Config already holds the edited values at this point, even when the check fails
                // and nothing is written to the database.
                if (!IsPossibleSourceConfig())
                {
                    m_canClose = false;
                    return;
                }

                if (Config.Enabled)
                {
                    DialogsHelper.ShowWarning(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_BARRIER_HASP_WARNING", ""));
                }

                // A COM source keeps no network endpoint, so its host and port are overwritten
                // only after the conflict check, which COM sources skip anyway.
                if (Config.UseComPort == 1)
                {
                    Config.Host = "0.0.0.0";
                    Config.Port = 1;
                }

                // Set before the database call; if that call throws, the catch block clears it
                // again.
                m_canClose = true;

                EventSourceDBWorker.ModifyEventSourceConfig(Config, operation, Config.EventSourceType);

                if (operation == DbOperation.eInsert)
                {
                    logger.Info(
                        AndlocaleIniFile.Instance.ReadValue("WSC_LOG_EVENT_SOURCE_CREATED", Resources.LogEventSourceCreated), Config);

                    if (Config.Enabled)
                    {
                        ServicesRestartRequired = true;
                    }
                }
                else
                {
                    logger.Info(
                        AndlocaleIniFile.Instance.ReadValue("WSC_LOG_EVENT_SOURCE_SAVED", Resources.LogEventSourceSaved), Config);
#pragma warning disable 612
                    // On an update, the restart decision comes from the flag that Config carries
                    // itself. It is then cleared below so the same object does not report it
                    // again.
                    ServicesRestartRequired = Config.ServiceRestartRequired;
#pragma warning restore 612
                }
#pragma warning disable 612
                Config.ServiceRestartRequired = false;
#pragma warning restore 612
            }
            catch (Exception exc)
            {
                logger.Error(exc, AndlocaleIniFile.Instance.ReadValue("WSC_LOG_ERROR_DB_SAVE", Resources.LogErrorDBSave));
                // The source was not saved, so the dialog stays open.
                m_canClose = false;
            }
        }

        /// <summary>
        /// Save is allowed only when the title has non-blank text. tbTitle.TextChanged calls this
        /// through InputControlValueChanged, and Load calls it once at the end.
        /// </summary>
        private void CheckControls()
        {
            btnSave.Enabled = !string.IsNullOrEmpty(tbTitle.Text.Trim());
        }

        private void FillNetworkInterfaceList()
        {

            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces().Where(
                ni => ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
            {
                foreach (var addr in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        cbNetworkInterface.Items.Add($"{addr.Address} [{networkInterface.Name}]");
                        m_possibleHosts.Add(addr.Address.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Order matters here. The lists are built first so that the SelectedIndex and IndexOf
        /// calls below find their items, and the controls start in the COM layout until
        /// cbInpChannel is set.
        /// </summary>
        private void frmEditConfig_Load(object sender, EventArgs e)
        {
            Localize();

            cbNetworkInterface.Items.Clear();
            cbNetworkInterface.Items.Add("0.0.0.0");
            m_possibleHosts = new List<string> { "0.0.0.0" };

            FillChannelsComboBoxs();

            lblComNumber.Visible = true;
            numComNumber.Visible = true;
            lblComBaudRate.Visible = true;
            cbComBaudRate.Visible = true;

            lblTcpPort.Visible = false;
            numPort.Visible = false;
            lblTcpAddress.Visible = false;
            cbNetworkInterface.Visible = false;

            // Any exception, such as a stored number outside a NumericUpDown range, is logged. The
            // controls after it keep their designer defaults, and the dialog still opens.
            try
            {
                FillNetworkInterfaceList();

                // The any-interface item stays selected when the stored host is not found below.
                cbNetworkInterface.SelectedIndex = 0;
                tbTitle.Text                     = Config.Name;
                // A new source gets the default description of its event source type instead of an
                // empty text.
                tbDescription.Text               = Config.EventSourceId > 0 ? Config.Description : Config.EventSourceType.Description;
                chkEnabled.Checked               = Config.Enabled;
                numInternalNumber.Value          = Config.InternalNumber;
                // The config allows channel numbers up to 255; a larger one than the box takes is
                // shown as its maximum, since a value out of range would throw and skip the rest.
                numCommChannel.Value             = Math.Min(Config.ChannelNum, numCommChannel.Maximum);
                numObjectNum2000Shift.Value      = Config.ObjectNumber2000Shift;
                numObjectNum2007Shift.Value      = Config.ObjectNumber2007Shift;
                numEventFilteredTime.Value       = Config.EventFilteredTime;
                numControlTime.Value             = Config.ControlTime;
                // Setting this index fires cbInpChannel_SelectedIndexChanged, which switches
                // between the COM and TCP rows. UseComPort 0 selects TCP/IP, and any other value
                // selects COM.
                cbInpChannel.SelectedIndex       = Config.UseComPort == 0 ? 1 : 0;
                numComNumber.Value               = Config.ComNumber;
                // IndexOf gives -1 for a rate not in the list, which leaves no rate selected; Save
                // then keeps the stored rate.
                cbComBaudRate.SelectedIndex      = m_baudRate.IndexOf(Config.ComBaudRate);
                numPort.Text                     = Config.Port.ToString();

                if (m_possibleHosts.Contains(Config.Host))
                {
                    cbNetworkInterface.SelectedIndex = m_possibleHosts.IndexOf(Config.Host);
                }
                else if (cbInpChannel.SelectedIndex != 0)
                {
                    DialogsHelper.ShowWarning(string.Format(
                        AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_NETWORK_INTERFACE_NOT_FOUND", Resources.ErrorNetworkInterfaceNotFound),
                        Config.Host, Environment.NewLine));
                }
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
            finally
            {
                // Runs even after a failed load, so the Save button matches whatever title was
                // loaded.
                CheckControls();
            }
        }

        /// <summary>
        /// Shows either the COM-port rows (number and speed) or the TCP rows (interface and port).
        /// The other rows stay in the layout but are hidden. Any index other than 0, including -1,
        /// gives the TCP layout.
        /// </summary>
        private void cbInpChannel_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Layout is suspended so that the eight visibility changes reflow the table once,
                // and ResumeLayout in the finally block runs even if a change throws.
                tlpHost.SuspendLayout();
                if (cbInpChannel.SelectedIndex == 0)
                {
                    lblTcpAddress.Visible  = false;
                    lblComNumber.Visible   = true;
                    cbNetworkInterface.Visible = false;
                    numComNumber.Visible   = true;
                    lblTcpPort.Visible     = false;
                    lblComBaudRate.Visible = true;
                    numPort.Visible        = false;
                    cbComBaudRate.Visible  = true;
                }
                else
                {
                    lblComNumber.Visible   = false;
                    lblTcpAddress.Visible  = true;
                    numComNumber.Visible   = false;
                    cbNetworkInterface.Visible = true;
                    lblComBaudRate.Visible = false;
                    lblTcpPort.Visible     = true;
                    cbComBaudRate.Visible  = false;
                    numPort.Visible        = true;
                }
            }
            finally
            {
                tlpHost.ResumeLayout();
            }
        }

        private void InputControlValueChanged(object sender, EventArgs e)
            => CheckControls();

        /// <summary>
        /// Returns true when the source can be saved. For TCP, TestConflictedConfigurations
        /// compares it with the existing sources and returns a description of the clashing ones for
        /// the error message.
        /// </summary>
        private bool IsPossibleSourceConfig()
        {
            // Пропускаем подключение по COM-порту, нам нужно только создать
            // конфигурацию (по IP-адресу точно не подключимся)
            if (Config.UseComPort == 1) return true;

            // Config.Host and Config.Port already hold the values chosen in the form, because Save
            // copies them before calling this.
            bool result = BaseEventSourceConfig.TestConflictedConfigurations(Config, ExistingSourceConfigs, out string sourcesText);

            if (!result)
            {
                DialogsHelper.ShowError(
                    string.Format(
                        AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_EVENT_SOURCE_SAVE", Resources.ErrorEventSourceSave),
                        Environment.NewLine,
                        string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_EVENT_SOURCE_NETWORK_CONFLICT", Resources.WarnEventSourceNetworkConflict),
                            Config.Name, Config.Host, Config.Port, sourcesText),
                        AndlocaleIniFile.Instance.ReadValue("WSC_DLG_MSG_CHANGE_EVENT_SOURCE_CONFIG", Resources.MessageChangeEventSourceConfig)),
                    DialogsHelper.TitleWarning);
            }

            return result;
        }

        /// <summary>
        /// Each text is looked up by key, and the current designer text is used as the fallback
        /// when the key is missing.
        /// </summary>
        private void Localize()
        {
            Text                            = AndlocaleIniFile.Instance.ReadValue("WSC_TITLE_EVENT_SOURCE"                    , Text);
            btnSave.Text                    = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_SAVE"                              , btnSave.Text);
            btnCancel.Text                  = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_CANCEL"                            , btnCancel.Text);
            chkEnabled.Text                 = AndlocaleIniFile.Instance.ReadValue("WSC_CHK_ENABLED"                           , chkEnabled.Text);
            lblTitle.Text                   = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_TITLE"                      , lblTitle.Text);
            lblDescription.Text             = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_DESC"                       , lblDescription.Text);
            lblObjectNumber.Text            = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_INT_OBJ_NUM"                , lblObjectNumber.Text);
            lblChannelNum.Text              = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_CHNL_ID"                    , lblChannelNum.Text);
            lblObjectNumber2000Shift.Text   = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_OBJNUM_2000_SHIFT"          , lblObjectNumber2000Shift.Text);
            lblObjectNumber2007Shift.Text   = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_OBJNUM_2007_SHIFT"          , lblObjectNumber2007Shift.Text);
            lblEventFilteredTime.Text       = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_EVENT_FILTERED_INT"         , lblEventFilteredTime.Text);
            lblControlTime.Text             = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_CONTROL_TIME_INT"           , lblControlTime.Text);
            lblInputChannel.Text            = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_INPUT_CHANNEL"              , lblInputChannel.Text);
            lblComNumber.Text               = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_COM_PORT_NUM"               , lblComNumber.Text);
            lblComBaudRate.Text             = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_COM_PORT_SPEED"             , lblComBaudRate.Text);
            lblTcpAddress.Text              = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_NET_INT"                    , lblTcpAddress.Text);
            lblTcpPort.Text                 = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_PORT"                       , lblTcpPort.Text);
        }

        /// <summary>
        /// The channel items must stay in the order COM then TCP/IP, because Load and Save treat
        /// index 0 as COM. The baud rate items must match m_baudRate one for one.
        /// </summary>
        private void FillChannelsComboBoxs()
        {
            cbInpChannel.Items.Clear();
            cbInpChannel.Items.Add(AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_INPUT_CHANNEL_COM","COM порт"));
            cbInpChannel.Items.Add(AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_INPUT_CHANNEL_TCP", "TCP/IP"));

            // Each rate in the list matches the item added at the same position below, so an index
            // found in one is valid in the other.
            m_baudRate = new List<uint> { 110, 330, 600, 1200, 2400, 4800, 9600, 14400, 19200, 38400, 56000, 57600, 115200 };
            cbComBaudRate.Items.Clear();
            cbComBaudRate.Items.Add(110);
            cbComBaudRate.Items.Add(330);
            cbComBaudRate.Items.Add(600);
            cbComBaudRate.Items.Add(1200);
            cbComBaudRate.Items.Add(2400);
            cbComBaudRate.Items.Add(4800);
            cbComBaudRate.Items.Add(9600);
            cbComBaudRate.Items.Add(14400);
            cbComBaudRate.Items.Add(19200);
            cbComBaudRate.Items.Add(38400);
            cbComBaudRate.Items.Add(56000);
            cbComBaudRate.Items.Add(57600);
            cbComBaudRate.Items.Add(115200);
        }

        /// <summary>
        /// Cancels any close while m_canClose is false. After a failed save, other ways of closing
        /// are also refused until Cancel resets the flag or a save succeeds.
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
