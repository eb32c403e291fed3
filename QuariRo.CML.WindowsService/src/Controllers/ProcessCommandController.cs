/*
 * Turns the result code a device returned for an arm or disarm request into events for the event
 * manager. Each handler carries the same command tag as the matching sender in
 * SendCommandController. TryProcess invokes it after storing the reply's result in Command and
 * binding the arguments from the record's parameters. Success-like results raise object-wide
 * system events, while refusals raise per-partition events that carry partNumber.
 */
namespace QuariRo.CML.WindowsService.Controllers
{
    using QuariRo.CML.Common;
    using QuariRo.CML.Network;
    using QuariRo.CML.WindowsService.Attributes;
    using QuariRo.CML.WindowsService.Enums;
    using QuariRo.Common.Logging;

    /// <summary>
    /// The process command controller.
    /// </summary>
    public class ProcessCommandController : BaseProcessCommandController
    {
        #region Constructor

        public ProcessCommandController(CMLService cmlService, CMLServer server, ConnectedDevice device, ILogger logger)
            : base(cmlService, server, device, logger)
        {
        }

        #endregion

        /// <summary>
        /// Result codes other than the three cases below send nothing, and so does an arm value
        /// other than 0 or 1.
        /// </summary>
        [Evack(CMLCommand.CMD_SC_ARM_DISARM, CMLCommandType.ALL)]
        public void ArmDisarm(uint arm, uint partNumber)
        {
            // CommandResult is 0 when the reply carried no command, so 0 is looked up as an
            // SCArmDisarmEnum value like any other.
            switch ((SCArmDisarmEnum?)Command.CommandResult)
            {
                case SCArmDisarmEnum.Success:
                    // For example, Success with arm 1 sends system event ZZUH for the whole
                    // object, and arm 0 sends ZZUI.
                    if (arm == 1)
                    {
                        this.SendSystemEvent(CommandSystemEventEnum.ZZUH);
                    }
                    else if (arm == 0)
                    {
                        // The disarm event carries no partition number, since SendSystemEvent
                        // takes only the event code.
                        this.SendSystemEvent(CommandSystemEventEnum.ZZUI);
                    }
                    break;
                case SCArmDisarmEnum.IncorrectState:
                    if (arm == 1)
                    {
                        // IncorrectState is reported per partition: arm 1 with partNumber 2 sends
                        // ZZUJ for partition 2.
                        this.SendEvent(CommandSystemEventEnum.ZZUJ, partNumber);
                    }
                    else if (arm == 0)
                    {
                        this.SendEvent(CommandSystemEventEnum.ZZUK, partNumber);
                    }

                    break;
                // AlreadyArmed raises the same events as Success, chosen only by the requested arm
                // value. So an AlreadyArmed result for a disarm request still sends ZZUI.
                case SCArmDisarmEnum.AlreadyArmed:
                    if (arm == 1)
                    {
                        this.SendSystemEvent(CommandSystemEventEnum.ZZUH);
                    }
                    else if (arm == 0)
                    {
                        this.SendSystemEvent(CommandSystemEventEnum.ZZUI);
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// Arguments are bound by name, so listing partNumber first here places no order on the
        /// keys in CommandParam.
        /// </summary>
        [Evack(CMLCommand.CMD_MOBILE_APP_ARM_DISARM_CODE, CMLCommandType.ALL)]
        public void ArmDisarm(uint partNumber, uint arm, string code)
        {
            // The three cases shared with the other overload are handled the same way there, with
            // three more results added below.
            switch ((SCArmDisarmEnum?)Command.CommandResult)
            {
                case SCArmDisarmEnum.Success:
                    if (arm == 1)
                    {
                        this.SendSystemEvent(CommandSystemEventEnum.ZZUH);
                    }
                    else if (arm == 0)
                    {
                        this.SendSystemEvent(CommandSystemEventEnum.ZZUI);
                    }
                    break;
                case SCArmDisarmEnum.IncorrectState:
                    if (arm == 1)
                    {
                        this.SendEvent(CommandSystemEventEnum.ZZUJ, partNumber);
                    }
                    else if (arm == 0)
                    {
                        this.SendEvent(CommandSystemEventEnum.ZZUK, partNumber);
                    }

                    break;
                case SCArmDisarmEnum.AlreadyArmed:
                    if (arm == 1)
                    {
                        this.SendSystemEvent(CommandSystemEventEnum.ZZUH);
                    }
                    else if (arm == 0)
                    {
                        this.SendSystemEvent(CommandSystemEventEnum.ZZUI);
                    }
                    
                    break;
                // AlreadyDisarmed raises the same events as Success; InvalidCode and
                // CodeIsDisabled, where the panel refused, the per-partition events of
                // IncorrectState. Each is chosen only by the requested arm value.
                case SCArmDisarmEnum.AlreadyDisarmed:
                    if (arm == 1)
                    {
                        this.SendSystemEvent(CommandSystemEventEnum.ZZUH);
                    }
                    else if (arm == 0)
                    {
                        this.SendSystemEvent(CommandSystemEventEnum.ZZUI);
                    }
                    
                    break;
                case SCArmDisarmEnum.InvalidCode:
                    if (arm == 1)
                    {
                        this.SendEvent(CommandSystemEventEnum.ZZUJ, partNumber);
                    }
                    else if (arm == 0)
                    {
                        this.SendEvent(CommandSystemEventEnum.ZZUK, partNumber);
                    }
                    break;
                case SCArmDisarmEnum.CodeIsDisabled:
                    if (arm == 1)
                    {
                        this.SendEvent(CommandSystemEventEnum.ZZUJ, partNumber);
                    }
                    else if (arm == 0)
                    {
                        this.SendEvent(CommandSystemEventEnum.ZZUK, partNumber);
                    }
                    break;
            }
        }
    }
}
