using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuariRo.CML.Common;
using QuariRo.CML.Network;
using QuariRo.CML.WindowsService.Attributes;
using QuariRo.CML.WindowsService.Enums;
using QuariRo.CML.WindowsService.Models;
using QuariRo.Common.Logging;

namespace QuariRo.CML.WindowsService.Controllers
{
    /// <summary>
    /// Controller for sending commands.
    /// </summary>
    public abstract class BaseSendCommandController : BaseCommandController
    {
        /// <summary>
        /// Command's record id.
        /// </summary>
        protected uint EventNumber;

        /// <summary>
        /// List of broker's methods.
        /// </summary>
        private List<SendMethodInfo> Methods;

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="server">TCP server object.</param>
        /// <param name="device">Connected device.</param>
        /// <param name="logger">Logger.</param>
        protected BaseSendCommandController(CMLServer server, ConnectedDevice device, ILogger logger) : base(server, device, logger)
        {
            // The method list is built from this instance's own concrete type; only public
            // instance methods carrying the attribute are kept.
            if (Methods == null)
                Methods = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Select(a => new SendMethodInfo {Attribute = (EvackAttribute) a.GetCustomAttributes(typeof (EvackAttribute), false).FirstOrDefault(), Method = a, Parameters = a.GetParameters()}).Where(a => a.Attribute != null).ToList();
        }

        /// <summary>
        /// Sends specified command.
        /// </summary>
        /// <param name="command">Command to send.</param>
        /// <exception cref="Exception">Method not found or command tag\type is undefined.</exception>
        public void Send(CMDCommandModel command)
        {
            // Stored before dispatch so the handler invoked below can read the command's record
            // id.
            EventNumber = (uint)command.RecordID;

            // The first match wins, and an attribute built by one constructor leaves the other
            // pair of properties at their enum defaults, so a command whose setting fields also
            // equal those defaults can match a setting handler.
            var method = Methods.FirstOrDefault(a => (a.Attribute.Command == command.CommandTag && a.Attribute.CommandType == command.CommandType) || (a.Attribute.Setting == command.SettingTag && a.Attribute.OperationType == command.SettingType));
            if (method == null)
                throw new Exception(string.Format("Method not found, tag={0}, type={1}.", (int?) command.CommandTag ?? (int?) command.SettingTag, (int?) command.CommandType ?? (int?) command.SettingType));

            // Parameters are parsed from the command text and bound by the handler's declared
            // parameter list.
            var parameters = GetParameters(command.CommandParam);
            var args = BindParameters(method.Parameters, parameters);

            // A handler exception is wrapped by reflection and propagates, so the sent state below
            // is then never recorded.
            method.Method.Invoke(this, args);

            // Reached only after the handler returns normally.
            DBWorker.CMLCommandUpdate(command.RecordID, null, null, QueueStateEnum.Sent);
        }
    }
}
