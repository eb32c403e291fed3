/*
 * A dialog that edits one event source's settings and writes them to the database. On load it
 * fills the lists of protocols, channel types, serial ports, transports, baud rates and local IPv4
 * addresses, then copies `Config` into the controls. Choosing a transport switches between the
 * serial-port and TCP fields. On save the controls are copied back into `Config`, a TCP source is
 * checked for clashes with `ExistingSourceConfigs`, and the source is inserted or updated.
 * `m_canClose` and the `FormClosing` handler keep the window open when the save is refused or
 * fails. `Config` and `ExistingSourceConfigs` must be set before the form is shown.
 */
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.DB;
using QuariRo.Common.EventSources;
using QuariRo.Common.Logging;
using QuariRo.Common.EventSources.Attributes;
using QuariRo.Common.EventSources.Configurations.EventSource;
using QuariRo.Common.EventSources.Configurations.TransportProtocol;
using QuariRo.Common.WindowsServiceConfig.Properties;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Windows.Forms;
using System.IO.Ports;

namespace QuariRo.Common.WindowsServiceConfig
{
    public partial class frmEditConfigCommon : Form
    {
		#region Static Fields
		/// <summary>
		/// Shared by every instance; used to log load and save failures and each successful save.
		/// </summary>
		private static readonly AndromedaLogger logger = new AndromedaLogger();
		#endregion

        /// <summary>
        /// The Save button carries DialogResult.OK, so the form closes after its Click handler
        /// unless `OnFormClosing` sees this flag false. It starts true so the window can be closed
        /// without saving.
        /// </summary>
        private bool m_canClose = true;
        /// <summary>
        /// Runs parallel to `cbNetworkInterface.Items`: the host at index i belongs to the item at
        /// index i. Index 0 is the any-address. It is built in Load, so the interface list can't be
        /// filled before Load runs.
        /// </summary>
        private List<string> m_possibleHosts;

	    /// <summary>
	    /// Read in Load to fill the controls and changed in place by Save, so the caller sees the
	    /// edited values afterwards.
	    /// </summary>
	    public CommonEventSourceConfig Config { get; set; }

        /// <summary>
        /// Compared against the edited config only when it uses TCP, to detect host and port
        /// clashes.
        /// </summary>
        public List<BaseEventSourceConfig> ExistingSourceConfigs { get; set; }

        /// <summary>
        /// Set after a successful save: true for a newly inserted source that is enabled, or copied
        /// from the config's own flag on update.
        /// </summary>
        public bool ServicesRestartRequired { get; private set; }

        public frmEditConfigCommon()
        {
            InitializeComponent();
        }

