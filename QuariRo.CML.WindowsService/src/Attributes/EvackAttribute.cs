using System;
using QuariRo.CML.Common;

namespace QuariRo.CML.WindowsService.Attributes
{
    /// <summary>
    /// Marks a controller method as the handler for one command tag and type, or for one setting
    /// tag and operation type.
    /// </summary>
    public class EvackAttribute : Attribute
    {
        /// <summary>
        /// Evac command tag.
        /// </summary>
        public CMLCommand Command
        {
            get;
        }

        /// <summary>
        /// Evac command type.
        /// </summary>
        public CMLCommandType CommandType
        {
            get;
        }

        /// <summary>
        /// Setting command tag.
        /// </summary>
        public CMLSetting Setting
        {
            get;
        }

        /// <summary>
        /// Setting command type.
        /// </summary>
        public CMLSettingOperationType OperationType
        {
            get;
        }

        /// <summary>
        /// Ctor for setting command.
        /// </summary>
        /// <param name="setting">Setting command tag.</param>
        /// <param name="operationType">Setting command type.</param>
        public EvackAttribute(CMLSetting setting, CMLSettingOperationType operationType)
        {
            // The command pair is left at its enum defaults for a setting handler.
            Setting = setting;
            OperationType = operationType;
        }

        /// <summary>
        /// Ctor for evac command.
        /// </summary>
        /// <param name="command">Evac command tag.</param>
        /// <param name="commandType">Evac command type.</param>
        public EvackAttribute(CMLCommand command, CMLCommandType commandType)
        {
            // The setting pair is left at its enum defaults for a command handler.
            Command = command;
            CommandType = commandType;
        }

    }
}
