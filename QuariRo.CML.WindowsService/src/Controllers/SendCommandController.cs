/*
 * Sends commands and settings to a connected device. Each handler is tagged with the command or
 * setting it serves. It builds the matching command or setting object from EventNumber and its
 * bound arguments, serializes it with ToByteArray, sends the bytes to the device's endpoint
 * through Server, and then logs what was sent.
 */
namespace QuariRo.CML.WindowsService.Controllers
{
    using QuariRo.CML.Common;
    using QuariRo.CML.Network;
    using QuariRo.CML.WindowsService.Attributes;
    using QuariRo.Common.Logging;

    /// <summary>
    /// The send command controller.
    /// </summary>
    public class SendCommandController : BaseSendCommandController
    {
        #region Constructor

        public SendCommandController(CMLServer server, ConnectedDevice device, ILogger logger)
            : base(server, device, logger)
        {
        }

        #endregion
        
        #region Base commands
            
        /// <summary>
        /// Выполняет включение выхода.
        /// </summary>
        [Evack(CMLCommand.CMD_ACT_ON_OC, CMLCommandType.ALL)]
        public void ActOnOc(byte relayNumber, byte actionType, uint pulseInterval)
        {
            // The log line follows the send, so a send that throws leaves no log entry.
            var commandToSend =
                new CMLCmd_ACT_ON_OC(EventNumber, relayNumber, actionType, pulseInterval);
            
            Server.SendToClient(Device.Endpoint, commandToSend.ToByteArray());
            Logger.Info("На {0} отправлена команда \n({1})", Device, commandToSend);
        }

        /// <summary>
        /// Выполняет постановку/снятие раздела на охрану по запросу от ЦСО.
        /// </summary>
        [Evack(CMLCommand.CMD_SC_ARM_DISARM, CMLCommandType.ALL)]
        public void ArmDisarm(uint arm, uint partNumber)
        {
            // Argument order here is arm then partNumber, while the mobile-app command below takes
            // partNumber first.
            var commandToSend = 
                new CMLCmd_SC_ARM_DISARM(EventNumber, arm, partNumber);

            Server.SendToClient(Device.Endpoint, commandToSend.ToByteArray());
            Logger.Info("На {0} отправлена команда \n({1})", Device, commandToSend);
        }

        /// <summary>
        /// Выполняет постановку/снятие раздела на охрану с использованием кода от приложения.
        /// </summary>
        [Evack(CMLCommand.CMD_MOBILE_APP_ARM_DISARM_CODE, CMLCommandType.ALL)]
        public void ArmDisarm(uint partNumber, uint arm, string code)
        {
            // partNumber is narrowed to a byte; in an unchecked context 300 becomes 44.
            var commandToSend = 
                new CMLCmd_MOBILE_APP_ARM_DISARM_CODE(EventNumber, (byte)partNumber, arm, code);
            
            Server.SendToClient(Device.Endpoint, commandToSend.ToByteArray());
            Logger.Info("На {0} отправлена команда \n({1})", Device, commandToSend);
        }
            
        #endregion

        #region Base settings
            
        /// <summary>
        /// Настройка запрета постановки на охрану при наличии задолженности
        /// </summary>
        [Evack(CMLSetting.SETTING_ARM_ALLOWED, CMLSettingOperationType.SET)]
        public void ArmAllowed(byte armAllowed)
        {
            var commandToSend = 
                new CMLSettingArmAllowed(EventNumber, armAllowed);

            Server.SendToClient(Device.Endpoint, commandToSend.ToByteArray());
            // Only the raw armAllowed value is logged, not the built setting object.
            Logger.Info("На {0} отправлена настройка задолженности ({1})", Device, armAllowed);
        }
        
        #endregion
    }
}
