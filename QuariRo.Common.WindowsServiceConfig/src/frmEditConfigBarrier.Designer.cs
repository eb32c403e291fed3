namespace QuariRo.Common.WindowsServiceConfig
{
    partial class frmEditConfigBarrier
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

        private void InitializeComponent()
        {
            this.tlpHost = new System.Windows.Forms.TableLayoutPanel();
            this.cbNetworkInterface = new System.Windows.Forms.ComboBox();
            this.numControlTime = new System.Windows.Forms.NumericUpDown();
            this.lblControlTime = new System.Windows.Forms.Label();
            this.numPort = new System.Windows.Forms.NumericUpDown();
            this.lblTcpPort = new System.Windows.Forms.Label();
            this.lblTcpAddress = new System.Windows.Forms.Label();
            this.cbComBaudRate = new System.Windows.Forms.ComboBox();
            this.lblComBaudRate = new System.Windows.Forms.Label();
            this.numComNumber = new System.Windows.Forms.NumericUpDown();
            this.lblComNumber = new System.Windows.Forms.Label();
            this.lblObjectNumber2007Shift = new System.Windows.Forms.Label();
            this.lblChannelNum = new System.Windows.Forms.Label();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.tbTitle = new System.Windows.Forms.TextBox();
            this.lblObjectNumber2000Shift = new System.Windows.Forms.Label();
            this.lblEventFilteredTime = new System.Windows.Forms.Label();
            this.lblObjectNumber = new System.Windows.Forms.Label();
            this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkEnabled = new System.Windows.Forms.CheckBox();
            this.lblInputChannel = new System.Windows.Forms.Label();
            this.numInternalNumber = new System.Windows.Forms.NumericUpDown();
            this.numCommChannel = new System.Windows.Forms.NumericUpDown();
            this.numObjectNum2000Shift = new System.Windows.Forms.NumericUpDown();
            this.numObjectNum2007Shift = new System.Windows.Forms.NumericUpDown();
            this.numEventFilteredTime = new System.Windows.Forms.NumericUpDown();
            this.cbInpChannel = new System.Windows.Forms.ComboBox();
            this.tlpHost.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numControlTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numComNumber)).BeginInit();
            this.flpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numInternalNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCommChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numObjectNum2000Shift)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numObjectNum2007Shift)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEventFilteredTime)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpHost
            // 
            this.tlpHost.AutoSize = true;
            this.tlpHost.ColumnCount = 2;
            this.tlpHost.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpHost.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpHost.Controls.Add(this.cbNetworkInterface, 1, 11);
            this.tlpHost.Controls.Add(this.numControlTime, 1, 7);
            this.tlpHost.Controls.Add(this.lblControlTime, 0, 7);
            this.tlpHost.Controls.Add(this.numPort, 1, 12);
            this.tlpHost.Controls.Add(this.lblTcpPort, 0, 12);
            this.tlpHost.Controls.Add(this.lblTcpAddress, 0, 11);
            this.tlpHost.Controls.Add(this.cbComBaudRate, 1, 10);
            this.tlpHost.Controls.Add(this.lblComBaudRate, 0, 10);
            this.tlpHost.Controls.Add(this.numComNumber, 1, 9);
            this.tlpHost.Controls.Add(this.lblComNumber, 0, 9);
            this.tlpHost.Controls.Add(this.lblObjectNumber2007Shift, 0, 5);
            this.tlpHost.Controls.Add(this.lblChannelNum, 0, 3);
            this.tlpHost.Controls.Add(this.tbDescription, 1, 1);
            this.tlpHost.Controls.Add(this.lblDescription, 0, 1);
            this.tlpHost.Controls.Add(this.lblTitle, 0, 0);
            this.tlpHost.Controls.Add(this.tbTitle, 1, 0);
            this.tlpHost.Controls.Add(this.lblObjectNumber2000Shift, 0, 4);
            this.tlpHost.Controls.Add(this.lblEventFilteredTime, 0, 6);
            this.tlpHost.Controls.Add(this.lblObjectNumber, 0, 2);
            this.tlpHost.Controls.Add(this.flpButtons, 0, 14);
            this.tlpHost.Controls.Add(this.chkEnabled, 0, 13);
            this.tlpHost.Controls.Add(this.lblInputChannel, 0, 8);
            this.tlpHost.Controls.Add(this.numInternalNumber, 1, 2);
            this.tlpHost.Controls.Add(this.numCommChannel, 1, 3);
            this.tlpHost.Controls.Add(this.numObjectNum2000Shift, 1, 4);
            this.tlpHost.Controls.Add(this.numObjectNum2007Shift, 1, 5);
            this.tlpHost.Controls.Add(this.numEventFilteredTime, 1, 6);
            this.tlpHost.Controls.Add(this.cbInpChannel, 1, 8);
            this.tlpHost.Location = new System.Drawing.Point(0, 0);
            this.tlpHost.Name = "tlpHost";
            this.tlpHost.RowCount = 16;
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
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpHost.Size = new System.Drawing.Size(785, 493);
            this.tlpHost.TabIndex = 0;
            // 
            // cbNetworkInterface
            // 
            this.cbNetworkInterface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNetworkInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbNetworkInterface.FormattingEnabled = true;
            this.cbNetworkInterface.Location = new System.Drawing.Point(259, 376);
            this.cbNetworkInterface.MaxDropDownItems = 10;
            this.cbNetworkInterface.Name = "cbNetworkInterface";
            this.cbNetworkInterface.Size = new System.Drawing.Size(523, 22);
            this.cbNetworkInterface.TabIndex = 29;
            // 
            // numControlTime
            // 
            this.numControlTime.Increment = new decimal(new int[] { 5, 0, 0, 0 });
            this.numControlTime.Location = new System.Drawing.Point(259, 264);
            this.numControlTime.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
            this.numControlTime.Name = "numControlTime";
            this.numControlTime.Size = new System.Drawing.Size(128, 22);
            this.numControlTime.TabIndex = 28;
            this.numControlTime.Value = new decimal(new int[] { 15, 0, 0, 0 });
            // 
            // lblControlTime
            // 
            this.lblControlTime.AutoSize = true;
            this.lblControlTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblControlTime.Location = new System.Drawing.Point(3, 264);
            this.lblControlTime.Margin = new System.Windows.Forms.Padding(3);
            this.lblControlTime.Name = "lblControlTime";
            this.lblControlTime.Size = new System.Drawing.Size(250, 22);
            this.lblControlTime.TabIndex = 27;
            this.lblControlTime.Text = "Интервал ожидания событий, мин.";
            this.lblControlTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numPort
            // 
            this.numPort.Location = new System.Drawing.Point(259, 404);
            this.numPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numPort.Name = "numPort";
            this.numPort.Size = new System.Drawing.Size(128, 22);
            this.numPort.TabIndex = 26;
            this.numPort.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // lblTcpPort
            // 
            this.lblTcpPort.AutoSize = true;
            this.lblTcpPort.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTcpPort.Location = new System.Drawing.Point(3, 404);
            this.lblTcpPort.Margin = new System.Windows.Forms.Padding(3);
            this.lblTcpPort.Name = "lblTcpPort";
            this.lblTcpPort.Size = new System.Drawing.Size(250, 22);
            this.lblTcpPort.TabIndex = 25;
            this.lblTcpPort.Text = "Порт подключения по TCP";
            this.lblTcpPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTcpAddress
            // 
            this.lblTcpAddress.AutoSize = true;
            this.lblTcpAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTcpAddress.Location = new System.Drawing.Point(3, 376);
            this.lblTcpAddress.Margin = new System.Windows.Forms.Padding(3);
            this.lblTcpAddress.Name = "lblTcpAddress";
            this.lblTcpAddress.Size = new System.Drawing.Size(250, 22);
            this.lblTcpAddress.TabIndex = 24;
            this.lblTcpAddress.Text = "Адрес подключения по TCP";
            this.lblTcpAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbComBaudRate
            // 
            this.cbComBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbComBaudRate.FormattingEnabled = true;
            this.cbComBaudRate.Location = new System.Drawing.Point(259, 348);
            this.cbComBaudRate.MaxDropDownItems = 10;
            this.cbComBaudRate.Name = "cbComBaudRate";
            this.cbComBaudRate.Size = new System.Drawing.Size(128, 22);
            this.cbComBaudRate.TabIndex = 23;
            // 
            // lblComBaudRate
            // 
            this.lblComBaudRate.AutoSize = true;
            this.lblComBaudRate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblComBaudRate.Location = new System.Drawing.Point(3, 348);
            this.lblComBaudRate.Margin = new System.Windows.Forms.Padding(3);
            this.lblComBaudRate.Name = "lblComBaudRate";
            this.lblComBaudRate.Size = new System.Drawing.Size(250, 22);
            this.lblComBaudRate.TabIndex = 22;
            this.lblComBaudRate.Text = "Скорость COM-порта";
            this.lblComBaudRate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numComNumber
            // 
            this.numComNumber.Location = new System.Drawing.Point(259, 320);
            this.numComNumber.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numComNumber.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numComNumber.Name = "numComNumber";
            this.numComNumber.Size = new System.Drawing.Size(128, 22);
            this.numComNumber.TabIndex = 21;
            this.numComNumber.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // lblComNumber
            // 
            this.lblComNumber.AutoSize = true;
            this.lblComNumber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblComNumber.Location = new System.Drawing.Point(3, 320);
            this.lblComNumber.Margin = new System.Windows.Forms.Padding(3);
            this.lblComNumber.Name = "lblComNumber";
            this.lblComNumber.Size = new System.Drawing.Size(250, 22);
            this.lblComNumber.TabIndex = 20;
            this.lblComNumber.Text = "Номер COM-порта";
            this.lblComNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblObjectNumber2007Shift
            // 
            this.lblObjectNumber2007Shift.AutoSize = true;
            this.lblObjectNumber2007Shift.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblObjectNumber2007Shift.Location = new System.Drawing.Point(3, 208);
            this.lblObjectNumber2007Shift.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjectNumber2007Shift.Name = "lblObjectNumber2007Shift";
            this.lblObjectNumber2007Shift.Size = new System.Drawing.Size(250, 22);
            this.lblObjectNumber2007Shift.TabIndex = 10;
            this.lblObjectNumber2007Shift.Text = "Сдвиг номеров объектов для Барьер-2007";
            this.lblObjectNumber2007Shift.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblChannelNum
            // 
            this.lblChannelNum.AutoSize = true;
            this.lblChannelNum.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblChannelNum.Location = new System.Drawing.Point(3, 152);
            this.lblChannelNum.Margin = new System.Windows.Forms.Padding(3);
            this.lblChannelNum.Name = "lblChannelNum";
            this.lblChannelNum.Size = new System.Drawing.Size(250, 22);
            this.lblChannelNum.TabIndex = 8;
            this.lblChannelNum.Text = "Номер канала связи";
            this.lblChannelNum.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbDescription
            // 
            this.tbDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbDescription.Location = new System.Drawing.Point(259, 31);
            this.tbDescription.MaxLength = 4000;
            this.tbDescription.Multiline = true;
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbDescription.Size = new System.Drawing.Size(523, 87);
            this.tbDescription.TabIndex = 1;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescription.Location = new System.Drawing.Point(3, 31);
            this.lblDescription.Margin = new System.Windows.Forms.Padding(3);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(250, 87);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "Описание";
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTitle.Location = new System.Drawing.Point(3, 3);
            this.lblTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(250, 22);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Название";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbTitle
            // 
            this.tbTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbTitle.Location = new System.Drawing.Point(259, 3);
            this.tbTitle.MaxLength = 128;
            this.tbTitle.Name = "tbTitle";
            this.tbTitle.Size = new System.Drawing.Size(523, 22);
            this.tbTitle.TabIndex = 0;
            this.tbTitle.TextChanged += new System.EventHandler(this.InputControlValueChanged);
            // 
            // lblObjectNumber2000Shift
            // 
            this.lblObjectNumber2000Shift.AutoSize = true;
            this.lblObjectNumber2000Shift.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblObjectNumber2000Shift.Location = new System.Drawing.Point(3, 180);
            this.lblObjectNumber2000Shift.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjectNumber2000Shift.Name = "lblObjectNumber2000Shift";
            this.lblObjectNumber2000Shift.Size = new System.Drawing.Size(250, 22);
            this.lblObjectNumber2000Shift.TabIndex = 12;
            this.lblObjectNumber2000Shift.Text = "Сдвиг номеров объектов для Барьер-2000";
            this.lblObjectNumber2000Shift.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblEventFilteredTime
            // 
            this.lblEventFilteredTime.AutoSize = true;
            this.lblEventFilteredTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblEventFilteredTime.Location = new System.Drawing.Point(3, 236);
            this.lblEventFilteredTime.Margin = new System.Windows.Forms.Padding(3);
            this.lblEventFilteredTime.Name = "lblEventFilteredTime";
            this.lblEventFilteredTime.Size = new System.Drawing.Size(250, 22);
            this.lblEventFilteredTime.TabIndex = 14;
            this.lblEventFilteredTime.Text = "Интервал фильтрации событий, сек.";
            this.lblEventFilteredTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblObjectNumber
            // 
            this.lblObjectNumber.AutoSize = true;
            this.lblObjectNumber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblObjectNumber.Location = new System.Drawing.Point(3, 124);
            this.lblObjectNumber.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjectNumber.Name = "lblObjectNumber";
            this.lblObjectNumber.Size = new System.Drawing.Size(250, 22);
            this.lblObjectNumber.TabIndex = 16;
            this.lblObjectNumber.Text = "Внутренний номер объекта";
            this.lblObjectNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flpButtons
            // 
            this.flpButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.flpButtons.AutoSize = true;
            this.flpButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpHost.SetColumnSpan(this.flpButtons, 2);
            this.flpButtons.Controls.Add(this.btnSave);
            this.flpButtons.Controls.Add(this.btnCancel);
            this.flpButtons.Location = new System.Drawing.Point(625, 453);
            this.flpButtons.Margin = new System.Windows.Forms.Padding(0);
            this.flpButtons.Name = "flpButtons";
            this.flpButtons.Size = new System.Drawing.Size(160, 36);
            this.flpButtons.TabIndex = 11;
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
            this.chkEnabled.Location = new System.Drawing.Point(3, 432);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Size = new System.Drawing.Size(185, 18);
            this.chkEnabled.TabIndex = 8;
            this.chkEnabled.Text = "Источник событий включен";
            this.chkEnabled.UseVisualStyleBackColor = true;
            // 
            // lblInputChannel
            // 
            this.lblInputChannel.AutoSize = true;
            this.lblInputChannel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblInputChannel.Location = new System.Drawing.Point(3, 292);
            this.lblInputChannel.Margin = new System.Windows.Forms.Padding(3);
            this.lblInputChannel.Name = "lblInputChannel";
            this.lblInputChannel.Size = new System.Drawing.Size(250, 22);
            this.lblInputChannel.TabIndex = 17;
            this.lblInputChannel.Text = "Канал подключения";
            this.lblInputChannel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numInternalNumber
            // 
            this.numInternalNumber.Location = new System.Drawing.Point(259, 124);
            this.numInternalNumber.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.numInternalNumber.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numInternalNumber.Name = "numInternalNumber";
            this.numInternalNumber.Size = new System.Drawing.Size(128, 22);
            this.numInternalNumber.TabIndex = 4;
            this.numInternalNumber.Value = new decimal(new int[] { 9000, 0, 0, 0 });
            // 
            // numCommChannel
            // 
            this.numCommChannel.Location = new System.Drawing.Point(259, 152);
            this.numCommChannel.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numCommChannel.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numCommChannel.Name = "numCommChannel";
            this.numCommChannel.Size = new System.Drawing.Size(128, 22);
            this.numCommChannel.TabIndex = 5;
            this.numCommChannel.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // numObjectNum2000Shift
            // 
            this.numObjectNum2000Shift.Increment = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numObjectNum2000Shift.Location = new System.Drawing.Point(259, 180);
            this.numObjectNum2000Shift.Maximum = new decimal(new int[] { 900000, 0, 0, 0 });
            this.numObjectNum2000Shift.Name = "numObjectNum2000Shift";
            this.numObjectNum2000Shift.Size = new System.Drawing.Size(128, 22);
            this.numObjectNum2000Shift.TabIndex = 6;
            // 
            // numObjectNum2007Shift
            // 
            this.numObjectNum2007Shift.Increment = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numObjectNum2007Shift.Location = new System.Drawing.Point(259, 208);
            this.numObjectNum2007Shift.Maximum = new decimal(new int[] { 900000, 0, 0, 0 });
            this.numObjectNum2007Shift.Name = "numObjectNum2007Shift";
            this.numObjectNum2007Shift.Size = new System.Drawing.Size(128, 22);
            this.numObjectNum2007Shift.TabIndex = 7;
            // 
            // numEventFilteredTime
            // 
            this.numEventFilteredTime.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.numEventFilteredTime.Location = new System.Drawing.Point(259, 236);
            this.numEventFilteredTime.Maximum = new decimal(new int[] { 1800, 0, 0, 0 });
            this.numEventFilteredTime.Name = "numEventFilteredTime";
            this.numEventFilteredTime.Size = new System.Drawing.Size(128, 22);
            this.numEventFilteredTime.TabIndex = 8;
            this.numEventFilteredTime.Value = new decimal(new int[] { 90, 0, 0, 0 });
            // 
            // cbInpChannel
            // 
            this.cbInpChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbInpChannel.FormattingEnabled = true;
            this.cbInpChannel.Location = new System.Drawing.Point(259, 292);
            this.cbInpChannel.MaxDropDownItems = 10;
            this.cbInpChannel.Name = "cbInpChannel";
            this.cbInpChannel.Size = new System.Drawing.Size(128, 22);
            this.cbInpChannel.TabIndex = 19;
            this.cbInpChannel.SelectedIndexChanged += new System.EventHandler(this.cbInpChannel_SelectedIndexChanged);
            // 
            // frmEditConfigBarrier
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(790, 440);
            this.Controls.Add(this.tlpHost);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmEditConfigBarrier";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Источник событий";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Load += new System.EventHandler(this.frmEditConfig_Load);
            this.tlpHost.ResumeLayout(false);
            this.tlpHost.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numControlTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numComNumber)).EndInit();
            this.flpButtons.ResumeLayout(false);
            this.flpButtons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numInternalNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCommChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numObjectNum2000Shift)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numObjectNum2007Shift)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEventFilteredTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel tlpHost;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.TextBox tbTitle;
        private System.Windows.Forms.TextBox tbDescription;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Label lblChannelNum;
        private System.Windows.Forms.NumericUpDown numObjectNum2000Shift;
        private System.Windows.Forms.NumericUpDown numCommChannel;
        private System.Windows.Forms.NumericUpDown numInternalNumber;
        private System.Windows.Forms.Label lblObjectNumber2007Shift;
        private System.Windows.Forms.CheckBox chkEnabled;
        private System.Windows.Forms.FlowLayoutPanel flpButtons;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblObjectNumber2000Shift;
        private System.Windows.Forms.Label lblEventFilteredTime;
        private System.Windows.Forms.NumericUpDown numEventFilteredTime;
        private System.Windows.Forms.Label lblObjectNumber;
        private System.Windows.Forms.Label lblInputChannel;
        private System.Windows.Forms.NumericUpDown numObjectNum2007Shift;
        private System.Windows.Forms.ComboBox cbInpChannel;
        private System.Windows.Forms.Label lblTcpPort;
        private System.Windows.Forms.Label lblTcpAddress;
        private System.Windows.Forms.ComboBox cbComBaudRate;
        private System.Windows.Forms.Label lblComBaudRate;
        private System.Windows.Forms.NumericUpDown numComNumber;
        private System.Windows.Forms.Label lblComNumber;
        private System.Windows.Forms.NumericUpDown numPort;
        private System.Windows.Forms.NumericUpDown numControlTime;
        private System.Windows.Forms.Label lblControlTime;
        private System.Windows.Forms.ComboBox cbNetworkInterface;
    }
}
