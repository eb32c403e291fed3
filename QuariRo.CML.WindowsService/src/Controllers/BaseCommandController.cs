namespace QuariRo.CML.WindowsService.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using QuariRo.CML.Network;
    using QuariRo.Common.Logging;

    /// <summary>
    /// The base command controller.
    /// </summary>
    public abstract class BaseCommandController : IDisposable
    {
        #region Fields

        /// <summary>
        /// Logger
        /// </summary>
        protected ILogger Logger;

        /// <summary>
        /// The EVACK connection wrapper.
        /// </summary>
        protected CMLServer Server;

        /// <summary>
        /// Device info
        /// </summary>
        protected ConnectedDevice Device;

        #endregion
    
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseCommandController"/> class.
        /// </summary>
        /// <param name="server">
        /// The server.
        /// </param>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="logger">
        /// The logger.
        /// </param>
        protected BaseCommandController(CMLServer server, ConnectedDevice device, ILogger logger)
        {
            this.Server = server;
            this.Device = device;
            this.Logger = logger;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Turns "key=value;key=value" into a dictionary with lower-cased keys, so
        /// "Arm=1;PartNumber=2" gives arm → "1" and partnumber → "2". Empty pairs (an empty string, a
        /// trailing ';') are skipped. A pair without '=', a null string, or a repeated key throws.
        /// Text after a second '=' in a pair is dropped.
        /// </summary>
        protected Dictionary<string, string> GetParameters(string paramString)
        {
            try
            {
                return paramString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Split('=')).ToDictionary(a => a[0].ToLower(), b => b[1]);
            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception that carries the raw input, because the inner
                // message alone does not say which string failed.
                throw new Exception(string.Format("GetParameters: '{0}' - {1}", paramString, ex.Message));
            }
        }

        protected object[] BindParameters(ParameterInfo[] parameterInfos, Dictionary<string, string> values)
        {
            try
            {
                // Arguments come out in the method's parameter order. Each one is found by its
                // lower-cased parameter name, so key case and order in the string don't matter. A
                // missing name or a value that can't convert throws.
                return parameterInfos.Select(a => Convert.ChangeType(values[a.Name.ToLower()], a.ParameterType)).ToArray();
            }
            catch (Exception ex)
            {
                // Lists both sides so the log shows which name or type did not line up.
                string methodParams = string.Join(", ", parameterInfos.Select(a => a.ParameterType.ToString() + " " + a.Name.ToLower()).ToArray());
                string inputParams = string.Join(", ", values.Select(a => a.Key + " " + a.Value).ToArray());
                throw new Exception(string.Format("BindParameters: methodParams - '{0}', inputParams - '{1}': {2}", methodParams, inputParams, ex.Message));  
            }
        }

        #endregion

        ~BaseCommandController()
        {
            // The finalizer passes false, so it clears nothing; fields are only released through
            // Dispose().
            this.Dispose(false);
        }
        #region IDisposable Members

        /// <summary>
        /// Dispose resources
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose resources
        /// </summary>
        /// <param name="disposing">
        /// Disposing called from dispose method
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Server = null;
                this.Device = null;
                this.Logger = null;
            }
        }

        #endregion
    }
}
