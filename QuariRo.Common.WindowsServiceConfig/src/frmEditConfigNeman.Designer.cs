namespace QuariRo.Common.WindowsServiceConfig
{
    partial class frmEditConfigNeman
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
            this.numObjectNumShift = new System.Windows.Forms.NumericUpDown();
            this.numInternalNumber = new System.Windows.Forms.NumericUpDown();
            this.lblObjectNumberShift = new System.Windows.Forms.Label();
            this.lblObjectNumber = new System.Windows.Forms.Label();
            this.lblPort = new System.Windows.Forms.Label();
            this.lblNetworkInterface = new System.Windows.Forms.Label();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.tbTitle = new System.Windows.Forms.TextBox();
            this.cbNetworkInterface = new System.Windows.Forms.ComboBox();
            this.numPort = new System.Windows.Forms.NumericUpDown();
            this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblChannelNum = new System.Windows.Forms.Label();
            this.chkEnabled = new System.Windows.Forms.CheckBox();
            this.numCommChannel = new System.Windows.Forms.NumericUpDown();
            this.lblReconnectFilterInterval = new System.Windows.Forms.Label();
            this.numReconnectFilterInterval = new System.Windows.Forms.NumericUpDown();
            this.lblServerId = new System.Windows.Forms.Label();
            this.tbServerId = new System.Windows.Forms.TextBox();
            this.tlpHost.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numObjectNumShift)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInternalNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
            this.flpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCommChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numReconnectFilterInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpHost
            // 
            this.tlpHost.AutoSize = true;
            this.tlpHost.ColumnCount = 2;
            this.tlpHost.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpHost.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpHost.Controls.Add(this.numObjectNumShift, 1, 9);
            this.tlpHost.Controls.Add(this.numInternalNumber, 1, 7);
            this.tlpHost.Controls.Add(this.lblObjectNumberShift, 0, 9);
            this.tlpHost.Controls.Add(this.lblObjectNumber, 0, 7);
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
            this.tlpHost.Controls.Add(this.numCommChannel, 1, 8);
            this.tlpHost.Controls.Add(this.lblServerId, 0, 6);
            this.tlpHost.Controls.Add(this.tbServerId, 1, 6);
            this.tlpHost.Controls.Add(this.numReconnectFilterInterval, 0, 11);
            this.tlpHost.Controls.Add(this.lblReconnectFilterInterval, 0, 11);
            this.tlpHost.Controls.Add(this.chkEnabled, 0, 10);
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
            this.tlpHost.Size = new System.Drawing.Size(700, 386);
            this.tlpHost.TabIndex = 0;
            // 
            // numObjectNumShift
            // 
            this.numObjectNumShift.Increment = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numObjectNumShift.Location = new System.Drawing.Point(174, 264);
            this.numObjectNumShift.Maximum = new decimal(new int[] { 900000, 0, 0, 0 });
            this.numObjectNumShift.Name = "numObjectNumShift";
            this.numObjectNumShift.Size = new System.Drawing.Size(128, 22);
            this.numObjectNumShift.TabIndex = 7;
            // 
            // numInternalNumber
            // 
            this.numInternalNumber.Location = new System.Drawing.Point(174, 208);
            this.numInternalNumber.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.numInternalNumber.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numInternalNumber.Name = "numInternalNumber";
            this.numInternalNumber.Size = new System.Drawing.Size(128, 22);
            this.numInternalNumber.TabIndex = 5;
            this.numInternalNumber.Value = new decimal(new int[] { 9000, 0, 0, 0 });
            // 
            // lblObjectNumberShift
            // 
            this.lblObjectNumberShift.AutoSize = true;
            this.lblObjectNumberShift.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblObjectNumberShift.Location = new System.Drawing.Point(3, 264);
            this.lblObjectNumberShift.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjectNumberShift.Name = "lblObjectNumberShift";
            this.lblObjectNumberShift.Size = new System.Drawing.Size(165, 22);
            this.lblObjectNumberShift.TabIndex = 10;
            this.lblObjectNumberShift.Text = "Сдвиг номеров объектов";
            this.lblObjectNumberShift.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblObjectNumber
            // 
            this.lblObjectNumber.AutoSize = true;
            this.lblObjectNumber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblObjectNumber.Location = new System.Drawing.Point(3, 208);
            this.lblObjectNumber.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjectNumber.Name = "lblObjectNumber";
            this.lblObjectNumber.Size = new System.Drawing.Size(165, 22);
            this.lblObjectNumber.TabIndex = 8;
            this.lblObjectNumber.Text = "Внутренний номер объекта";
            this.lblObjectNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPort.Location = new System.Drawing.Point(3, 152);
            this.lblPort.Margin = new System.Windows.Forms.Padding(3);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(165, 22);
            this.lblPort.TabIndex = 6;
            this.lblPort.Text = "Порт";
            this.lblPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblNetworkInterface
            // 
            this.lblNetworkInterface.AutoSize = true;
            this.lblNetworkInterface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNetworkInterface.Location = new System.Drawing.Point(3, 124);
            this.lblNetworkInterface.Margin = new System.Windows.Forms.Padding(3);
            this.lblNetworkInterface.Name = "lblNetworkInterface";
            this.lblNetworkInterface.Size = new System.Drawing.Size(165, 22);
            this.lblNetworkInterface.TabIndex = 4;
            this.lblNetworkInterface.Text = "Сетевой интерфейс";
            this.lblNetworkInterface.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbDescription
            // 
            this.tbDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbDescription.Location = new System.Drawing.Point(174, 31);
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
            this.lblDescription.Size = new System.Drawing.Size(165, 87);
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
            this.lblTitle.Size = new System.Drawing.Size(165, 22);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Название";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbTitle
            // 
            this.tbTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbTitle.Location = new System.Drawing.Point(174, 3);
            this.tbTitle.MaxLength = 128;
            this.tbTitle.Name = "tbTitle";
            this.tbTitle.Size = new System.Drawing.Size(523, 22);
            this.tbTitle.TabIndex = 0;
            this.tbTitle.TextChanged += new System.EventHandler(this.InputControlValueChanged);
            // 
            // cbNetworkInterface
            // 
            this.cbNetworkInterface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNetworkInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbNetworkInterface.FormattingEnabled = true;
            this.cbNetworkInterface.Location = new System.Drawing.Point(174, 124);
            this.cbNetworkInterface.MaxDropDownItems = 10;
            this.cbNetworkInterface.Name = "cbNetworkInterface";
            this.cbNetworkInterface.Size = new System.Drawing.Size(523, 22);
            this.cbNetworkInterface.TabIndex = 2;
            this.cbNetworkInterface.SelectedIndexChanged += new System.EventHandler(this.InputControlValueChanged);
            // 
            // numPort
            // 
            this.numPort.Location = new System.Drawing.Point(174, 152);
            this.numPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numPort.Name = "numPort";
            this.numPort.Size = new System.Drawing.Size(128, 22);
            this.numPort.TabIndex = 3;
            this.numPort.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // flpButtons
            // 
            this.flpButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.flpButtons.AutoSize = true;
            this.flpButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpHost.SetColumnSpan(this.flpButtons, 2);
            this.flpButtons.Controls.Add(this.btnSave);
            this.flpButtons.Controls.Add(this.btnCancel);
            this.flpButtons.Location = new System.Drawing.Point(540, 347);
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
            // lblChannelNum
            // 
            this.lblChannelNum.AutoSize = true;
            this.lblChannelNum.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblChannelNum.Location = new System.Drawing.Point(3, 236);
            this.lblChannelNum.Margin = new System.Windows.Forms.Padding(3);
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
            this.chkEnabled.Location = new System.Drawing.Point(3, 292);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Size = new System.Drawing.Size(185, 18);
            this.chkEnabled.TabIndex = 8;
            this.chkEnabled.Text = "Источник событий включен";
            this.chkEnabled.UseVisualStyleBackColor = true;
            // 
            // numCommChannel
            // 
            this.numCommChannel.Location = new System.Drawing.Point(174, 236);
            this.numCommChannel.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numCommChannel.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numCommChannel.Name = "numCommChannel";
            this.numCommChannel.Size = new System.Drawing.Size(128, 22);
            this.numCommChannel.TabIndex = 6;
            this.numCommChannel.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // lblReconnectFilterInterval
            // 
            this.lblReconnectFilterInterval.AutoSize = true;
            this.lblReconnectFilterInterval.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblReconnectFilterInterval.Location = new System.Drawing.Point(3, 316);
            this.lblReconnectFilterInterval.Margin = new System.Windows.Forms.Padding(3);
            this.lblReconnectFilterInterval.Name = "lblReconnectFilterInterval";
            this.lblReconnectFilterInterval.Size = new System.Drawing.Size(165, 28);
            this.lblReconnectFilterInterval.TabIndex = 14;
            this.lblReconnectFilterInterval.Text = "Интервал фильтрации \r\nпереподключений";
            this.lblReconnectFilterInterval.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblReconnectFilterInterval.Visible = false;
            // 
            // numReconnectFilterInterval
            // 
            this.numReconnectFilterInterval.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.numReconnectFilterInterval.Location = new System.Drawing.Point(174, 316);
            this.numReconnectFilterInterval.Maximum = new decimal(new int[] { 1800, 0, 0, 0 });
            this.numReconnectFilterInterval.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.numReconnectFilterInterval.Name = "numReconnectFilterInterval";
            this.numReconnectFilterInterval.Size = new System.Drawing.Size(128, 22);
            this.numReconnectFilterInterval.TabIndex = 7;
            this.numReconnectFilterInterval.Value = new decimal(new int[] { 90, 0, 0, 0 });
            this.numReconnectFilterInterval.Visible = false;
            // 
            // lblServerId
            // 
            this.lblServerId.AutoSize = true;
            this.lblServerId.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblServerId.Location = new System.Drawing.Point(3, 180);
            this.lblServerId.Margin = new System.Windows.Forms.Padding(3);
            this.lblServerId.Name = "lblServerId";
            this.lblServerId.Size = new System.Drawing.Size(165, 22);
            this.lblServerId.TabIndex = 16;
            this.lblServerId.Text = "Идентификатор сервера";
            this.lblServerId.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbServerId
            // 
            this.tbServerId.Location = new System.Drawing.Point(174, 180);
            this.tbServerId.MaxLength = 7;
            this.tbServerId.Name = "tbServerId";
            this.tbServerId.Size = new System.Drawing.Size(128, 22);
            this.tbServerId.TabIndex = 4;
            this.tbServerId.Text = "0000000";
            this.tbServerId.WordWrap = false;
            // 
            // frmEditConfigNeman
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(704, 389);
            this.Controls.Add(this.tlpHost);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmEditConfigNeman";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Источник событий";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Load += new System.EventHandler(this.frmEditConfig_Load);
            this.tlpHost.ResumeLayout(false);
            this.tlpHost.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numObjectNumShift)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInternalNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
            this.flpButtons.ResumeLayout(false);
            this.flpButtons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCommChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numReconnectFilterInterval)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel tlpHost;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.TextBox tbTitle;
        private System.Windows.Forms.TextBox tbDescription;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Label lblNetworkInterface;
        private System.Windows.Forms.ComboBox cbNetworkInterface;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.NumericUpDown numPort;
        private System.Windows.Forms.Label lblObjectNumber;
        private System.Windows.Forms.NumericUpDown numObjectNumShift;
        private System.Windows.Forms.NumericUpDown numCommChannel;
        private System.Windows.Forms.NumericUpDown numInternalNumber;
        private System.Windows.Forms.Label lblObjectNumberShift;
        private System.Windows.Forms.CheckBox chkEnabled;
        private System.Windows.Forms.FlowLayoutPanel flpButtons;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblChannelNum;
        private System.Windows.Forms.Label lblReconnectFilterInterval;
        private System.Windows.Forms.NumericUpDown numReconnectFilterInterval;
        private System.Windows.Forms.Label lblServerId;
        private System.Windows.Forms.TextBox tbServerId;
    }
}
