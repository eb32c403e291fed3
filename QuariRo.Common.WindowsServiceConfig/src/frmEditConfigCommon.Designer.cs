namespace QuariRo.Common.WindowsServiceConfig
{
    partial class frmEditConfigCommon
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tlpHost = new System.Windows.Forms.TableLayoutPanel();
            this.cbChannelType = new System.Windows.Forms.ComboBox();
            this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkEnabled = new System.Windows.Forms.CheckBox();
            this.cbComBaudRate = new System.Windows.Forms.ComboBox();
            this.lblComBaudRate = new System.Windows.Forms.Label();
            this.lblComNumber = new System.Windows.Forms.Label();
            this.numTcpPort = new System.Windows.Forms.NumericUpDown();
            this.lblTcpPort = new System.Windows.Forms.Label();
            this.cbNetworkInterface = new System.Windows.Forms.ComboBox();
            this.lblTcpAddress = new System.Windows.Forms.Label();
            this.cbTransport = new System.Windows.Forms.ComboBox();
            this.lblTransport = new System.Windows.Forms.Label();
            this.numObjectNumShift = new System.Windows.Forms.NumericUpDown();
            this.lblObjectNumberShift = new System.Windows.Forms.Label();
            this.numCommChannel = new System.Windows.Forms.NumericUpDown();
            this.lblChannelNum = new System.Windows.Forms.Label();
            this.numInternalNumber = new System.Windows.Forms.NumericUpDown();
            this.lblObjectNumber = new System.Windows.Forms.Label();
            this.cbProtocol = new System.Windows.Forms.ComboBox();
            this.lblProtocol = new System.Windows.Forms.Label();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.tbTitle = new System.Windows.Forms.TextBox();
            this.lblChannelType = new System.Windows.Forms.Label();
            this.cbComNumber = new System.Windows.Forms.ComboBox();
            this.tlpHost.SuspendLayout();
            this.flpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTcpPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numObjectNumShift)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCommChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInternalNumber)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpHost
            // 
            this.tlpHost.AutoSize = true;
            this.tlpHost.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpHost.ColumnCount = 2;
            this.tlpHost.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 185F));
            this.tlpHost.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 520F));
            this.tlpHost.Controls.Add(this.cbComNumber, 1, 10);
            this.tlpHost.Controls.Add(this.cbChannelType, 1, 6);
            this.tlpHost.Controls.Add(this.flpButtons, 0, 13);
            this.tlpHost.Controls.Add(this.chkEnabled, 0, 12);
            this.tlpHost.Controls.Add(this.cbComBaudRate, 1, 11);
            this.tlpHost.Controls.Add(this.lblComBaudRate, 0, 11);
            this.tlpHost.Controls.Add(this.lblComNumber, 0, 10);
            this.tlpHost.Controls.Add(this.numTcpPort, 1, 9);
            this.tlpHost.Controls.Add(this.lblTcpPort, 0, 9);
            this.tlpHost.Controls.Add(this.cbNetworkInterface, 1, 8);
            this.tlpHost.Controls.Add(this.lblTcpAddress, 0, 8);
            this.tlpHost.Controls.Add(this.cbTransport, 1, 7);
            this.tlpHost.Controls.Add(this.lblTransport, 0, 7);
            this.tlpHost.Controls.Add(this.numObjectNumShift, 1, 5);
            this.tlpHost.Controls.Add(this.lblObjectNumberShift, 0, 5);
            this.tlpHost.Controls.Add(this.numCommChannel, 1, 4);
            this.tlpHost.Controls.Add(this.lblChannelNum, 0, 4);
            this.tlpHost.Controls.Add(this.numInternalNumber, 1, 3);
            this.tlpHost.Controls.Add(this.lblObjectNumber, 0, 3);
            this.tlpHost.Controls.Add(this.cbProtocol, 1, 2);
            this.tlpHost.Controls.Add(this.lblProtocol, 0, 2);
            this.tlpHost.Controls.Add(this.tbDescription, 1, 1);
            this.tlpHost.Controls.Add(this.lblDescription, 0, 1);
            this.tlpHost.Controls.Add(this.lblTitle, 0, 0);
            this.tlpHost.Controls.Add(this.tbTitle, 1, 0);
            this.tlpHost.Controls.Add(this.lblChannelType, 0, 6);
            this.tlpHost.Location = new System.Drawing.Point(0, 0);
            this.tlpHost.Name = "tlpHost";
            this.tlpHost.RowCount = 14;
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpHost.Size = new System.Drawing.Size(705, 468);
            this.tlpHost.TabIndex = 0;
            // 
            // cbChannelType
            // 
            this.cbChannelType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbChannelType.FormattingEnabled = true;
            this.cbChannelType.Location = new System.Drawing.Point(188, 243);
            this.cbChannelType.Name = "cbChannelType";
            this.cbChannelType.Size = new System.Drawing.Size(128, 22);
            this.cbChannelType.TabIndex = 40;
            // 
            // flpButtons
            // 
            this.flpButtons.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.flpButtons.AutoSize = true;
            this.flpButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpHost.SetColumnSpan(this.flpButtons, 2);
            this.flpButtons.Controls.Add(this.btnSave);
            this.flpButtons.Controls.Add(this.btnCancel);
            this.flpButtons.Location = new System.Drawing.Point(545, 432);
            this.flpButtons.Margin = new System.Windows.Forms.Padding(0);
            this.flpButtons.Name = "flpButtons";
            this.flpButtons.Size = new System.Drawing.Size(160, 36);
            this.flpButtons.TabIndex = 38;
            // 
            // btnSave
            // 
            this.btnSave.AutoSize = true;
            this.btnSave.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSave.Location = new System.Drawing.Point(3, 3);
            this.btnSave.Name = "btnSave";
            this.btnSave.Padding = new System.Windows.Forms.Padding(3);
            this.btnSave.Size = new System.Drawing.Size(82, 30);
            this.btnSave.TabIndex = 9;
            this.btnSave.Text = "Сохранить";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.AutoSize = true;
            this.btnCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(91, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Padding = new System.Windows.Forms.Padding(3);
            this.btnCancel.Size = new System.Drawing.Size(66, 30);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // chkEnabled
            // 
            this.chkEnabled.AutoSize = true;
            this.tlpHost.SetColumnSpan(this.chkEnabled, 2);
            this.chkEnabled.Location = new System.Drawing.Point(3, 411);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Size = new System.Drawing.Size(185, 18);
            this.chkEnabled.TabIndex = 37;
            this.chkEnabled.Text = "Источник событий включен";
            this.chkEnabled.UseVisualStyleBackColor = true;
            // 
            // cbComBaudRate
            // 
            this.cbComBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbComBaudRate.FormattingEnabled = true;
            this.cbComBaudRate.Location = new System.Drawing.Point(188, 383);
            this.cbComBaudRate.MaxDropDownItems = 10;
            this.cbComBaudRate.Name = "cbComBaudRate";
            this.cbComBaudRate.Size = new System.Drawing.Size(128, 22);
            this.cbComBaudRate.TabIndex = 36;
            // 
            // lblComBaudRate
            // 
            this.lblComBaudRate.AutoSize = true;
            this.lblComBaudRate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblComBaudRate.Location = new System.Drawing.Point(3, 383);
            this.lblComBaudRate.Margin = new System.Windows.Forms.Padding(3);
            this.lblComBaudRate.Name = "lblComBaudRate";
            this.lblComBaudRate.Size = new System.Drawing.Size(179, 22);
            this.lblComBaudRate.TabIndex = 35;
            this.lblComBaudRate.Text = "Скорость COM-порта";
            this.lblComBaudRate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblComNumber
            // 
            this.lblComNumber.AutoSize = true;
            this.lblComNumber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblComNumber.Location = new System.Drawing.Point(3, 355);
            this.lblComNumber.Margin = new System.Windows.Forms.Padding(3);
            this.lblComNumber.Name = "lblComNumber";
            this.lblComNumber.Size = new System.Drawing.Size(179, 22);
            this.lblComNumber.TabIndex = 33;
            this.lblComNumber.Text = "Номер COM-порта";
            this.lblComNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numTcpPort
            // 
            this.numTcpPort.Location = new System.Drawing.Point(188, 327);
            this.numTcpPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numTcpPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numTcpPort.Name = "numTcpPort";
            this.numTcpPort.Size = new System.Drawing.Size(128, 22);
            this.numTcpPort.TabIndex = 32;
            this.numTcpPort.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblTcpPort
            // 
            this.lblTcpPort.AutoSize = true;
            this.lblTcpPort.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTcpPort.Location = new System.Drawing.Point(3, 327);
            this.lblTcpPort.Margin = new System.Windows.Forms.Padding(3);
            this.lblTcpPort.Name = "lblTcpPort";
            this.lblTcpPort.Size = new System.Drawing.Size(179, 22);
            this.lblTcpPort.TabIndex = 31;
            this.lblTcpPort.Text = "Порт подключения по TCP";
            this.lblTcpPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbNetworkInterface
            // 
            this.cbNetworkInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbNetworkInterface.FormattingEnabled = true;
            this.cbNetworkInterface.Location = new System.Drawing.Point(188, 299);
            this.cbNetworkInterface.MaxDropDownItems = 10;
            this.cbNetworkInterface.Name = "cbNetworkInterface";
            this.cbNetworkInterface.Size = new System.Drawing.Size(259, 22);
            this.cbNetworkInterface.TabIndex = 30;
            // 
            // lblTcpAddress
            // 
            this.lblTcpAddress.AutoSize = true;
            this.lblTcpAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTcpAddress.Location = new System.Drawing.Point(3, 299);
            this.lblTcpAddress.Margin = new System.Windows.Forms.Padding(3);
            this.lblTcpAddress.Name = "lblTcpAddress";
            this.lblTcpAddress.Size = new System.Drawing.Size(179, 22);
            this.lblTcpAddress.TabIndex = 25;
            this.lblTcpAddress.Text = "Адрес подключения по TCP";
            this.lblTcpAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbTransport
            // 
            this.cbTransport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTransport.FormattingEnabled = true;
            this.cbTransport.Location = new System.Drawing.Point(188, 271);
            this.cbTransport.MaxDropDownItems = 10;
            this.cbTransport.Name = "cbTransport";
            this.cbTransport.Size = new System.Drawing.Size(128, 22);
            this.cbTransport.TabIndex = 20;
            this.cbTransport.SelectedIndexChanged += new System.EventHandler(this.cbTransport_SelectedIndexChanged);
            // 
            // lblTransport
            // 
            this.lblTransport.AutoSize = true;
            this.lblTransport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTransport.Location = new System.Drawing.Point(3, 271);
            this.lblTransport.Margin = new System.Windows.Forms.Padding(3);
            this.lblTransport.Name = "lblTransport";
            this.lblTransport.Size = new System.Drawing.Size(179, 22);
            this.lblTransport.TabIndex = 17;
            this.lblTransport.Text = "Канал подключения";
            this.lblTransport.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numObjectNumShift
            // 
            this.numObjectNumShift.Increment = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numObjectNumShift.Location = new System.Drawing.Point(188, 215);
            this.numObjectNumShift.Maximum = new decimal(new int[] {
            900000,
            0,
            0,
            0});
            this.numObjectNumShift.Name = "numObjectNumShift";
            this.numObjectNumShift.Size = new System.Drawing.Size(128, 22);
            this.numObjectNumShift.TabIndex = 16;
            // 
            // lblObjectNumberShift
            // 
            this.lblObjectNumberShift.AutoSize = true;
            this.lblObjectNumberShift.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblObjectNumberShift.Location = new System.Drawing.Point(3, 215);
            this.lblObjectNumberShift.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjectNumberShift.Name = "lblObjectNumberShift";
            this.lblObjectNumberShift.Size = new System.Drawing.Size(179, 22);
            this.lblObjectNumberShift.TabIndex = 15;
            this.lblObjectNumberShift.Text = "Сдвиг номеров объектов";
            this.lblObjectNumberShift.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numCommChannel
            // 
            this.numCommChannel.Location = new System.Drawing.Point(188, 187);
            this.numCommChannel.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numCommChannel.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numCommChannel.Name = "numCommChannel";
            this.numCommChannel.Size = new System.Drawing.Size(128, 22);
            this.numCommChannel.TabIndex = 14;
            this.numCommChannel.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblChannelNum
            // 
            this.lblChannelNum.AutoSize = true;
            this.lblChannelNum.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblChannelNum.Location = new System.Drawing.Point(3, 187);
            this.lblChannelNum.Margin = new System.Windows.Forms.Padding(3);
            this.lblChannelNum.Name = "lblChannelNum";
            this.lblChannelNum.Size = new System.Drawing.Size(179, 22);
            this.lblChannelNum.TabIndex = 13;
            this.lblChannelNum.Text = "Номер канала связи";
            this.lblChannelNum.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numInternalNumber
            // 
            this.numInternalNumber.Location = new System.Drawing.Point(188, 159);
            this.numInternalNumber.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.numInternalNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numInternalNumber.Name = "numInternalNumber";
            this.numInternalNumber.Size = new System.Drawing.Size(128, 22);
            this.numInternalNumber.TabIndex = 10;
            this.numInternalNumber.Value = new decimal(new int[] {
            9000,
            0,
            0,
            0});
            // 
            // lblObjectNumber
            // 
            this.lblObjectNumber.AutoSize = true;
            this.lblObjectNumber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblObjectNumber.Location = new System.Drawing.Point(3, 159);
            this.lblObjectNumber.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjectNumber.Name = "lblObjectNumber";
            this.lblObjectNumber.Size = new System.Drawing.Size(179, 22);
            this.lblObjectNumber.TabIndex = 9;
            this.lblObjectNumber.Text = "Внутренний номер объекта";
            this.lblObjectNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbProtocol
            // 
            this.cbProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProtocol.FormattingEnabled = true;
            this.cbProtocol.Location = new System.Drawing.Point(188, 131);
            this.cbProtocol.MaxDropDownItems = 10;
            this.cbProtocol.Name = "cbProtocol";
            this.cbProtocol.Size = new System.Drawing.Size(259, 22);
            this.cbProtocol.TabIndex = 6;
            // 
            // lblProtocol
            // 
            this.lblProtocol.AutoSize = true;
            this.lblProtocol.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblProtocol.Location = new System.Drawing.Point(3, 131);
            this.lblProtocol.Margin = new System.Windows.Forms.Padding(3);
            this.lblProtocol.Name = "lblProtocol";
            this.lblProtocol.Size = new System.Drawing.Size(179, 22);
            this.lblProtocol.TabIndex = 5;
            this.lblProtocol.Text = "Протокол";
            this.lblProtocol.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbDescription
            // 
            this.tbDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbDescription.Location = new System.Drawing.Point(188, 31);
            this.tbDescription.MaxLength = 4000;
            this.tbDescription.Multiline = true;
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbDescription.Size = new System.Drawing.Size(514, 94);
            this.tbDescription.TabIndex = 4;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescription.Location = new System.Drawing.Point(3, 31);
            this.lblDescription.Margin = new System.Windows.Forms.Padding(3);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(179, 94);
            this.lblDescription.TabIndex = 3;
            this.lblDescription.Text = "Описание";
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTitle.Location = new System.Drawing.Point(3, 3);
            this.lblTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(179, 22);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "Название";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbTitle
            // 
            this.tbTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbTitle.Location = new System.Drawing.Point(188, 3);
            this.tbTitle.Name = "tbTitle";
            this.tbTitle.Size = new System.Drawing.Size(514, 22);
            this.tbTitle.TabIndex = 2;
            this.tbTitle.TextChanged += new System.EventHandler(this.InputControlValueChanged);
            // 
            // lblChannelType
            // 
            this.lblChannelType.AutoSize = true;
            this.lblChannelType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblChannelType.Location = new System.Drawing.Point(3, 243);
            this.lblChannelType.Margin = new System.Windows.Forms.Padding(3);
            this.lblChannelType.Name = "lblChannelType";
            this.lblChannelType.Size = new System.Drawing.Size(179, 22);
            this.lblChannelType.TabIndex = 39;
            this.lblChannelType.Text = "Тип канала связи";
            this.lblChannelType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbComNumber
            // 
            this.cbComNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbComNumber.FormattingEnabled = true;
            this.cbComNumber.Location = new System.Drawing.Point(188, 355);
            this.cbComNumber.MaxDropDownItems = 10;
            this.cbComNumber.Name = "cbComNumber";
            this.cbComNumber.Size = new System.Drawing.Size(128, 22);
            this.cbComNumber.TabIndex = 41;
            // 
            // frmEditConfigCommon
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(704, 475);
            this.Controls.Add(this.tlpHost);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmEditConfigCommon";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Источник событий";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Load += new System.EventHandler(this.frmEditConfigCommon_Load);
            this.tlpHost.ResumeLayout(false);
            this.tlpHost.PerformLayout();
            this.flpButtons.ResumeLayout(false);
            this.flpButtons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTcpPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numObjectNumShift)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCommChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInternalNumber)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tlpHost;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.TextBox tbTitle;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.TextBox tbDescription;
        private System.Windows.Forms.Label lblProtocol;
        private System.Windows.Forms.ComboBox cbProtocol;
        private System.Windows.Forms.Label lblObjectNumber;
        private System.Windows.Forms.NumericUpDown numInternalNumber;
        private System.Windows.Forms.Label lblChannelNum;
        private System.Windows.Forms.NumericUpDown numCommChannel;
        private System.Windows.Forms.Label lblObjectNumberShift;
        private System.Windows.Forms.NumericUpDown numObjectNumShift;
        private System.Windows.Forms.Label lblTransport;
        private System.Windows.Forms.ComboBox cbTransport;
        private System.Windows.Forms.Label lblTcpAddress;
        private System.Windows.Forms.ComboBox cbNetworkInterface;
        private System.Windows.Forms.Label lblTcpPort;
        private System.Windows.Forms.NumericUpDown numTcpPort;
        private System.Windows.Forms.Label lblComNumber;
        private System.Windows.Forms.Label lblComBaudRate;
        private System.Windows.Forms.ComboBox cbComBaudRate;
        private System.Windows.Forms.CheckBox chkEnabled;
        private System.Windows.Forms.FlowLayoutPanel flpButtons;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblChannelType;
        private System.Windows.Forms.ComboBox cbChannelType;
        private System.Windows.Forms.ComboBox cbComNumber;
    }
}