        private void FillNetworkInterfaceList()
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            cbNetworkInterface.Items.Add(String.Format("{0} [{1}]", ip.Address, ni.Name));
                            m_possibleHosts.Add(ip.Address.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The lists are filled before `Config` is read, because the selections below look items up
        /// in them. The serial fields are shown by default until the transport handler runs.
        /// </summary>
        private void frmEditConfigCommon_Load(object sender, EventArgs e)
        {
            Localize();
            cbNetworkInterface.Items.Clear();
            cbNetworkInterface.Items.Add(IPAddress.Any.ToString());
            m_possibleHosts = new List<String>() {IPAddress.Any.ToString()};
            FillStaticComboboxes();

            lblComNumber.Visible = true;
            cbComNumber.Visible = true;
            lblComBaudRate.Visible = true;
            cbComBaudRate.Visible = true;

            lblTcpPort.Visible = false;
            numTcpPort.Visible = false;
            lblTcpAddress.Visible = false;
            cbNetworkInterface.Visible = false;

			// Any exception is logged and the remaining fields keep their defaults. The finally
			// block still sets the Save button's state from the title.
			try
			{
				FillNetworkInterfaceList();
				// No interface is preselected; switching to TCP below picks the any-interface item,
				// and the stored host replaces it if it is found.
				cbNetworkInterface.SelectedIndex = -1;

				tbTitle.Text = Config.Name;
				// A source not yet stored (id zero or below) starts with its type's description as
				// its text.
				tbDescription.Text = Config.EventSourceId <= 0 ? Config.EventSourceType.Description : Config.Description;
				chkEnabled.Checked = Config.Enabled;

				numInternalNumber.Value = Config.InternalNumber;
				cbChannelType.SelectedItem = Config.ChannelType;
				// The config allows channel numbers up to 255; a larger one than the box takes is
				// shown as its maximum, since a value out of range would throw and skip the rest.
				numCommChannel.Value = Math.Min(Config.ChannelNum, numCommChannel.Maximum);
				numObjectNumShift.Value = Config.ObjectNumberShift;

				// `FindString` matches the start of the displayed, possibly localized, text and
				// ignores case. If nothing matches it returns -1, and no protocol is selected.
				cbProtocol.SelectedIndex = cbProtocol.FindString(Config.EventSourceProtocol.ProtocolName);

				// Setting the index raises cbTransport_SelectedIndexChanged, which switches the
				// serial and TCP fields shown. The item is found by its key, the protocol name,
				// since the displayed text may be localized.
				cbTransport.SelectedIndex = cbTransport.Items.Cast<KeyValuePair<string, string>>().ToList().FindIndex(i => i.Key == Config.TransportProtocol.ProtocolName);

				Rs232TransportProtocolConfiguration rs232ProtocolConfiguration = Config.TransportProtocol as Rs232TransportProtocolConfiguration;
				if (rs232ProtocolConfiguration != null)
				{
					// This runs after the transport handler has picked the first port. A stored
					// port that is still present replaces that pick.
					cbComNumber.SelectedItem = rs232ProtocolConfiguration.PortNumber;
					// The list holds boxed uint values, so the int rate is cast to uint to compare
					// equal; a boxed int would not match any item.
					cbComBaudRate.SelectedItem = (uint) rs232ProtocolConfiguration.BaudRate;
				}
				else
				{
					TcpIpTransportProtocolConfiguration tcpIpTransportProtocolConfiguration = Config.TransportProtocol as TcpIpTransportProtocolConfiguration;
					if (tcpIpTransportProtocolConfiguration != null)
					{
						numTcpPort.Text = tcpIpTransportProtocolConfiguration.Port.ToString();
						if (m_possibleHosts.Contains(tcpIpTransportProtocolConfiguration.Host))
						{
							// This index works because `m_possibleHosts` and the combo items share
							// the same order.
							cbNetworkInterface.SelectedIndex = m_possibleHosts.IndexOf(tcpIpTransportProtocolConfiguration.Host);
						}
						else
						{
							// The stored host is not on this machine now, so the any-interface item
							// stays selected.
							DialogsHelper.ShowWarning(String.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_NETWORK_INTERFACE_NOT_FOUND", Resources.ErrorNetworkInterfaceNotFound), tcpIpTransportProtocolConfiguration.Host, System.Environment.NewLine));
						}
					}
				}
			}
			catch (Exception ex)
			{
				logger.Error(ex);
			}
			finally
			{
				CheckControls();
			}
        }

        /// <summary>
        /// Wired to the title box's TextChanged, so the Save button follows every edit of the
        /// title.
        /// </summary>
        private void InputControlValueChanged(object sender, EventArgs e)
        {
            CheckControls();
        }
        /// <summary>
        /// Returns true for an RS-232 source, and for a TCP source with no clash. A TCP clash shows
        /// an error naming the host, port and conflict text, then returns false. Any other or null
        /// transport returns false with no message.
        /// </summary>
        private bool IsPossibleSourceConfig()
        {
            TcpIpTransportProtocolConfiguration tcpIpTransportProtocolConfiguration = Config.TransportProtocol as TcpIpTransportProtocolConfiguration;
            if (tcpIpTransportProtocolConfiguration != null)
            {
                string conflictText;
                if (BaseEventSourceConfig.TestConflictedConfigurations(Config, ExistingSourceConfigs, out conflictText))
                {
                    return true;
                }
                else
                {
                    DialogsHelper.ShowError(
                        String.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_EVENT_SOURCE_SAVE", Resources.ErrorEventSourceSave),
                            System.Environment.NewLine,
                            String.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_EVENT_SOURCE_NETWORK_CONFLICT", Resources.WarnEventSourceNetworkConflict), Config.Name, tcpIpTransportProtocolConfiguration.Host, tcpIpTransportProtocolConfiguration.Port, conflictText),
                            AndlocaleIniFile.Instance.ReadValue("WSC_DLG_MSG_CHANGE_EVENT_SOURCE_CONFIG", Resources.MessageChangeEventSourceConfig)),
                        DialogsHelper.TitleWarning);
                }
            }
            else if (Config.TransportProtocol is Rs232TransportProtocolConfiguration)
            {
                return true;
            }

            return false;
        }

        private void Localize()
        {
            // Each key's value comes from the locale file, with the text set in the designer as
            // the fallback.
            Text = AndlocaleIniFile.Instance.ReadValue("WSC_TITLE_EVENT_SOURCE", Text);
            btnSave.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_SAVE", btnSave.Text);
            btnCancel.Text = AndlocaleIniFile.Instance.ReadValue("WSC_BTN_CANCEL", btnCancel.Text);

            chkEnabled.Text = AndlocaleIniFile.Instance.ReadValue("WSC_CHK_ENABLED", chkEnabled.Text);
            lblTitle.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_TITLE", lblTitle.Text);
            lblDescription.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_DESC", lblDescription.Text);
            lblObjectNumber.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_INT_OBJ_NUM", lblObjectNumber.Text);
            lblChannelType.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_CHNL_TYPE", lblChannelType.Text);
            lblChannelNum.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_CHNL_ID", lblChannelNum.Text);
            lblObjectNumberShift.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_OBJ_NUM_SHIFT", lblObjectNumberShift.Text);
            lblProtocol.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_PROTOCOL", lblProtocol.Text);
            lblTransport.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_INPUT_CHANNEL", lblTransport.Text);
            lblComNumber.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_COM_PORT_NUM", lblComNumber.Text);
            lblComBaudRate.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_COM_PORT_SPEED", lblComBaudRate.Text);
            lblTcpAddress.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_NET_INT", lblTcpAddress.Text);
            lblTcpPort.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_PORT", lblTcpPort.Text);
        }

        private void FillStaticComboboxes()
        {
            cbProtocol.Items.Clear();
            cbProtocol.ValueMember = "Key";
            cbProtocol.DisplayMember = "Value";

            // Protocols without a `ProtocolNameAttribute` are skipped. Each item pairs the
            // protocol's key with its localized display name.
            foreach (var protocol in BaseEventSourceProtocolConfiguration.Protocols)
            {
                var protocolNameAttribute =
                        protocol.Value.GetCustomAttributes(typeof(ProtocolNameAttribute), false).FirstOrDefault()
                                as ProtocolNameAttribute;
                if (protocolNameAttribute != null)
                {
                    cbProtocol.Items.Add(
                        new KeyValuePair<string, string>(protocol.Key,
                                AndlocaleIniFile.Instance.ReadValue(protocolNameAttribute.Localize,
                                        protocolNameAttribute.Name)));
                }
            }

            foreach (ChannelType channelType in ChannelType.PossibleTypesCommon.Values)
            {
                cbChannelType.Items.Add(channelType);
            }

            // Only ports present on this machine now are listed. If there are none, the list stays
            // empty and no port can be selected.
            List<string> portNames = SerialPort.GetPortNames().ToList();

            foreach (string portName in portNames)
            {
                cbComNumber.Items.Add(portName);
            }

            cbTransport.Items.Clear();
            cbTransport.ValueMember = "Key";
            cbTransport.DisplayMember = "Value";

            // The transport handler shows the serial fields only for index 0, so the serial
            // transport must be the first entry added here.
            foreach (var protocol in BaseTransportProtocolConfiguration.Protocols)
            {
                var protocolNameAttribute =
                        protocol.Value.GetCustomAttributes(typeof(ProtocolNameAttribute), false).FirstOrDefault()
                                as ProtocolNameAttribute;
                if (protocolNameAttribute != null)
                {
                    cbTransport.Items.Add(
                        new KeyValuePair<string, string>(protocol.Key,
                                AndlocaleIniFile.Instance.ReadValue(protocolNameAttribute.Localize,
                                        protocolNameAttribute.Name)));
                }
            }
			
			
			cbComBaudRate.Items.Clear();
            List<uint> listBaudRate = new List<uint>() {110, 330, 600, 1200, 2400, 4800, 9600, 14400, 19200, 38400, 56000, 57600, 115200 };

            #region Populate cbComBaudRate combobox.
            foreach (uint val in listBaudRate)
            {
                cbComBaudRate.Items.Add(val);
            }
            // This is the default for sources whose stored transport is not RS-232. Load overrides
            // it for serial sources.
            cbComBaudRate.SelectedItem = (uint)19200;
            #endregion
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling here keeps the dialog open after a refused or failed save, even though
            // the Save button's DialogResult asked it to close.
            if (!m_canClose)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Index 0 means the serial transport. Any other index, including -1 when Load found no
        /// match, shows the TCP fields. Layout is suspended so the eight visibility changes cause
        /// one relayout, and the finally block always resumes it.
        /// </summary>
        private void cbTransport_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                tlpHost.SuspendLayout();
                if (cbTransport.SelectedIndex == 0)
                {
                    lblTcpAddress.Visible = false;
                    lblComNumber.Visible = true;
                    cbNetworkInterface.Visible = false;
                    cbComNumber.Visible = true;

                    lblTcpPort.Visible = false;
                    lblComBaudRate.Visible = true;
                    numTcpPort.Visible = false;
                    cbComBaudRate.Visible = true;
					
                    // Picks the first port found so a serial source always has a port selected,
                    // when one exists.
                    if (cbComNumber.Items.Count > 0)
                    {
                            cbComNumber.SelectedIndex = 0;
                    }
                }
                else
                {
                    lblComNumber.Visible = false;
                    lblTcpAddress.Visible = true;
                    cbComNumber.Visible = false;
                    cbNetworkInterface.Visible = true;

                    lblComBaudRate.Visible = false;
                    lblTcpPort.Visible = true;
                    cbComBaudRate.Visible = false;
                    numTcpPort.Visible = true;

                    // The first item is always the any-address added in Load, which is at index 0
                    // of `m_possibleHosts`. Switching to TCP therefore selects the any-address.
                    string host = cbNetworkInterface.Items.Cast<String>().FirstOrDefault();
                    if (host != null)
                    {
                        if (m_possibleHosts.Contains(host))
                        {
                            cbNetworkInterface.SelectedIndex = m_possibleHosts.IndexOf(host);
                        }
                        else
                        {
                            DialogsHelper.ShowWarning(String.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_NETWORK_INTERFACE_NOT_FOUND", Resources.ErrorNetworkInterfaceNotFound), Config.Host, System.Environment.NewLine));
                        }
                    }
                }
            }
            finally
            {
                tlpHost.ResumeLayout();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Clears a false flag left by an earlier refused save, so Cancel, which carries
            // DialogResult.Cancel, can close the form.
            m_canClose = true;
        }

        /// <summary>
        /// Runs before the OK result closes the form. Any path that leaves `m_canClose` false keeps
        /// the dialog open.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                Config.Name = tbTitle.Text.Trim();
                Config.Description = tbDescription.Text.Trim();

                object selectedItem = cbProtocol.SelectedItem;
                if (selectedItem is KeyValuePair<string, string>)
                {
                    KeyValuePair<string, string> protocolKvp = (KeyValuePair<string, string>) selectedItem;

                    // Only the "LLR8000" key builds a new protocol config. Any other selection
                    // keeps the existing `EventSourceProtocol` unchanged.
                    if (protocolKvp.Key.ToString() == "LLR8000")
                    {
                        Config.EventSourceProtocol = new LLR8000EventSourceProtocolConfiguration();
                    }
                }

                // The ranges set in the designer keep these values non-negative, so the casts to
                // uint don't wrap. The channel is 1–99 and the shift is 0–900000.
                Config.InternalNumber = (uint) numInternalNumber.Value;
                Config.ChannelNum = (uint) numCommChannel.Value;
                Config.ObjectNumberShift = (uint) numObjectNumShift.Value;
                Config.ChannelType = (EventSources.ChannelType)cbChannelType.SelectedItem;

                selectedItem = cbTransport.SelectedItem;
                bool isRs232Transport = false;
                if (selectedItem is KeyValuePair<string, string>)
                {
                    KeyValuePair<string, string> protocolKvp = (KeyValuePair<string, string>) selectedItem;

                    // Only the "COM" key counts as serial. Every other transport, or no selection
                    // at all, is saved as TCP.
                    isRs232Transport = protocolKvp.Key.ToString() == "COM";
                }

                if (isRs232Transport)
                {
                    Config.TransportProtocol = new Rs232TransportProtocolConfiguration()
                    {
                        // With no port selected (none on this machine) the stored port is kept.
                        PortNumber = cbComNumber.SelectedItem?.ToString() ?? (Config.TransportProtocol as Rs232TransportProtocolConfiguration)?.PortNumber,
                        BaudRate = (int) (uint) cbComBaudRate.SelectedItem
                    };
                }
                else
                {
                    // The host is the raw address at the selected index, not the display text.
                    // With no interface selected, index -1 throws, and the catch below keeps the
                    // dialog open.
                    Config.TransportProtocol = new TcpIpTransportProtocolConfiguration()
                    {
                        Host = m_possibleHosts[cbNetworkInterface.SelectedIndex],
                        Port = (int) numTcpPort.Value
                    };
                }

                Config.Enabled = chkEnabled.Checked;

                // `Config` has already been changed in place, so a refused save still leaves the
                // edited values in it.
                if (!IsPossibleSourceConfig())
                {
                    m_canClose = false;
                    return;
                }

                m_canClose = true;

                // An id of zero or below means the source is not stored yet, so it is inserted.
                var dbOperation = Config.EventSourceId <= 0 ? DbOperation.INSERT : DbOperation.UPDATE;
                EventSourceDBWorker.ModifyEventSourceConfig(Config, dbOperation, Config.EventSourceType);
                if (dbOperation == DbOperation.INSERT)
                {
                    logger.Info(
                            AndlocaleIniFile.Instance.ReadValue("WSC_LOG_EVENT_SOURCE_CREATED",
                                    Resources.LogEventSourceCreated), Config);
                    // Only an enabled new source needs the services restarted.
                    if (Config.Enabled)
                    {
                        ServicesRestartRequired = true;
                    }
                }
                else
                {
                    logger.Info(
                            AndlocaleIniFile.Instance.ReadValue("WSC_LOG_EVENT_SOURCE_SAVED",
                                    Resources.LogEventSourceSaved), Config);
                    ServicesRestartRequired = Config.ServiceRestartRequired;
                }

                // The flag is cleared once it has been read, so a later save counts only changes
                // made after this one.
                Config.ServiceRestartRequired = false;
            }
            catch (Exception ex)
            {
                logger.Error(ex,
                        AndlocaleIniFile.Instance.ReadValue("WSC_LOG_ERROR_DB_SAVE", Resources.LogErrorDBSave));
                // The source was not saved, so the dialog stays open.
                m_canClose = false;
            }
        }

        /// <summary>
        /// Save is enabled only when the title has a non-whitespace character. For example, "   "
        /// trims to empty and disables it.
        /// </summary>
        private void CheckControls()
        {
            btnSave.Enabled = !String.IsNullOrEmpty(tbTitle.Text.Trim());
        }
    }
}
