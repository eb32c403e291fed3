/*
 * Holds a PING command or its reply, with a command type, a result and one 32-bit interval, and
 * turns it to and from a tagged byte block. The interval is emitted as a parameter for Set
 * commands and as a value for Get commands or replies, and in both cases only when it is nonzero.
 * ToByteArray writes type, parameter, value and result fields, then the total length and the PING
 * tag, with no event number, byte stuffing or END. FromByteArray reads those fields back in any
 * order and picks the reply constructor when no type field was present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariRo.CML.Common
{
    public struct CMLCmd_PING : ICMLCommand
    {
        #region Fields

        private CMLCommandType m_commandType;
        private CMLCommandResult m_commandResult;
        private UInt32 m_pingInterval;

        #endregion Fields

        #region Interface ICMLCommand

        public CMLCommand CommandTag => CMLCommand.PING;
        public CMLCommandType CommandType => m_commandType;
        public CMLCommandResult CommandResult => m_commandResult;
        /// <summary>
        /// A zero interval is never sent, since both HasParam and HasValue are false for it.
        /// </summary>
        public bool HasParam => m_pingInterval > 0 && m_commandType == CMLCommandType.Set;
        public bool HasValue => m_pingInterval > 0 && (m_commandType == CMLCommandType.Get || m_commandType == CMLCommandType.NoCommandType);
        public byte[] ParamToByteArray()
        {
            // Parameter and value share one field, so both methods return the same bytes.
            return CMLByteConverter.GetBytes(m_pingInterval);
        }
        public byte[] ValueToByteArray()
        {
            return CMLByteConverter.GetBytes(m_pingInterval);
        }
        public object GetParam()
        {
            return m_pingInterval;
        }
        public object GetValue()
        {
            return m_pingInterval;
        }

        #endregion Interface ICMLCommand

        /// <summary>
        /// Получить команду PING с тегом в заданном местоположении
        /// </summary>
        /// <param name="commandType">Содерждимое тега CML_COMMAND_TYPE_TAG</param>
        /// <param name="param"></param>
        public CMLCmd_PING(CMLCommandType commandType, UInt32 param)
        {
            // A request starts with NoResult, so ToByteArray writes no result field for it.
            m_commandResult = CMLCommandResult.NoResult;
            m_commandType = commandType;
            m_pingInterval = param;
        }

        /// <summary>
        /// Получить ответ на команду PING с заданным результатом выполнения команды и передаваемыми по ответной команде данными
        /// </summary>
        /// <param name="result"></param>
        /// <param name="value"></param>
        public CMLCmd_PING(CMLCommandResult result, UInt32 value)
        {
            // Параметр result должен содержать действительное значение, иначе
            // нет смысла в отправке такого ответа
            if (result == CMLCommandResult.NoResult)
                throw new ArgumentOutOfRangeException("Результат выполнения команды", "В выбранном конструкторе результат выполнения команды не может принимать значения NoResult!");
            // The type becomes NoCommandType, so ToByteArray writes no type field and sends the
            // interval as a value.
            m_commandResult = result;
            m_pingInterval = value;
            m_commandType = CMLCommandType.NoCommandType;
        }

        /// <summary>
        /// Получить запрос PING без данных с тегом в заданном местоположении
        /// </summary>
        /// <param name="commandType">Содержимое тега CML_COMMAND_TYPE_TAG</param>
        public CMLCmd_PING(CMLCommandType commandType)
        {
            m_commandResult = CMLCommandResult.NoResult;
            m_commandType = commandType;
            m_pingInterval = 0;
        }

        /// <summary>
        /// Получить структуру, описывающую команду PING, из массива
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static CMLCmd_PING FromByteArray(byte[] input)
        {
            int cycleControl = 0;
            int fieldLength = 0;
            CMLCommandType commandType = CMLCommandType.NoCommandType;
            CMLCommandResult result = CMLCommandResult.NoResult;
            UInt32 data = 0;

            while (cycleControl < input.Length)
            {
                // In a type field, the byte after the length byte is parsed as the type, and the
                // step of 3 takes the length to be 1. Enum.Parse of a numeric string also accepts
                // numbers that have no named member.
                if (input[cycleControl] == 0x00)
                {
                    commandType = (CMLCommandType)Enum.Parse(typeof(CMLCommandType), input[cycleControl + 2].ToString());
                    cycleControl += 3;
                }
                else if (input[cycleControl] == 0x01 || input[cycleControl] == 0x02)
                {
                    // ExtractBytes supplies the data and the number of bytes to advance.
                    // BitConverter.ToUInt32 reads the first 4 bytes in the machine's byte order
                    // and throws ArgumentException if fewer are given.
                    data = BitConverter.ToUInt32(CMLByteProcessor.ExtractBytes(input, cycleControl, ref fieldLength), 0);
                    cycleControl += fieldLength;
                }
                else if (input[cycleControl] == 0x03)
                {
                    // The result field is read in the same way as the type field.
                    result = (CMLCommandResult)Enum.Parse(typeof(CMLCommandResult), input[cycleControl + 2].ToString());
                    cycleControl += 3;
                }
                else
                {
                    // Any unknown tag stops parsing, and the tag byte goes into the exception.
                    throw new EVNACKException(input[cycleControl]);
                }
            }

            // With no type field this builds a reply, whose constructor throws
            // ArgumentOutOfRangeException when no result field was read either, as with empty
            // input.
            if (commandType == CMLCommandType.NoCommandType)
                return new CMLCmd_PING(result, data);
            // Как только из массива получен сигнал PING - заполняем
            // поле значения на приемочной стороне
            return new CMLCmd_PING(commandType, data);
        }

        /// <summary>
        /// Получить массив байт, описывающий команду PING
        /// </summary>
        /// <returns></returns>
        public byte[] ToByteArray()
        {
            List<byte> buffer = new List<byte>();
            byte[] tmp;

            // Поле типа команды
            if (m_commandType != CMLCommandType.NoCommandType)
            {
                tmp = CMLByteConverter.GetBytes((Int16)((byte)m_commandType));
                buffer.Add((byte)CMLCommandFields.CMD_TYPE_TAG);
                buffer.AddRange(CMLLengthProcessor.ProcessLengthForSending(tmp.Length));
                buffer.AddRange(tmp);
            }

            if (this.HasParam)
            {
                tmp = this.ParamToByteArray();
                buffer.Add((byte)CMLCommandFields.PARAM_TAG);
                buffer.AddRange(CMLLengthProcessor.ProcessLengthForSending(tmp.Length));
                buffer.AddRange(tmp);
            }

            if (this.HasValue)
            {
                tmp = this.ValueToByteArray();
                buffer.Add((byte)CMLCommandFields.VALUE_TAG);
                buffer.AddRange(CMLLengthProcessor.ProcessLengthForSending(tmp.Length));
                buffer.AddRange(tmp);
            }

            // The result is written as tag, length 1, code, which is the layout FromByteArray's
            // result branch reads.
            if (m_commandResult != CMLCommandResult.NoResult)
            {
                // Результат команды
                buffer.Add((byte)CMLCommandFields.CMD_RESULT_TAG);
                buffer.Add(1); //Length
                buffer.Add((byte)m_commandResult); // Code
            }

            // The length is taken after all fields are in place, and then the PING tag goes in
            // front.
            buffer.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(buffer.Count));
            buffer.Insert(0, (byte)CommandTag);

            return buffer.ToArray();
        }

        /// <summary>
        /// Получить строку, описывающую структуру команды,
        /// для текстового протоколирования 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat("{0} [{1}] ", this.CommandTag, (int)this.CommandTag); // Tag

            if (m_commandType != CMLCommandType.NoCommandType)
                builder.AppendFormat("Command type = {0} [{1}] ", m_commandType, (int)m_commandType); //Тип команды

            // The interval is printed as Param or Value following the same rules as the serialised
            // fields.
            if (this.HasParam)
                builder.AppendFormat("Param = {0} ", this.m_pingInterval); // Параметры PING команды

            if (this.HasValue)
                builder.AppendFormat("Value = {0} ", this.m_pingInterval); // Данные ответной PING команды

            if (m_commandResult != CMLCommandResult.NoResult)
                builder.AppendFormat("Command result = {0} [{1}] ", this.m_commandResult, (int)this.m_commandResult); // Код результата выполнения PING команды

            return builder.ToString();
        }
    }
}
