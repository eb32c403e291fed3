/*
 * A Windows Forms dialog for editing one event source config, either a Jupiter source or the other
 * CML kind. On load it lists the local addresses the source can bind to and the channel types,
 * hides two fields for Jupiter, and copies Config into the controls. On save it copies the
 * controls back into Config, checks the result against ExistingSourceConfigs, and inserts or
 * updates the row through EventSourceDBWorker. The Save and Cancel handlers set m_canClose, and
 * the FormClosing handler reads it to allow or block the close. The caller must set Config before
 * showing the dialog, because both Load and Save read it without a null check.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.EventSources;
using QuariRo.Common.Logging;
using QuariRo.Common.WindowsServiceConfig.Properties;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using QuariRo.Common.DB;

namespace QuariRo.Common.WindowsServiceConfig
{
    public class frmEditConfigCmlJupiter : Form
    {
        /// <summary>
        /// One logger is shared by every instance of the dialog.
        /// </summary>
        private static readonly AndromedaLogger logger = new AndromedaLogger();
        /// <summary>
        /// Holds the bare address strings for cbNetworkInterface, in the same order as its items,
        /// so a combo index also indexes this list. Load rebuilds it with the wildcard entry at
        /// index 0.
        /// </summary>
        private List<string> m_possibleHosts;

        /// <summary>
        /// btnSave has DialogResult.OK, so any click on it closes the dialog unless OnFormClosing
        /// cancels it. This flag is how a rejected save keeps the dialog open.
        /// </summary>
        private bool m_canClose = true;

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tlpHost;
        private Label lblTitle;
        private TextBox tbTitle;
        private TextBox tbDescription;
        private Label lblDescription;
        private Label lblNetworkInterface;
        private ComboBox cbNetworkInterface;
        private Label lblPort;
        private NumericUpDown numPort;
        private Label lblObjectNumber;
        private NumericUpDown numObjectNumShift;
        private NumericUpDown numCommChannel;
        private NumericUpDown numInternalNumber;
        private Label lblObjectNumberShift;
        private Label lblChannelType;
        private CheckBox chkEnabled;
        private FlowLayoutPanel flpButtons;
        private Button btnSave;
        private Button btnCancel;
        private Label lblChannelNum;
        private ComboBox _cmbChannelType;
        private Label lblPingInterval;
        private NumericUpDown numPingInterval;

        public frmEditConfigCmlJupiter()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The config being edited. Save writes the control values into this same object, so the
        /// caller sees the changes even when the database call fails.
        /// </summary>
        public CmlEventSourceConfig Config { get; set; }
        /// <summary>
        /// The other sources that Save checks the edited config against for conflicts.
        /// </summary>
        public List<BaseEventSourceConfig> ExistingSourceConfigs { get; set; }
        /// <summary>
        /// The caller reads this after the dialog closes. It is set only by a successful save.
        /// </summary>
        public bool ServicesWillRestarted { get; private set; }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // A cancelled edit after a rejected save must still be allowed to close.
            m_canClose = true;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Decided before the fields are copied, because id <= 0 marks a record not yet in
                // the database.
                var dbOperation = (Config.EventSourceId <= 0) ? DbOperation.Insert : DbOperation.Update;

                // SelectedIndex cannot be -1 here, because CheckControls keeps Save disabled until
                // an interface is selected. The parallel list turns the display text back into a
                // plain address.
                Config.Host = m_possibleHosts[cbNetworkInterface.SelectedIndex];
                Config.ChannelType = (ChannelType)_cmbChannelType.SelectedItem;
                Config.Port = (int)numPort.Value;
                Config.InternalNumber = (uint)numInternalNumber.Value;
                Config.ChannelNum = (uint)numCommChannel.Value;
                Config.ObjectNumberShift = (uint)numObjectNumShift.Value;
                Config.PingInterval = (uint)numPingInterval.Value;
                Config.Enabled = chkEnabled.Checked;
                Config.Name = tbTitle.Text.Trim();
                Config.Description = tbDescription.Text.Trim();
                // This field is always written as 1, whatever value the config held before.
                Config.CryptoMethod = 1u;

                if (!IsPossibleSourceConfig())
                {
                    // Keeps the dialog open so the user can change the conflicting values.
                    m_canClose = false;
                    return;
                }

                // This is set before the database call. An exception from saving is logged, and
                // the catch below keeps the dialog open.
                m_canClose = true;

                // The operation chosen at the top is passed in, so a new record is inserted and an
                // existing one is updated.
                EventSourceDBWorker.ModifyEventSourceConfig(Config, dbOperation, Config.EventSourceType);

                // A new source asks for a restart only when it is enabled. An update follows the
                // flag the config itself carries.
                if (dbOperation == DbOperation.Insert)
                {
                    // The log text comes from the locale file. The compiled resource is the
                    // fallback when the key is missing.
                    logger.Info(AndlocaleIniFile.Instance.ReadValue("WSC_LOG_EVENT_SOURCE_CREATED", Resources.LogEventSourceCreated), Config);
                    if (Config.Enabled)
                    {
                        ServicesWillRestarted = true;
                    }
                }
                else
                {
                    logger.Info(AndlocaleIniFile.Instance.ReadValue("WSC_LOG_EVENT_SOURCE_SAVED", Resources.LogEventSourceSaved), Config);
                    ServicesWillRestarted = Config.ServiceRestartRequired;
                }

                // The flag is cleared after it has been read, so the next edit of this config
                // starts from false.
                Config.ServiceRestartRequired = false;
            }
            catch(Exception ex)
            {
                logger.Error(ex, AndlocaleIniFile.Instance.ReadValue("WSC_LOG_ERROR_DB_SAVE", Resources.LogErrorDBSave));
                m_canClose = false;
            }
        }

        /// <summary>
        /// Only the title box and the interface combo call this. Changing the numeric fields does
        /// not recompute the button state.
        /// </summary>
        private void CheckControls()
        {
            // Saving needs a non-blank title and a selected interface.
            btnSave.Enabled =
                !string.IsNullOrEmpty(this.tbTitle.Text.Trim())
                && cbNetworkInterface.Items.Count > 0
                && cbNetworkInterface.SelectedIndex >= 0; 
        }

        private void FillChannelTypeList()
        {
            foreach (var chType in ChannelType.PossibleTypesCML.Values)
            {
                _cmbChannelType.Items.Add(chType);
            }
        }

        private void FillNetworkInterfaceList()
        {
            // Interface status is not checked, so addresses of adapters that are down are listed
            // as well.
            var allNetInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface newWorkInterface in allNetInterfaces)
            {
                // Only Wi-Fi and Ethernet interfaces are listed, one entry per IPv4 unicast
                // address. An interface with two IPv4 addresses yields two entries.
                if ((newWorkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    || (newWorkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
                {
                    foreach (var addr in newWorkInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            // The combo shows the address followed by the interface name in
                            // brackets. The host list gets only the address, so the two lists grow
                            // in step.
                            cbNetworkInterface.Items.Add($@"{addr.Address} [{newWorkInterface.Name}]");
                            m_possibleHosts.Add(addr.Address.ToString());
                        }
                    }
                }
            }
        }

        private void frmEditConfig_Load(object sender, EventArgs e)
        {
            // Localize runs first so that the warning below and the later fields use the localized
            // labels.
            this.Localize();

            this.cbNetworkInterface.Items.Clear();
            // The wildcard address is always the first entry in both lists. Saving it means the
            // source is not tied to one interface.
            this.cbNetworkInterface.Items.Add("0.0.0.0");
            m_possibleHosts = new List<string> { "0.0.0.0" };

            try
            {
                this.FillNetworkInterfaceList();
                // Setting the index raises SelectedIndexChanged, which runs CheckControls once
                // before the fields are filled.
                this.cbNetworkInterface.SelectedIndex = 0;
                this.FillChannelTypeList();
                _cmbChannelType.SelectedIndex = 0;

                // Jupiter sources keep the first channel type and have no object-number shift or
                // ping interval fields.
                if (Config.EventSourceType == EventSourceType.JupiterEventSourceType)
                {
                    _cmbChannelType.SelectedIndex = 0;
                    lblObjectNumberShift.Visible = false;
                    numObjectNumShift.Visible = false;
                    lblPingInterval.Visible = false;
                    numPingInterval.Visible = false;
                    // Takes back the room of the two hidden rows.
                    this.Height -= 50;
                }
                else
                {
                    // Index 1 requires PossibleTypesCML to hold at least two types. Otherwise this
                    // throws and the rest of the load is skipped.
                    _cmbChannelType.SelectedIndex = 1;
                }

                this.tbTitle.Text = Config.Name;
                // A new source (id <= 0) starts with its type's description.
                this.tbDescription.Text = (Config.EventSourceId > 0) ? Config.Description : Config.EventSourceType.Description;
                // NumericUpDown throws when a value is outside Minimum..Maximum, and the catch below
                // would then skip every later field. The config allows channel numbers up to 255,
                // so a larger one is shown as the box's maximum.
                this.numPort.Value = Config.Port;
                this.chkEnabled.Checked = Config.Enabled;
                this.numInternalNumber.Value = Config.InternalNumber;
                this.numCommChannel.Value = Math.Min(Config.ChannelNum, numCommChannel.Maximum);
                this.numObjectNumShift.Value = Config.ObjectNumberShift;
                this.numPingInterval.Value = Config.PingInterval;
                // When the stored host is not among the local addresses, selection stays on the
                // wildcard entry. Saving without picking another entry then replaces the stored
                // host with the wildcard.
                if (m_possibleHosts.Contains(Config.Host))
                {
                    this.cbNetworkInterface.SelectedIndex = m_possibleHosts.IndexOf(Config.Host);
                }
                else
                {
                    DialogsHelper.ShowWarning(string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_NETWORK_INTERFACE_NOT_FOUND", Resources.ErrorNetworkInterfaceNotFound),
                                                                Config.Host, Environment.NewLine));
                }

                // The stored channel type replaces the default picked above whenever it is among
                // the listed items.
                _cmbChannelType.SelectedItem = Config.ChannelType;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            finally
            {
                // The save button state is recomputed even when loading failed part way.
                this.CheckControls();
            }
        }

        /// <summary>
        /// Wired to tbTitle.TextChanged and cbNetworkInterface.SelectedIndexChanged.
        /// </summary>
        private void InputControlValueChanged(object sender, EventArgs e)
        {
            this.CheckControls();
        }

        /// <summary>
        /// Shows the conflict message and returns false when the config clashes with another
        /// existing source. Returns true when there is no clash.
        /// </summary>
        private bool IsPossibleSourceConfig()
        {
            string conflictMessage;

            // The test returns true when there is no conflict. When there is one, conflictMessage
            // holds its detail.
            if (BaseEventSourceConfig.TestConflictedConfigurations(Config, ExistingSourceConfigs, out conflictMessage))
                return true;

            // The outer template takes a newline, the filled-in conflict text (name, host, port,
            // detail) and a closing hint, in that order.
            DialogsHelper.ShowError(string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_ERROR_EVENT_SOURCE_SAVE", Resources.ErrorEventSourceSave), Environment.NewLine,
                                    string.Format(AndlocaleIniFile.Instance.ReadValue("WSC_DLG_WARN_EVENT_SOURCE_NETWORK_CONFLICT", Resources.WarnEventSourceNetworkConflict),
                                    Config.Name, Config.Host, Config.Port, conflictMessage), AndlocaleIniFile.Instance.ReadValue("WSC_DLG_MSG_CHANGE_EVENT_SOURCE_CONFIG", Resources.MessageChangeEventSourceConfig)),
                                    DialogsHelper.TitleWarning);
            return false;
        }

        /// <summary>
        /// Localize reads the form title, the button captions and every label caption from the
        /// locale file.
        /// </summary>
        private void Localize()
        {
            // Each key falls back to the designer text when it is absent.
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
            lblChannelType.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_CHNL_TYPE", lblChannelType.Text);
            lblChannelNum.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_CHNL_ID", lblChannelNum.Text);
            lblPingInterval.Text = AndlocaleIniFile.Instance.ReadValue("WSC_LBL_SOURCE_PING_INT", lblPingInterval.Text);
        }


        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // While the flag is false, every close is blocked, including the title-bar close box.
            // Only Cancel, which Escape also triggers, or a successful save set it back to true.
            if (!m_canClose)
            {
                e.Cancel = true;
                return;
            }

        }

        /// <summary>
        /// The standard designer dispose releases the component container before the base form is
        /// disposed.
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
        /// Designer layout: a two-column table of fourteen rows, with labels in column 0 and inputs
        /// in column 1. The Russian texts are the fallbacks Localize keeps when a key is missing.
        /// Enter acts as Save through AcceptButton. The numeric limits set here (port 1 to 65535,
        /// channel 1 to 99, ping interval 5 to 1800) are the ranges Load must fit the stored values
        /// into.
        /// </summary>
        private void InitializeComponent()
        {
            this.tlpHost = new TableLayoutPanel();
            this.numObjectNumShift = new NumericUpDown();
            this.numInternalNumber = new NumericUpDown();
            this.lblObjectNumberShift = new Label();
            this.lblChannelType = new Label();
            this.lblObjectNumber = new Label();
            this.lblPort = new Label();
            this.lblNetworkInterface = new Label();
            this.tbDescription = new TextBox();
            this.lblDescription = new Label();
            this.lblTitle = new Label();
            this.tbTitle = new TextBox();
            this.cbNetworkInterface = new ComboBox();
            this.numPort = new NumericUpDown();
            this.flpButtons = new FlowLayoutPanel();
            this.btnSave = new Button();
            this.btnCancel = new Button();
            this.lblChannelNum = new Label();
            this.chkEnabled = new CheckBox();
            this._cmbChannelType = new ComboBox();
            this.numCommChannel = new NumericUpDown();
            this.lblPingInterval = new Label();
            this.numPingInterval = new NumericUpDown();
            this.tlpHost.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numObjectNumShift)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInternalNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
            this.flpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCommChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPingInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpHost
            // 
            this.tlpHost.AutoSize = true;
            this.tlpHost.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpHost.ColumnCount = 2;
            this.tlpHost.ColumnStyles.Add(new ColumnStyle());
            this.tlpHost.ColumnStyles.Add(new ColumnStyle());
            this.tlpHost.Controls.Add(this.numObjectNumShift, 1, 9);
            this.tlpHost.Controls.Add(this.numInternalNumber, 1, 6);
            this.tlpHost.Controls.Add(this.lblObjectNumberShift, 0, 9);
            this.tlpHost.Controls.Add(this.lblChannelType, 0, 7);
            this.tlpHost.Controls.Add(this.lblObjectNumber, 0, 6);
            this.tlpHost.Controls.Add(this.lblPort, 0, 3);
            this.tlpHost.Controls.Add(this.lblNetworkInterface, 0, 2);
            this.tlpHost.Controls.Add(this.tbDescription, 1, 1);
            this.tlpHost.Controls.Add(this.lblDescription, 0, 1);
            this.tlpHost.Controls.Add(this.lblTitle, 0, 0);
            this.tlpHost.Controls.Add(this.tbTitle, 1, 0);
            this.tlpHost.Controls.Add(this.cbNetworkInterface, 1, 2);
            this.tlpHost.Controls.Add(this.numPort, 1, 3);
            this.tlpHost.Controls.Add(this.flpButtons, 1, 12);
            this.tlpHost.Controls.Add(this.lblChannelNum, 0, 8);
            this.tlpHost.Controls.Add(this.chkEnabled, 0, 11);
            this.tlpHost.Controls.Add(this._cmbChannelType, 1, 7);
            this.tlpHost.Controls.Add(this.numCommChannel, 1, 8);
            this.tlpHost.Controls.Add(this.lblPingInterval, 0, 10);
            this.tlpHost.Controls.Add(this.numPingInterval, 1, 10);
            this.tlpHost.Location = new System.Drawing.Point(0, 0);
            this.tlpHost.Name = "tlpHost";
            this.tlpHost.RowCount = 14;
            for (int row = 0; row < 14; row++)
            {
                this.tlpHost.RowStyles.Add(new RowStyle());
            }
            this.tlpHost.Size = new System.Drawing.Size(631, 377);
            this.tlpHost.TabIndex = 0;
            // 
            // numObjectNumShift
            // 
            this.numObjectNumShift.Increment = 1000m;
            this.numObjectNumShift.Location = new System.Drawing.Point(174, 264);
            this.numObjectNumShift.Maximum = 900000m;
            this.numObjectNumShift.Name = "numObjectNumShift";
            this.numObjectNumShift.Size = new System.Drawing.Size(128, 22);
            this.numObjectNumShift.TabIndex = 7;
            // 
            // numInternalNumber
            // 
            this.numInternalNumber.Location = new System.Drawing.Point(174, 180);
            this.numInternalNumber.Maximum = 99999m;
            this.numInternalNumber.Minimum = 1m;
            this.numInternalNumber.Name = "numInternalNumber";
            this.numInternalNumber.Size = new System.Drawing.Size(128, 22);
            this.numInternalNumber.TabIndex = 5;
            this.numInternalNumber.Value = 9000m;
            // 
            // lblObjectNumberShift
            // 
            this.lblObjectNumberShift.AutoSize = true;
            this.lblObjectNumberShift.Dock = DockStyle.Fill;
            this.lblObjectNumberShift.Location = new System.Drawing.Point(3, 264);
            this.lblObjectNumberShift.Margin = new Padding(3);
            this.lblObjectNumberShift.Name = "lblObjectNumberShift";
            this.lblObjectNumberShift.Size = new System.Drawing.Size(165, 22);
            this.lblObjectNumberShift.TabIndex = 10;
            this.lblObjectNumberShift.Text = "Сдвиг номеров объектов";
            this.lblObjectNumberShift.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblChannelType
            // 
            this.lblChannelType.AutoSize = true;
            this.lblChannelType.Dock = DockStyle.Fill;
            this.lblChannelType.Location = new System.Drawing.Point(3, 208);
            this.lblChannelType.Margin = new Padding(3);
            this.lblChannelType.Name = "lblChannelType";
            this.lblChannelType.Size = new System.Drawing.Size(165, 22);
            this.lblChannelType.TabIndex = 9;
            this.lblChannelType.Text = "Тип канала связи";
            this.lblChannelType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblObjectNumber
            // 
            this.lblObjectNumber.AutoSize = true;
            this.lblObjectNumber.Dock = DockStyle.Fill;
            this.lblObjectNumber.Location = new System.Drawing.Point(3, 180);
            this.lblObjectNumber.Margin = new Padding(3);
            this.lblObjectNumber.Name = "lblObjectNumber";
            this.lblObjectNumber.Size = new System.Drawing.Size(165, 22);
            this.lblObjectNumber.TabIndex = 8;
            this.lblObjectNumber.Text = "Внутренний номер объекта";
            this.lblObjectNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Dock = DockStyle.Fill;
            this.lblPort.Location = new System.Drawing.Point(3, 152);
            this.lblPort.Margin = new Padding(3);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(165, 22);
            this.lblPort.TabIndex = 6;
            this.lblPort.Text = "Порт";
            this.lblPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblNetworkInterface
            // 
            this.lblNetworkInterface.AutoSize = true;
            this.lblNetworkInterface.Dock = DockStyle.Fill;
            this.lblNetworkInterface.Location = new System.Drawing.Point(3, 124);
            this.lblNetworkInterface.Margin = new Padding(3);
            this.lblNetworkInterface.Name = "lblNetworkInterface";
            this.lblNetworkInterface.Size = new System.Drawing.Size(165, 22);
            this.lblNetworkInterface.TabIndex = 4;
            this.lblNetworkInterface.Text = "Сетевой интерфейс";
            this.lblNetworkInterface.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbDescription
            // 
            this.tbDescription.Dock = DockStyle.Fill;
            this.tbDescription.Location = new System.Drawing.Point(174, 31);
            this.tbDescription.MaxLength = 4000;
            this.tbDescription.Multiline = true;
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.ScrollBars = ScrollBars.Vertical;
            this.tbDescription.Size = new System.Drawing.Size(454, 87);
            this.tbDescription.TabIndex = 1;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Dock = DockStyle.Fill;
            this.lblDescription.Location = new System.Drawing.Point(3, 31);
            this.lblDescription.Margin = new Padding(3);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(165, 87);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "Описание";
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Dock = DockStyle.Fill;
            this.lblTitle.Location = new System.Drawing.Point(3, 3);
            this.lblTitle.Margin = new Padding(3);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(165, 22);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Название";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbTitle
            // 
            this.tbTitle.Dock = DockStyle.Fill;
            this.tbTitle.Location = new System.Drawing.Point(174, 3);
            this.tbTitle.MaxLength = 128;
            this.tbTitle.Name = "tbTitle";
            this.tbTitle.Size = new System.Drawing.Size(454, 22);
            this.tbTitle.TabIndex = 0;
            this.tbTitle.TextChanged += new EventHandler(this.InputControlValueChanged);
            // 
            // cbNetworkInterface
            // 
            this.cbNetworkInterface.Dock = DockStyle.Fill;
            this.cbNetworkInterface.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbNetworkInterface.FormattingEnabled = true;
            this.cbNetworkInterface.Location = new System.Drawing.Point(174, 124);
            this.cbNetworkInterface.MaxDropDownItems = 10;
            this.cbNetworkInterface.Name = "cbNetworkInterface";
            this.cbNetworkInterface.Size = new System.Drawing.Size(454, 22);
            this.cbNetworkInterface.TabIndex = 2;
            this.cbNetworkInterface.SelectedIndexChanged += new EventHandler(this.InputControlValueChanged);
            // 
            // numPort
            // 
            this.numPort.Location = new System.Drawing.Point(174, 152);
            this.numPort.Maximum = 65535m;
            this.numPort.Minimum = 1m;
            this.numPort.Name = "numPort";
            this.numPort.Size = new System.Drawing.Size(128, 22);
            this.numPort.TabIndex = 3;
            this.numPort.Value = 1m;
            // 
            // flpButtons
            // 
            this.flpButtons.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.flpButtons.AutoSize = true;
            this.flpButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpHost.SetColumnSpan(this.flpButtons, 2);
            this.flpButtons.Controls.Add(this.btnSave);
            this.flpButtons.Controls.Add(this.btnCancel);
            this.flpButtons.Location = new System.Drawing.Point(471, 341);
            this.flpButtons.Margin = new Padding(0);
            this.flpButtons.Name = "flpButtons";
            this.flpButtons.Size = new System.Drawing.Size(160, 36);
            this.flpButtons.TabIndex = 11;
            // 
            // btnSave
            // 
            this.btnSave.AutoSize = true;
            this.btnSave.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnSave.DialogResult = DialogResult.OK;
            this.btnSave.Location = new System.Drawing.Point(3, 3);
            this.btnSave.Name = "btnSave";
            this.btnSave.Padding = new Padding(3);
            this.btnSave.Size = new System.Drawing.Size(82, 30);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Сохранить";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.AutoSize = true;
            this.btnCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(91, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Padding = new Padding(3);
            this.btnCancel.Size = new System.Drawing.Size(66, 30);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // lblChannelNum
            // 
            this.lblChannelNum.AutoSize = true;
            this.lblChannelNum.Dock = DockStyle.Fill;
            this.lblChannelNum.Location = new System.Drawing.Point(3, 236);
            this.lblChannelNum.Margin = new Padding(3);
            this.lblChannelNum.Name = "lblChannelNum";
            this.lblChannelNum.Size = new System.Drawing.Size(165, 22);
            this.lblChannelNum.TabIndex = 12;
            this.lblChannelNum.Text = "Номер канала связи";
            this.lblChannelNum.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkEnabled
            // 
            this.chkEnabled.AutoSize = true;
            this.tlpHost.SetColumnSpan(this.chkEnabled, 2);
            this.chkEnabled.Location = new System.Drawing.Point(3, 320);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Size = new System.Drawing.Size(185, 18);
            this.chkEnabled.TabIndex = 4;
            this.chkEnabled.Text = "Источник событий включен";
            this.chkEnabled.UseVisualStyleBackColor = true;
            // 
            // _cmbChannelType
            // 
            this._cmbChannelType.DropDownStyle = ComboBoxStyle.DropDownList;
            this._cmbChannelType.FormattingEnabled = true;
            this._cmbChannelType.Location = new System.Drawing.Point(174, 208);
            this._cmbChannelType.Name = "_cmbChannelType";
            this._cmbChannelType.Size = new System.Drawing.Size(128, 22);
            this._cmbChannelType.TabIndex = 13;
            // 
            // numCommChannel
            // 
            this.numCommChannel.Location = new System.Drawing.Point(174, 236);
            this.numCommChannel.Maximum = 99m;
            this.numCommChannel.Minimum = 1m;
            this.numCommChannel.Name = "numCommChannel";
            this.numCommChannel.Size = new System.Drawing.Size(128, 22);
            this.numCommChannel.TabIndex = 6;
            this.numCommChannel.Value = 1m;
            // 
            // lblPingInterval
            // 
            this.lblPingInterval.AutoSize = true;
            this.lblPingInterval.Dock = DockStyle.Fill;
            this.lblPingInterval.Location = new System.Drawing.Point(3, 292);
            this.lblPingInterval.Margin = new Padding(3);
            this.lblPingInterval.Name = "lblPingInterval";
            this.lblPingInterval.Size = new System.Drawing.Size(165, 22);
            this.lblPingInterval.TabIndex = 14;
            this.lblPingInterval.Text = "Интервал пингов (сек.)";
            this.lblPingInterval.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numPingInterval
            // 
            this.numPingInterval.Increment = 10m;
            this.numPingInterval.Location = new System.Drawing.Point(174, 292);
            this.numPingInterval.Maximum = 1800m;
            this.numPingInterval.Minimum = 5m;
            this.numPingInterval.Name = "numPingInterval";
            this.numPingInterval.Size = new System.Drawing.Size(128, 22);
            this.numPingInterval.TabIndex = 15;
            this.numPingInterval.Value = 90m;
            // 
            // frmEditConfigCmlJupiter
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(761, 509);
            this.Controls.Add(this.tlpHost);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "frmEditConfigCmlJupiter";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Источник событий";
            this.FormClosing += new FormClosingEventHandler(this.OnFormClosing);
            this.Load += new EventHandler(this.frmEditConfig_Load);
            this.tlpHost.ResumeLayout(false);
            this.tlpHost.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numObjectNumShift)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInternalNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
            this.flpButtons.ResumeLayout(false);
            this.flpButtons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCommChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPingInterval)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
