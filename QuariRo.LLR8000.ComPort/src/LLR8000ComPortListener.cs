/*
 * Listens on a serial port for LLR8000 data and passes the received text to the base stream's
 * processing. The constructor takes the port name and baud rate from the RS-232 transport
 * configuration and opens the port at once, so a new instance is already receiving. Each
 * DataReceived event reads the waiting ASCII text and hands it to ProcessData. Serial errors flush
 * the buffer under BufferLock and raise an error system event.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using QuariRo.LLR8000.Common;
using QuariRo.Common.EventSources;
using QuariRo.Common.EventSources.Configurations.TransportProtocol;
using QuariRo.Common.EvMan;

namespace QuariRo.LLR8000.ComPort
{
    public class LLR8000ComPortListener : BaseLLR8000Stream, IDisposable
    {
        #region private fields

        private SerialPort ComPort { get; set; }

        private string PortName { get; }

        private int BaudRate { get; }

        #endregion

        #region public methods

        public LLR8000ComPortListener(CommonEventSourceConfig config, EvManSender EvMan)
            : base(config, EvMan, string.Format("LLR8000ComPort-{0}", ((Rs232TransportProtocolConfiguration)config.TransportProtocol).PortNumber))
        {
            var conf = config.TransportProtocol as Rs232TransportProtocolConfiguration;
            this.PortName = conf.PortNumber;
            this.BaudRate = conf.BaudRate;
            // Because Start runs here, a missing port or a failed Open makes construction itself
            // fail.
            this.Start();
        }
        #endregion

        #region private methods

        private void Start()
        {
            // The name must match exactly, so "com3" does not match "COM3".
            if (SerialPort.GetPortNames().Any(a => a == this.PortName) == false)
            {
                throw new Exception(string.Format("Com port {0} not found", this.PortName));
            }

            this.ComPort = new SerialPort(this.PortName, this.BaudRate)
                {
                    ReadTimeout = 500,
                    Encoding = Encoding.ASCII
                };
            this.ComPort.DataReceived += this.SerialPort_DataReceived;
            this.ComPort.ErrorReceived += this.Port_ErrorReceived;
            this.ComPort.Open();
            this.Logger.Debug(string.Format("Port {0}({1}) is listened", this.PortName, this.BaudRate));
        }

        private void Port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            // Serial events arrive on a worker thread, so the lock keeps them from running at the
            // same time as other code that holds BufferLock.
            lock (this.BufferLock)
            {
                this.FlushBuffer(string.Format("COM-port {0}: Buffer cleared", e.EventType));
                this.SendSystemEvent( SystemEventEnum.Error, string.Format("COM-port {0}: Buffer cleared", e.EventType));
            }
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // ReadExisting returns only what has arrived so far, so one message may reach
            // ProcessData in several pieces.
            var data = this.ComPort.ReadExisting();
            this.ProcessData(data);
        }

        #region protected methods

        protected override void BeforeFlushBuffer(string bufferData,string error)
        {
            this.Logger.Error(string.Format("{0} RECV: '{1}'",this.PortName,bufferData));
        }

        protected override void OnProcessedMessage(string message)
        {
            this.Logger.Info(string.Format("{0} RECV: '{1}'", this.PortName,message));
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LLR8000ComPortListener()
        {
            this.Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            // Only the explicit Dispose path closes the port; the finalizer path does nothing.
            if (disposing)
            {
                if (this.ComPort != null)
                    this.ComPort.Close();

                this.Logger.Debug(string.Format("Port {0} is no longer listened", this.PortName));
            }
        }
        #endregion


        #endregion
    }
}
