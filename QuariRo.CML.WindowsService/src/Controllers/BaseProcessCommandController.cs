/*
 * Runs a stored command record through a handler method of the derived controller. The constructor
 * collects by reflection the public methods tagged with EvackAttribute. TryProcess records the
 * command and the EVACK reply's result, picks a handler by command or setting tags, binds the
 * record's "key=value" parameters to its arguments, invokes it, then marks the record Received.
 * Handlers read Command and raise events through the two send helpers.
 */
namespace QuariRo.CML.WindowsService.Controllers
{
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

    /// <summary>
    /// The base process command controller.
    /// </summary>
    public abstract class BaseProcessCommandController : BaseCommandController, IDisposable
    { 
        #region Fields

        private CMLService Service;

        protected CMDCommandModel Command { get; private set; }

        private List<SendMethodInfo> Methods;

        #endregion

        protected BaseProcessCommandController(CMLService cmlService, CMLServer server, ConnectedDevice device, ILogger logger)
            : base(server, device, logger)
        {
            this.Service = cmlService;

            if (Methods == null)
            {
                // The list is built from this instance's own type, so each derived controller
                // finds its own handlers. Only public instance methods that carry EvackAttribute
                // directly are kept. Their parameters are cached here for binding.
                Methods = this.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Select(a => new SendMethodInfo { Attribute = a.GetCustomAttributes(typeof(EvackAttribute), false).FirstOrDefault() as EvackAttribute, Method = a, Parameters = a.GetParameters() }).Where(a => a.Attribute != null).ToList();
            }
        }

        public bool TryProcess(CMDCommandModel command, EVACK evack)
        {
            try
            {
                this.Command = command;
                // A reply without a Command gives result 0. A null evack throws, is caught below,
                // and makes the call return false.
                this.Command.CommandResult = (int?)evack.Command?.CommandResult ?? 0;

                // The first match wins, in the order GetMethods returned them. Either the command
                // pair or the setting pair is enough to pick a handler.
                var methodInfo = Methods.FirstOrDefault(a =>
                    (a.Attribute.Command == Command.CommandTag && a.Attribute.CommandType == Command.CommandType) ||
                    (a.Attribute.Setting == Command.SettingTag && a.Attribute.OperationType == Command.SettingType));
                
                // With no matching handler nothing is invoked, yet the record is still marked
                // Received and true is returned.
                if (methodInfo != null)
                {
                    var methodParams = this.GetParameters(this.Command.CommandParam);
                    // Binding is by lower-cased parameter name, not by position:
                    // "PartNumber=2;Arm=1" for ArmDisarm(uint arm, uint partNumber) gives { 1u, 2u
                    // }. Extra keys are ignored. A missing key or an unconvertible value throws,
                    // which skips the database update.
                    var methodArgs = BindParameters(methodInfo.Parameters, methodParams);

                    methodInfo.Method.Invoke(this, methodArgs);
                }

                DBWorker.CMLCommandUpdate(Command.RecordID, null, Command.CommandResult, QueueStateEnum.Received);

                return true;
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex, "Receive: {0}", Device);
                return false;
            }
        }

        protected void SendSystemEvent(CommandSystemEventEnum eventCode)
        {
            // Client connection number + Shift
            uint objectNumber = this.Device.ACCNUM + this.Server.Config.ObjectNumberShift;
            
            // With ACCNUM 5 and ObjectNumberShift 1000 the event goes to object 1005, and the code
            // is sent as the enum member's name, such as "ZZUH".
            this.Service.SendObjectSysEventToEventManager(eventCode.ToString(), objectNumber, DateTime.Now);
        }

        protected void SendEvent(CommandSystemEventEnum eventCode, uint partNumber)
        {
            // Client connection number + Shift
            uint objectNumber = this.Device.ACCNUM + this.Server.Config.ObjectNumberShift;
            
            // Unlike SendSystemEvent, this also passes the partition number, a fixed 0 and the
            // server config.
            this.Service.SendToEventManager(objectNumber, eventCode.ToString(), partNumber, 0, DateTime.Now, this.Server.Config);
        }

        #region IDisposable Members
        
        ~BaseProcessCommandController()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Dispose resources
        /// </summary>
        public new void Dispose()
        {
            // Because this class lists IDisposable again, calls through the interface, such as a
            // using block, reach this method rather than the base one.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose resources
        /// </summary>
        /// <param name="disposing">
        /// Disposing called from dispose method.
        /// </param>
        protected new void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose();
                this.Service = null;
            }
        }


        #endregion
    }
}
