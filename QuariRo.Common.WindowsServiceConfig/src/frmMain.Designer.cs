using System;
using System.ComponentModel;
using System.Windows.Forms;
using QuariRo.Common.DB;
using QuariRo.Common.EventSources;
using QuariRo.Common.EventSources.DB;
using QuariRo.Common.Logging;
using QuariRo.Common.WindowsServiceConfig.Properties;

namespace QuariRo.Common.WindowsServiceConfig
{
    public partial class frmMain
    {
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.gbDetails = new System.Windows.Forms.GroupBox();
            this.tlpDetailsHost = new System.Windows.Forms.TableLayoutPanel();
            this.lblProtocolTitle = new System.Windows.Forms.Label();
            this.lblProtocolValue = new System.Windows.Forms.Label();
            this.lblControlTimeValue = new System.Windows.Forms.Label();
            this.lblControlTimeTitle = new System.Windows.Forms.Label();
            this.lblTcpAddressValue = new System.Windows.Forms.Label();
            this.lblTcpAddressTitle = new System.Windows.Forms.Label();
            this.lblComNumberValue = new System.Windows.Forms.Label();
            this.lblComNumberTitle = new System.Windows.Forms.Label();
            this.lblComBaudRateValue = new System.Windows.Forms.Label();
            this.lblComBaudRateTitle = new System.Windows.Forms.Label();
            this.lblInputChannelValue = new System.Windows.Forms.Label();
            this.lblInputChannelTitle = new System.Windows.Forms.Label();
            this.lblEventFilteredTimeValue = new System.Windows.Forms.Label();
            this.lblEventFilteredTimeTitle = new System.Windows.Forms.Label();
            this.lblObjectNumber2007ShiftValue = new System.Windows.Forms.Label();
            this.lblObjectNumber2007ShiftTitle = new System.Windows.Forms.Label();
            this.lblObjectNumber2000ShiftValue = new System.Windows.Forms.Label();
            this.lblObjectNumber2000ShiftTitle = new System.Windows.Forms.Label();
            this.lblDescriptionTitle = new System.Windows.Forms.Label();
            this.lblNetworkInterfaceValue = new System.Windows.Forms.Label();
            this.lblNetworkInterfaceTitle = new System.Windows.Forms.Label();
            this.lblInternalNumberValue = new System.Windows.Forms.Label();
            this.lblInternalNumberTitle = new System.Windows.Forms.Label();
            this.lblCommChannelNumValue = new System.Windows.Forms.Label();
            this.lblCommChannelNumTitle = new System.Windows.Forms.Label();
            this.lblObjNumShiftValue = new System.Windows.Forms.Label();
            this.lblObjNumShiftTitle = new System.Windows.Forms.Label();
            this.lblChannelTypeCaption = new System.Windows.Forms.Label();
            this.lblChannelTypeValue = new System.Windows.Forms.Label();
            this.lblServerIdTitle = new System.Windows.Forms.Label();
            this.lblServerIdValue = new System.Windows.Forms.Label();
            this.lblReconnectFilterIntervalTitle = new System.Windows.Forms.Label();
            this.lblReconnectFilterIntervalValue = new System.Windows.Forms.Label();
            this.lblDescriptionValue = new System.Windows.Forms.Label();
            this.dgEventSources = new System.Windows.Forms.DataGridView();
            this.titleDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnEnabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.eventSourceTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.paramsDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.eventSourceTableBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.dSEventSource = new QuariRo.Common.EventSources.DB.DSEventSource();
            this.tsEventSources = new System.Windows.Forms.ToolStrip();
            this.btnAdd = new System.Windows.Forms.ToolStripDropDownButton();
            this._btnAddCmlEventSource = new System.Windows.Forms.ToolStripMenuItem();
            this._btnAddBarrierEventSource = new System.Windows.Forms.ToolStripMenuItem();
            this._btnAddNemanEventSource = new System.Windows.Forms.ToolStripMenuItem();
            this._btnAddJupiterEventSource = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._btnAddCommonEventSource = new System.Windows.Forms.ToolStripMenuItem();
            this.btnEdit = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnEnable = new System.Windows.Forms.ToolStripButton();
            this.btnDisable = new System.Windows.Forms.ToolStripButton();
            this.tlpHost = new System.Windows.Forms.TableLayoutPanel();
            this.gbDetails.SuspendLayout();
            this.tlpDetailsHost.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgEventSources)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventSourceTableBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dSEventSource)).BeginInit();
            this.tsEventSources.SuspendLayout();
            this.tlpHost.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbDetails
            // 
            this.gbDetails.AutoSize = true;
            this.gbDetails.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.gbDetails.Controls.Add(this.tlpDetailsHost);
            this.gbDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbDetails.Location = new System.Drawing.Point(3, 324);
            this.gbDetails.Name = "gbDetails";
            this.gbDetails.Size = new System.Drawing.Size(774, 235);
            this.gbDetails.TabIndex = 5;
            this.gbDetails.TabStop = false;
            this.gbDetails.Text = "Настройки источника событий";
            // 
            // tlpDetailsHost
            // 
            this.tlpDetailsHost.AutoSize = true;
            this.tlpDetailsHost.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpDetailsHost.ColumnCount = 2;
            this.tlpDetailsHost.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpDetailsHost.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDetailsHost.Controls.Add(this.lblProtocolTitle, 0, 16);
            this.tlpDetailsHost.Controls.Add(this.lblProtocolValue, 0, 16);
            this.tlpDetailsHost.Controls.Add(this.lblControlTimeValue, 1, 11);
            this.tlpDetailsHost.Controls.Add(this.lblControlTimeTitle, 0, 11);
            this.tlpDetailsHost.Controls.Add(this.lblTcpAddressValue, 1, 15);
            this.tlpDetailsHost.Controls.Add(this.lblTcpAddressTitle, 0, 15);
            this.tlpDetailsHost.Controls.Add(this.lblComNumberValue, 1, 13);
            this.tlpDetailsHost.Controls.Add(this.lblComNumberTitle, 0, 13);
            this.tlpDetailsHost.Controls.Add(this.lblComBaudRateValue, 1, 14);
            this.tlpDetailsHost.Controls.Add(this.lblComBaudRateTitle, 0, 14);
            this.tlpDetailsHost.Controls.Add(this.lblInputChannelValue, 1, 12);
            this.tlpDetailsHost.Controls.Add(this.lblInputChannelTitle, 0, 12);
            this.tlpDetailsHost.Controls.Add(this.lblEventFilteredTimeValue, 1, 10);
            this.tlpDetailsHost.Controls.Add(this.lblEventFilteredTimeTitle, 0, 10);
            this.tlpDetailsHost.Controls.Add(this.lblObjectNumber2007ShiftValue, 1, 9);
            this.tlpDetailsHost.Controls.Add(this.lblObjectNumber2007ShiftTitle, 0, 9);
            this.tlpDetailsHost.Controls.Add(this.lblObjectNumber2000ShiftValue, 1, 8);
            this.tlpDetailsHost.Controls.Add(this.lblObjectNumber2000ShiftTitle, 0, 8);
            this.tlpDetailsHost.Controls.Add(this.lblDescriptionTitle, 0, 0);
            this.tlpDetailsHost.Controls.Add(this.lblNetworkInterfaceValue, 1, 1);
            this.tlpDetailsHost.Controls.Add(this.lblNetworkInterfaceTitle, 0, 1);
            this.tlpDetailsHost.Controls.Add(this.lblInternalNumberValue, 1, 2);
            this.tlpDetailsHost.Controls.Add(this.lblInternalNumberTitle, 0, 2);
            this.tlpDetailsHost.Controls.Add(this.lblCommChannelNumValue, 1, 3);
            this.tlpDetailsHost.Controls.Add(this.lblCommChannelNumTitle, 0, 3);
            this.tlpDetailsHost.Controls.Add(this.lblObjNumShiftValue, 1, 5);
            this.tlpDetailsHost.Controls.Add(this.lblObjNumShiftTitle, 0, 5);
            this.tlpDetailsHost.Controls.Add(this.lblChannelTypeCaption, 0, 4);
            this.tlpDetailsHost.Controls.Add(this.lblChannelTypeValue, 1, 4);
            this.tlpDetailsHost.Controls.Add(this.lblServerIdTitle, 0, 6);
            this.tlpDetailsHost.Controls.Add(this.lblServerIdValue, 1, 6);
            this.tlpDetailsHost.Controls.Add(this.lblReconnectFilterIntervalTitle, 0, 7);
            this.tlpDetailsHost.Controls.Add(this.lblReconnectFilterIntervalValue, 1, 7);
            this.tlpDetailsHost.Controls.Add(this.lblDescriptionValue, 1, 0);
            this.tlpDetailsHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDetailsHost.Location = new System.Drawing.Point(3, 18);
            this.tlpDetailsHost.Name = "tlpDetailsHost";
            this.tlpDetailsHost.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.tlpDetailsHost.RowCount = 17;
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDetailsHost.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDetailsHost.Size = new System.Drawing.Size(768, 214);
            this.tlpDetailsHost.TabIndex = 0;
            // 
            // lblProtocolTitle
            // 
            this.lblProtocolTitle.AutoSize = true;
            this.lblProtocolTitle.Location = new System.Drawing.Point(3, 328);
            this.lblProtocolTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblProtocolTitle.Name = "lblProtocolTitle";
            this.lblProtocolTitle.Size = new System.Drawing.Size(62, 14);
            this.lblProtocolTitle.TabIndex = 31;
            this.lblProtocolTitle.Text = "Протокол";
            // 
            // lblProtocolValue
            // 
            this.lblProtocolValue.AutoSize = true;
            this.lblProtocolValue.Location = new System.Drawing.Point(259, 328);
            this.lblProtocolValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblProtocolValue.Name = "lblProtocolValue";
            this.lblProtocolValue.Size = new System.Drawing.Size(136, 14);
            this.lblProtocolValue.TabIndex = 30;
            this.lblProtocolValue.Text = "<элемент не выбран>";
            // 
            // lblControlTimeValue
            // 
            this.lblControlTimeValue.AutoSize = true;
            this.lblControlTimeValue.Location = new System.Drawing.Point(259, 228);
            this.lblControlTimeValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblControlTimeValue.Name = "lblControlTimeValue";
            this.lblControlTimeValue.Size = new System.Drawing.Size(136, 14);
            this.lblControlTimeValue.TabIndex = 29;
            this.lblControlTimeValue.Text = "<элемент не выбран>";
            // 
            // lblControlTimeTitle
            // 
            this.lblControlTimeTitle.AutoSize = true;
            this.lblControlTimeTitle.Location = new System.Drawing.Point(3, 228);
            this.lblControlTimeTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblControlTimeTitle.Name = "lblControlTimeTitle";
            this.lblControlTimeTitle.Size = new System.Drawing.Size(209, 14);
            this.lblControlTimeTitle.TabIndex = 28;
            this.lblControlTimeTitle.Text = "Интервал ожидания событий, мин.";
            // 
            // lblTcpAddressValue
            // 
            this.lblTcpAddressValue.AutoSize = true;
            this.lblTcpAddressValue.Location = new System.Drawing.Point(259, 308);
            this.lblTcpAddressValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblTcpAddressValue.Name = "lblTcpAddressValue";
            this.lblTcpAddressValue.Size = new System.Drawing.Size(136, 14);
            this.lblTcpAddressValue.TabIndex = 25;
            this.lblTcpAddressValue.Text = "<элемент не выбран>";
            // 
            // lblTcpAddressTitle
            // 
            this.lblTcpAddressTitle.AutoSize = true;
            this.lblTcpAddressTitle.Location = new System.Drawing.Point(3, 308);
            this.lblTcpAddressTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblTcpAddressTitle.Name = "lblTcpAddressTitle";
            this.lblTcpAddressTitle.Size = new System.Drawing.Size(122, 14);
            this.lblTcpAddressTitle.TabIndex = 24;
            this.lblTcpAddressTitle.Text = "Сетевой интерфейс";
            // 
            // lblComNumberValue
            // 
            this.lblComNumberValue.AutoSize = true;
            this.lblComNumberValue.Location = new System.Drawing.Point(259, 268);
            this.lblComNumberValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblComNumberValue.Name = "lblComNumberValue";
            this.lblComNumberValue.Size = new System.Drawing.Size(136, 14);
            this.lblComNumberValue.TabIndex = 23;
            this.lblComNumberValue.Text = "<элемент не выбран>";
            // 
            // lblComNumberTitle
            // 
            this.lblComNumberTitle.AutoSize = true;
            this.lblComNumberTitle.Location = new System.Drawing.Point(3, 268);
            this.lblComNumberTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblComNumberTitle.Name = "lblComNumberTitle";
            this.lblComNumberTitle.Size = new System.Drawing.Size(110, 14);
            this.lblComNumberTitle.TabIndex = 22;
            this.lblComNumberTitle.Text = "Номер COM-порта";
            // 
            // lblComBaudRateValue
            // 
            this.lblComBaudRateValue.AutoSize = true;
            this.lblComBaudRateValue.Location = new System.Drawing.Point(259, 288);
            this.lblComBaudRateValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblComBaudRateValue.Name = "lblComBaudRateValue";
            this.lblComBaudRateValue.Size = new System.Drawing.Size(136, 14);
            this.lblComBaudRateValue.TabIndex = 21;
            this.lblComBaudRateValue.Text = "<элемент не выбран>";
            // 
            // lblComBaudRateTitle
            // 
            this.lblComBaudRateTitle.AutoSize = true;
            this.lblComBaudRateTitle.Location = new System.Drawing.Point(3, 288);
            this.lblComBaudRateTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblComBaudRateTitle.Name = "lblComBaudRateTitle";
            this.lblComBaudRateTitle.Size = new System.Drawing.Size(125, 14);
            this.lblComBaudRateTitle.TabIndex = 20;
            this.lblComBaudRateTitle.Text = "Скорость COM-порта";
            // 
            // lblInputChannelValue
            // 
            this.lblInputChannelValue.AutoSize = true;
            this.lblInputChannelValue.Location = new System.Drawing.Point(259, 248);
            this.lblInputChannelValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblInputChannelValue.Name = "lblInputChannelValue";
            this.lblInputChannelValue.Size = new System.Drawing.Size(136, 14);
            this.lblInputChannelValue.TabIndex = 19;
            this.lblInputChannelValue.Text = "<элемент не выбран>";
            // 
            // lblInputChannelTitle
            // 
            this.lblInputChannelTitle.AutoSize = true;
            this.lblInputChannelTitle.Location = new System.Drawing.Point(3, 248);
            this.lblInputChannelTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblInputChannelTitle.Name = "lblInputChannelTitle";
            this.lblInputChannelTitle.Size = new System.Drawing.Size(122, 14);
            this.lblInputChannelTitle.TabIndex = 18;
            this.lblInputChannelTitle.Text = "Канал подключения";
            // 
            // lblEventFilteredTimeValue
            // 
            this.lblEventFilteredTimeValue.AutoSize = true;
            this.lblEventFilteredTimeValue.Location = new System.Drawing.Point(259, 208);
            this.lblEventFilteredTimeValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblEventFilteredTimeValue.Name = "lblEventFilteredTimeValue";
            this.lblEventFilteredTimeValue.Size = new System.Drawing.Size(136, 14);
            this.lblEventFilteredTimeValue.TabIndex = 17;
            this.lblEventFilteredTimeValue.Text = "<элемент не выбран>";
            // 
            // lblEventFilteredTimeTitle
            // 
            this.lblEventFilteredTimeTitle.AutoSize = true;
            this.lblEventFilteredTimeTitle.Location = new System.Drawing.Point(3, 208);
            this.lblEventFilteredTimeTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblEventFilteredTimeTitle.Name = "lblEventFilteredTimeTitle";
            this.lblEventFilteredTimeTitle.Size = new System.Drawing.Size(218, 14);
            this.lblEventFilteredTimeTitle.TabIndex = 16;
            this.lblEventFilteredTimeTitle.Text = "Интервал фильтрации событий, сек.";
            // 
            // lblObjectNumber2007ShiftValue
            // 
            this.lblObjectNumber2007ShiftValue.AutoSize = true;
            this.lblObjectNumber2007ShiftValue.Location = new System.Drawing.Point(259, 188);
            this.lblObjectNumber2007ShiftValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjectNumber2007ShiftValue.Name = "lblObjectNumber2007ShiftValue";
            this.lblObjectNumber2007ShiftValue.Size = new System.Drawing.Size(136, 14);
            this.lblObjectNumber2007ShiftValue.TabIndex = 15;
            this.lblObjectNumber2007ShiftValue.Text = "<элемент не выбран>";
            // 
            // lblObjectNumber2007ShiftTitle
            // 
            this.lblObjectNumber2007ShiftTitle.AutoSize = true;
            this.lblObjectNumber2007ShiftTitle.Location = new System.Drawing.Point(3, 188);
            this.lblObjectNumber2007ShiftTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjectNumber2007ShiftTitle.Name = "lblObjectNumber2007ShiftTitle";
            this.lblObjectNumber2007ShiftTitle.Size = new System.Drawing.Size(250, 14);
            this.lblObjectNumber2007ShiftTitle.TabIndex = 14;
            this.lblObjectNumber2007ShiftTitle.Text = "Сдвиг номеров объектов для Барьер-2007";
            // 
            // lblObjectNumber2000ShiftValue
            // 
            this.lblObjectNumber2000ShiftValue.AutoSize = true;
            this.lblObjectNumber2000ShiftValue.Location = new System.Drawing.Point(259, 168);
            this.lblObjectNumber2000ShiftValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjectNumber2000ShiftValue.Name = "lblObjectNumber2000ShiftValue";
            this.lblObjectNumber2000ShiftValue.Size = new System.Drawing.Size(136, 14);
            this.lblObjectNumber2000ShiftValue.TabIndex = 13;
            this.lblObjectNumber2000ShiftValue.Text = "<элемент не выбран>";
            // 
            // lblObjectNumber2000ShiftTitle
            // 
            this.lblObjectNumber2000ShiftTitle.AutoSize = true;
            this.lblObjectNumber2000ShiftTitle.Location = new System.Drawing.Point(3, 168);
            this.lblObjectNumber2000ShiftTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjectNumber2000ShiftTitle.Name = "lblObjectNumber2000ShiftTitle";
            this.lblObjectNumber2000ShiftTitle.Size = new System.Drawing.Size(250, 14);
            this.lblObjectNumber2000ShiftTitle.TabIndex = 12;
            this.lblObjectNumber2000ShiftTitle.Text = "Сдвиг номеров объектов для Барьер-2000";
            // 
            // lblDescriptionTitle
            // 
            this.lblDescriptionTitle.AutoSize = true;
            this.lblDescriptionTitle.Location = new System.Drawing.Point(3, 8);
            this.lblDescriptionTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblDescriptionTitle.Name = "lblDescriptionTitle";
            this.lblDescriptionTitle.Size = new System.Drawing.Size(63, 14);
            this.lblDescriptionTitle.TabIndex = 0;
            this.lblDescriptionTitle.Text = "Описание";
            // 
            // lblNetworkInterfaceValue
            // 
            this.lblNetworkInterfaceValue.AutoSize = true;
            this.lblNetworkInterfaceValue.Location = new System.Drawing.Point(259, 28);
            this.lblNetworkInterfaceValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblNetworkInterfaceValue.Name = "lblNetworkInterfaceValue";
            this.lblNetworkInterfaceValue.Size = new System.Drawing.Size(136, 14);
            this.lblNetworkInterfaceValue.TabIndex = 3;
            this.lblNetworkInterfaceValue.Text = "<элемент не выбран>";
            // 
            // lblNetworkInterfaceTitle
            // 
            this.lblNetworkInterfaceTitle.AutoSize = true;
            this.lblNetworkInterfaceTitle.Location = new System.Drawing.Point(3, 28);
            this.lblNetworkInterfaceTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblNetworkInterfaceTitle.Name = "lblNetworkInterfaceTitle";
            this.lblNetworkInterfaceTitle.Size = new System.Drawing.Size(122, 14);
            this.lblNetworkInterfaceTitle.TabIndex = 2;
            this.lblNetworkInterfaceTitle.Text = "Сетевой интерфейс";
            // 
            // lblInternalNumberValue
            // 
            this.lblInternalNumberValue.AutoSize = true;
            this.lblInternalNumberValue.Location = new System.Drawing.Point(259, 48);
            this.lblInternalNumberValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblInternalNumberValue.Name = "lblInternalNumberValue";
            this.lblInternalNumberValue.Size = new System.Drawing.Size(136, 14);
            this.lblInternalNumberValue.TabIndex = 5;
            this.lblInternalNumberValue.Text = "<элемент не выбран>";
            // 
            // lblInternalNumberTitle
            // 
            this.lblInternalNumberTitle.AutoSize = true;
            this.lblInternalNumberTitle.Location = new System.Drawing.Point(3, 48);
            this.lblInternalNumberTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblInternalNumberTitle.Name = "lblInternalNumberTitle";
            this.lblInternalNumberTitle.Size = new System.Drawing.Size(165, 14);
            this.lblInternalNumberTitle.TabIndex = 4;
            this.lblInternalNumberTitle.Text = "Внутренний номер объекта";
            // 
            // lblCommChannelNumValue
            // 
            this.lblCommChannelNumValue.AutoSize = true;
            this.lblCommChannelNumValue.Location = new System.Drawing.Point(259, 68);
            this.lblCommChannelNumValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblCommChannelNumValue.Name = "lblCommChannelNumValue";
            this.lblCommChannelNumValue.Size = new System.Drawing.Size(136, 14);
            this.lblCommChannelNumValue.TabIndex = 7;
            this.lblCommChannelNumValue.Text = "<элемент не выбран>";
            // 
            // lblCommChannelNumTitle
            // 
            this.lblCommChannelNumTitle.AutoSize = true;
            this.lblCommChannelNumTitle.Location = new System.Drawing.Point(3, 68);
            this.lblCommChannelNumTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblCommChannelNumTitle.Name = "lblCommChannelNumTitle";
            this.lblCommChannelNumTitle.Size = new System.Drawing.Size(121, 14);
            this.lblCommChannelNumTitle.TabIndex = 6;
            this.lblCommChannelNumTitle.Text = "Номер канала связи";
            // 
            // lblObjNumShiftValue
            // 
            this.lblObjNumShiftValue.AutoSize = true;
            this.lblObjNumShiftValue.Location = new System.Drawing.Point(259, 108);
            this.lblObjNumShiftValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjNumShiftValue.Name = "lblObjNumShiftValue";
            this.lblObjNumShiftValue.Size = new System.Drawing.Size(136, 14);
            this.lblObjNumShiftValue.TabIndex = 9;
            this.lblObjNumShiftValue.Text = "<элемент не выбран>";
            // 
            // lblObjNumShiftTitle
            // 
            this.lblObjNumShiftTitle.AutoSize = true;
            this.lblObjNumShiftTitle.Location = new System.Drawing.Point(3, 108);
            this.lblObjNumShiftTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblObjNumShiftTitle.Name = "lblObjNumShiftTitle";
            this.lblObjNumShiftTitle.Size = new System.Drawing.Size(149, 14);
            this.lblObjNumShiftTitle.TabIndex = 8;
            this.lblObjNumShiftTitle.Text = "Сдвиг номеров объектов";
            // 
            // lblChannelTypeCaption
            // 
            this.lblChannelTypeCaption.AutoSize = true;
            this.lblChannelTypeCaption.Location = new System.Drawing.Point(3, 88);
            this.lblChannelTypeCaption.Margin = new System.Windows.Forms.Padding(3);
            this.lblChannelTypeCaption.Name = "lblChannelTypeCaption";
            this.lblChannelTypeCaption.Size = new System.Drawing.Size(106, 14);
            this.lblChannelTypeCaption.TabIndex = 10;
            this.lblChannelTypeCaption.Text = "Тип канала связи";
            // 
            // lblChannelTypeValue
            // 
            this.lblChannelTypeValue.AutoSize = true;
            this.lblChannelTypeValue.Location = new System.Drawing.Point(259, 88);
            this.lblChannelTypeValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblChannelTypeValue.Name = "lblChannelTypeValue";
            this.lblChannelTypeValue.Size = new System.Drawing.Size(136, 14);
            this.lblChannelTypeValue.TabIndex = 11;
            this.lblChannelTypeValue.Text = "<элемент не выбран>";
            // 
            // lblServerIdTitle
            // 
            this.lblServerIdTitle.AutoSize = true;
            this.lblServerIdTitle.Location = new System.Drawing.Point(3, 128);
            this.lblServerIdTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblServerIdTitle.Name = "lblServerIdTitle";
            this.lblServerIdTitle.Size = new System.Drawing.Size(68, 14);
            this.lblServerIdTitle.TabIndex = 8;
            this.lblServerIdTitle.Text = "Id сервера";
            // 
            // lblServerIdValue
            // 
            this.lblServerIdValue.AutoSize = true;
            this.lblServerIdValue.Location = new System.Drawing.Point(259, 128);
            this.lblServerIdValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblServerIdValue.Name = "lblServerIdValue";
            this.lblServerIdValue.Size = new System.Drawing.Size(136, 14);
            this.lblServerIdValue.TabIndex = 9;
            this.lblServerIdValue.Text = "<элемент не выбран>";
            // 
            // lblReconnectFilterIntervalTitle
            // 
            this.lblReconnectFilterIntervalTitle.AutoSize = true;
            this.lblReconnectFilterIntervalTitle.Location = new System.Drawing.Point(3, 148);
            this.lblReconnectFilterIntervalTitle.Margin = new System.Windows.Forms.Padding(3);
            this.lblReconnectFilterIntervalTitle.Name = "lblReconnectFilterIntervalTitle";
            this.lblReconnectFilterIntervalTitle.Size = new System.Drawing.Size(135, 14);
            this.lblReconnectFilterIntervalTitle.TabIndex = 8;
            this.lblReconnectFilterIntervalTitle.Text = "Интервал фильтрации";
            // 
            // lblReconnectFilterIntervalValue
            // 
            this.lblReconnectFilterIntervalValue.AutoSize = true;
            this.lblReconnectFilterIntervalValue.Location = new System.Drawing.Point(259, 148);
            this.lblReconnectFilterIntervalValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblReconnectFilterIntervalValue.Name = "lblReconnectFilterIntervalValue";
            this.lblReconnectFilterIntervalValue.Size = new System.Drawing.Size(136, 14);
            this.lblReconnectFilterIntervalValue.TabIndex = 9;
            this.lblReconnectFilterIntervalValue.Text = "<элемент не выбран>";
            // 
            // lblDescriptionValue
            // 
            this.lblDescriptionValue.AutoSize = true;
            this.lblDescriptionValue.Location = new System.Drawing.Point(259, 8);
            this.lblDescriptionValue.Margin = new System.Windows.Forms.Padding(3);
            this.lblDescriptionValue.Name = "lblDescriptionValue";
            this.lblDescriptionValue.Size = new System.Drawing.Size(136, 14);
            this.lblDescriptionValue.TabIndex = 1;
            this.lblDescriptionValue.Text = "<элемент не выбран>";
            // 
            // dgEventSources
            // 
            this.dgEventSources.AllowUserToAddRows = false;
            this.dgEventSources.AllowUserToDeleteRows = false;
            this.dgEventSources.AllowUserToResizeColumns = false;
            this.dgEventSources.AllowUserToResizeRows = false;
            this.dgEventSources.AutoGenerateColumns = false;
            this.dgEventSources.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgEventSources.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgEventSources.Columns.AddRange(new DataGridViewColumn[] {
            this.titleDataGridViewTextBoxColumn,
            this.ColumnEnabled,
            this.eventSourceTypeColumn,
            this.paramsDataGridViewTextBoxColumn,
            this.ColumnId});
            this.dgEventSources.DataSource = this.eventSourceTableBindingSource;
            this.dgEventSources.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgEventSources.Location = new System.Drawing.Point(3, 42);
            this.dgEventSources.MultiSelect = false;
            this.dgEventSources.Name = "dgEventSources";
            this.dgEventSources.ReadOnly = true;
            this.dgEventSources.RowHeadersVisible = false;
            this.dgEventSources.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgEventSources.Size = new System.Drawing.Size(774, 276);
            this.dgEventSources.TabIndex = 4;
            this.dgEventSources.DoubleClick += new System.EventHandler(this.dgEventSources_DoubleClick);
            // 
            // titleDataGridViewTextBoxColumn
            // 
            this.titleDataGridViewTextBoxColumn.DataPropertyName = "Title";
            this.titleDataGridViewTextBoxColumn.HeaderText = "Название";
            this.titleDataGridViewTextBoxColumn.Name = "titleDataGridViewTextBoxColumn";
            this.titleDataGridViewTextBoxColumn.ReadOnly = true;
            this.titleDataGridViewTextBoxColumn.Width = 84;
            // 
            // ColumnEnabled
            // 
            this.ColumnEnabled.DataPropertyName = "Enabled";
            this.ColumnEnabled.HeaderText = "Включен";
            this.ColumnEnabled.Name = "ColumnEnabled";
            this.ColumnEnabled.ReadOnly = true;
            this.ColumnEnabled.Width = 63;
            // 
            // eventSourceTypeColumn
            // 
            this.eventSourceTypeColumn.DataPropertyName = "EventSourceTypeName";
            this.eventSourceTypeColumn.HeaderText = "Тип";
            this.eventSourceTypeColumn.Name = "eventSourceTypeColumn";
            this.eventSourceTypeColumn.ReadOnly = true;
            this.eventSourceTypeColumn.Width = 54;
            // 
            // paramsDataGridViewTextBoxColumn
            // 
            this.paramsDataGridViewTextBoxColumn.DataPropertyName = "Params";
            this.paramsDataGridViewTextBoxColumn.HeaderText = "Параметры";
            this.paramsDataGridViewTextBoxColumn.Name = "paramsDataGridViewTextBoxColumn";
            this.paramsDataGridViewTextBoxColumn.ReadOnly = true;
            this.paramsDataGridViewTextBoxColumn.Visible = false;
            this.paramsDataGridViewTextBoxColumn.Width = 91;
            // 
            // ColumnId
            // 
            this.ColumnId.DataPropertyName = "EventSourceId";
            this.ColumnId.HeaderText = "ID";
            this.ColumnId.Name = "ColumnId";
            this.ColumnId.ReadOnly = true;
            this.ColumnId.Visible = false;
            this.ColumnId.Width = 43;
            // 
            // eventSourceTableBindingSource
            // 
            this.eventSourceTableBindingSource.DataMember = "EventSource";
            this.eventSourceTableBindingSource.DataSource = this.dSEventSource;
            this.eventSourceTableBindingSource.Filter = "";
            this.eventSourceTableBindingSource.CurrentChanged += new System.EventHandler(this.eventSourceTableBindingSource_CurrentChanged);
            // 
            // dSEventSource
            // 
            this.dSEventSource.DataSetName = "DSEventSource";
            this.dSEventSource.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // tsEventSources
            // 
            this.tsEventSources.BackColor = System.Drawing.SystemColors.Control;
            this.tsEventSources.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tsEventSources.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsEventSources.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAdd,
            this.btnEdit,
            this.btnDelete,
            this.toolStripSeparator2,
            this.btnEnable,
            this.btnDisable});
            this.tsEventSources.Location = new System.Drawing.Point(3, 0);
            this.tsEventSources.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.tsEventSources.Name = "tsEventSources";
            this.tsEventSources.Size = new System.Drawing.Size(774, 39);
            this.tsEventSources.TabIndex = 3;
            this.tsEventSources.Text = "toolStrip1";
            // 
            // btnAdd
            // 
            this.btnAdd.DropDownItems.AddRange(new ToolStripItem[] {
            this._btnAddCmlEventSource,
            this._btnAddBarrierEventSource,
            this._btnAddNemanEventSource,
            this._btnAddJupiterEventSource,
            this.toolStripSeparator1,            
            this._btnAddCommonEventSource});
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(105, 36);
            this.btnAdd.Text = "Добавить";
            // 
            // _btnAddCmlEventSource
            // 
            this._btnAddCmlEventSource.Name = "_btnAddCmlEventSource";
            this._btnAddCmlEventSource.Size = new System.Drawing.Size(185, 22);
            this._btnAddCmlEventSource.Text = "Си-Норд GSM (CML)";
            this._btnAddCmlEventSource.Click += new System.EventHandler(this.OnBtnAddCmlEventSourceClick);
            // 
            // _btnAddBarrierEventSource
            // 
            this._btnAddBarrierEventSource.Name = "_btnAddBarrierEventSource";
            this._btnAddBarrierEventSource.Size = new System.Drawing.Size(185, 22);
            this._btnAddBarrierEventSource.Text = "Барьер";
            this._btnAddBarrierEventSource.Visible = false;
            this._btnAddBarrierEventSource.Click += new System.EventHandler(this.OnBtnAddBarrierEventSource_Click);
            // 
            // _btnAddNemanEventSource
            // 
            this._btnAddNemanEventSource.Name = "_btnAddNemanEventSource";
            this._btnAddNemanEventSource.Size = new System.Drawing.Size(185, 22);
            this._btnAddNemanEventSource.Text = "Неман";
            this._btnAddNemanEventSource.Visible = false;
            this._btnAddNemanEventSource.Click += new System.EventHandler(this.OnBtnAddNemanEventSourceClick);
            // 
            // _btnAddJupiterEventSource
            // 
            this._btnAddJupiterEventSource.Name = "_btnAddJupiterEventSource";
            this._btnAddJupiterEventSource.Size = new System.Drawing.Size(185, 22);
            this._btnAddJupiterEventSource.Text = "Юпитер (ПК-4)";
            this._btnAddJupiterEventSource.Visible = false;
            this._btnAddJupiterEventSource.Click += new System.EventHandler(this.OnBtnAddJupiterEventSourceClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(182, 6);
            // 
            // _btnAddCommonEventSource
            // 
            this._btnAddCommonEventSource.Name = "_btnAddCommonEventSource";
            this._btnAddCommonEventSource.Size = new System.Drawing.Size(185, 22);
            this._btnAddCommonEventSource.Text = "Универсальный";
            this._btnAddCommonEventSource.Click += this.OnBtnAddCommonEventSource_Click;
            // 
            // btnEdit
            // 
            this.btnEdit.Image = ((System.Drawing.Image)(resources.GetObject("btnEdit.Image")));
            this.btnEdit.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(127, 36);
            this.btnEdit.Text = "Редактировать";
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(89, 36);
            this.btnDelete.Text = "Удалить";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 39);
            // 
            // btnEnable
            // 
            this.btnEnable.Image = ((System.Drawing.Image)(resources.GetObject("btnEnable.Image")));
            this.btnEnable.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnEnable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnEnable.Name = "btnEnable";
            this.btnEnable.Size = new System.Drawing.Size(155, 36);
            this.btnEnable.Text = "Включить источник";
            this.btnEnable.Click += new System.EventHandler(this.btnEnable_Click);
            // 
            // btnDisable
            // 
            this.btnDisable.Image = ((System.Drawing.Image)(resources.GetObject("btnDisable.Image")));
            this.btnDisable.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnDisable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDisable.Name = "btnDisable";
            this.btnDisable.Size = new System.Drawing.Size(163, 36);
            this.btnDisable.Text = "Выключить источник";
            this.btnDisable.Click += new System.EventHandler(this.btnDisable_Click);
            // 
            // tlpHost
            // 
            this.tlpHost.ColumnCount = 1;
            this.tlpHost.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpHost.Controls.Add(this.tsEventSources, 0, 1);
            this.tlpHost.Controls.Add(this.dgEventSources, 0, 2);
            this.tlpHost.Controls.Add(this.gbDetails, 0, 3);
            this.tlpHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpHost.Location = new System.Drawing.Point(0, 0);
            this.tlpHost.Name = "tlpHost";
            this.tlpHost.RowCount = 4;
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 53.9924F));
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 46.0076F));
            this.tlpHost.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpHost.Size = new System.Drawing.Size(780, 562);
            this.tlpHost.TabIndex = 2;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(780, 562);
            this.Controls.Add(this.tlpHost);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Источники событий (службы)";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.gbDetails.ResumeLayout(false);
            this.gbDetails.PerformLayout();
            this.tlpDetailsHost.ResumeLayout(false);
            this.tlpDetailsHost.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgEventSources)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventSourceTableBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dSEventSource)).EndInit();
            this.tsEventSources.ResumeLayout(false);
            this.tsEventSources.PerformLayout();
            this.tlpHost.ResumeLayout(false);
            this.tlpHost.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.BindingSource eventSourceTableBindingSource;
        private QuariRo.Common.EventSources.DB.DSEventSource dSEventSource;
        private System.Windows.Forms.GroupBox gbDetails;
        private System.Windows.Forms.TableLayoutPanel tlpDetailsHost;
        private System.Windows.Forms.Label lblDescriptionValue;
        private System.Windows.Forms.Label lblDescriptionTitle;
        private System.Windows.Forms.Label lblNetworkInterfaceValue;
        private System.Windows.Forms.Label lblNetworkInterfaceTitle;
        private System.Windows.Forms.Label lblInternalNumberValue;
        private System.Windows.Forms.Label lblInternalNumberTitle;
        private System.Windows.Forms.Label lblCommChannelNumValue;
        private System.Windows.Forms.Label lblCommChannelNumTitle;
        private System.Windows.Forms.Label lblObjNumShiftValue;
        private System.Windows.Forms.Label lblObjNumShiftTitle;
        private System.Windows.Forms.DataGridView dgEventSources;
        private System.Windows.Forms.ToolStrip tsEventSources;
        private System.Windows.Forms.ToolStripDropDownButton btnAdd;
        private System.Windows.Forms.ToolStripMenuItem _btnAddCmlEventSource;
        private System.Windows.Forms.ToolStripMenuItem _btnAddJupiterEventSource;
        private System.Windows.Forms.ToolStripButton btnEdit;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnEnable;
        private System.Windows.Forms.ToolStripButton btnDisable;
        private System.Windows.Forms.TableLayoutPanel tlpHost;
        private System.Windows.Forms.DataGridViewTextBoxColumn titleDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnEnabled;
        private System.Windows.Forms.DataGridViewTextBoxColumn eventSourceTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn paramsDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnId;
        private System.Windows.Forms.Label lblChannelTypeCaption;
        private System.Windows.Forms.Label lblChannelTypeValue;
        private System.Windows.Forms.ToolStripMenuItem _btnAddNemanEventSource;
        private System.Windows.Forms.Label lblServerIdTitle;
        private System.Windows.Forms.Label lblServerIdValue;
        private System.Windows.Forms.Label lblReconnectFilterIntervalTitle;
        private System.Windows.Forms.Label lblReconnectFilterIntervalValue;
        private System.Windows.Forms.ToolStripMenuItem _btnAddBarrierEventSource;
        private System.Windows.Forms.Label lblObjectNumber2000ShiftTitle;
        private System.Windows.Forms.Label lblObjectNumber2000ShiftValue;
        private System.Windows.Forms.Label lblObjectNumber2007ShiftValue;
        private System.Windows.Forms.Label lblObjectNumber2007ShiftTitle;
        private System.Windows.Forms.Label lblEventFilteredTimeValue;
        private System.Windows.Forms.Label lblEventFilteredTimeTitle;
        private System.Windows.Forms.Label lblInputChannelValue;
        private System.Windows.Forms.Label lblInputChannelTitle;
        private System.Windows.Forms.Label lblComBaudRateValue;
        private System.Windows.Forms.Label lblComBaudRateTitle;
        private System.Windows.Forms.Label lblComNumberValue;
        private System.Windows.Forms.Label lblComNumberTitle;
        private System.Windows.Forms.Label lblTcpAddressValue;
        private System.Windows.Forms.Label lblTcpAddressTitle;
        private System.Windows.Forms.Label lblControlTimeValue;
        private System.Windows.Forms.Label lblControlTimeTitle;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem _btnAddCommonEventSource;
        private System.Windows.Forms.Label lblProtocolTitle;
        private System.Windows.Forms.Label lblProtocolValue;
    }
}
