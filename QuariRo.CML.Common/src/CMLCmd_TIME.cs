using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariRo.CML.Common
{
    /// <summary>
    /// Time command in the tag-length-value form without the event-number envelope; the same type
    /// covers a request (Set or Get) and a reply (result plus optional value).
    /// </summary>
    public struct CMLCmd_TIME : ICMLCommand
    {
        #region Fields

        private CMLCommandType m_commandType;
        private CMLCommandResult m_commandResult;
        private cml_time m_time;

        #endregion Fields

        #region Interface ICMLCommand

        public CMLCommand CommandTag => CMLCommand.TIME;
        public CMLCommandType CommandType => m_commandType;
        public CMLCommandResult CommandResult => m_commandResult;
        /// <summary>
        /// A time is sent as a parameter only for Set; for Get or a reply it goes out as a value.
        /// </summary>
        public bool HasParam => m_time != null && m_commandType == CMLCommandType.Set;
        public bool HasValue => m_time != null && (m_commandType == CMLCommandType.Get || m_commandType == CMLCommandType.NoCommandType);
        public byte[] ParamToByteArray()
        {
            return m_time.ToByteArray();
        }
        public byte[] ValueToByteArray()
        {
            return m_time.ToByteArray();
        }
        public object GetParam()
        {
            return m_time;
        }
        public object GetValue()
        {
            return m_time;
        }

        #endregion Interface ICMLCommand

        /// <summary>
        /// Получить команду с тегом в заданном местоположении
        /// </summary>
        /// <param name="commandType">Содерждимое тега CML_COMMAND_TYPE_TAG</param>
        /// <param name="param"></param>
        public CMLCmd_TIME(CMLCommandType commandType, cml_time param)
        {
            m_commandResult = CMLCommandResult.NoResult;
            m_commandType = commandType;
            m_time = param;
        }

        /// <summary>
        /// Получить ответ с заданным результатом выполнения команды
        /// </summary>
        /// <param name="result"></param>
        public CMLCmd_TIME(CMLCommandResult result)
        {
            // NoResult is refused because a reply must carry a result, and ToByteArray would leave
            // the result field out.
            if (result == CMLCommandResult.NoResult)
                throw new ArgumentOutOfRangeException("Результат выполнения команды", "В выбранном конструкторе результат выполнения команды не может принимать значения NoResult!");
            m_commandResult = result;
            m_time = null;
            m_commandType = CMLCommandType.NoCommandType;
        }

        /// <summary>
        /// Получить ответ с заданными результатом выполнения команды и передаваемыми по ответной команде данными
        /// </summary>
        /// <param name="result"></param>
        /// <param name="value"></param>
        public CMLCmd_TIME(CMLCommandResult result, cml_time value)
        {
            // Параметр result должен содержать действительное значение, иначе
            // нет смысла в отправке такого ответа
            if (result == CMLCommandResult.NoResult)
                throw new ArgumentOutOfRangeException("Результат выполнения команды", "В выбранном конструкторе результат выполнения команды не может принимать значения NoResult!");
            m_commandResult = result;
            m_time = value;
            m_commandType = CMLCommandType.NoCommandType;
        }

        /// <summary>
        /// Получить запрос без данных с тегом в заданном местоположении
        /// </summary>
        /// <param name="commandType">Содержимое тега CML_COMMAND_TYPE_TAG</param>
        public CMLCmd_TIME(CMLCommandType commandType)
        {
            m_commandResult = CMLCommandResult.NoResult;
            m_commandType = commandType;
            m_time = null;
        }

        /// <summary>
        /// Получить структуру, описывающую команду, из массива
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static CMLCmd_TIME FromByteArray(byte[] input)
        {
            int cycleControl = 0;
            int fieldLength = 0;
            CMLCommandType commandType = CMLCommandType.NoCommandType;
            CMLCommandResult result = CMLCommandResult.NoResult;
            // Default used when neither a 0x01 nor a 0x02 field is present, so a request parsed
            // without data holds the receiver's local time.
            cml_time data = cml_time.FromDateTime(DateTime.Now, false);
            bool hasData = false;

            while (cycleControl < input.Length)
            {
                if (input[cycleControl] == 0x00)
                {
                    // Assumes the type field has length 1: the value is read at offset +2 and 3
                    // bytes are skipped.
                    commandType = (CMLCommandType) Enum.Parse(typeof(CMLCommandType), input[cycleControl + 2].ToString());
                    cycleControl += 3;
                }
                else if (input[cycleControl] == 0x01 || input[cycleControl] == 0x02)
                {
                    data = cml_time.FromByteArray(CMLByteProcessor.ExtractBytes(input, cycleControl, ref fieldLength));
                    hasData = true;
                    cycleControl += fieldLength;
                }
                else if (input[cycleControl] == 0x03)
                {
                    // The result is read at +1 with no length byte, matching ToByteArray here,
                    // which writes tag then code with no length.
                    result = (CMLCommandResult)Enum.Parse(typeof(CMLCommandResult), input[cycleControl + 1].ToString());
                    cycleControl += 2;
                }
                else
                {
                    // Any unknown tag aborts the whole parse.
                    throw new EVNACKException(input[cycleControl]);
                }
            }

            // Without a type field the result is a reply that keeps the time value read, if any;
            // one without a result either is a bare time value, as ToByteArray writes it.
            if (commandType == CMLCommandType.NoCommandType && result != CMLCommandResult.NoResult)
                return hasData ? new CMLCmd_TIME(result, data) : new CMLCmd_TIME(result);
            // Как только из массива получен временной сигнал - заполняем
            // поле значения на приемочной стороне
            return new CMLCmd_TIME(commandType, data);
        }

        /// <summary>
        /// Получить массив байт, описывающий команду
        /// </summary>
        /// <returns></returns>
        public byte[] ToByteArray()
        {
            List<byte> buffer = new List<byte>();
            byte[] tmp;

            // Поле типа команды
            if (m_commandType != CMLCommandType.NoCommandType)
            {
                // The type byte is widened to Int16, but CMLByteConverter drops the zero high
                // byte, so the field is the single value byte FromByteArray reads.
                tmp = CMLByteConverter.GetBytes((Int16)((byte)m_commandType));
                buffer.Add((byte)CMLCommandFields.CMD_TYPE_TAG);
                buffer.AddRange(CMLLengthProcessor.ProcessLengthForSending(tmp.Length));
                buffer.AddRange(tmp);
            }

            if (HasParam)
            {
                tmp = ParamToByteArray();
                buffer.Add((byte)CMLCommandFields.PARAM_TAG);
                buffer.AddRange(CMLLengthProcessor.ProcessLengthForSending(tmp.Length));
                buffer.AddRange(tmp);
            }

            if (HasValue)
            {
                tmp = ValueToByteArray();
                buffer.Add((byte)CMLCommandFields.VALUE_TAG);
                buffer.AddRange(CMLLengthProcessor.ProcessLengthForSending(tmp.Length));
                buffer.AddRange(tmp);
            }

            if (m_commandResult != CMLCommandResult.NoResult)
            {
                // Результат команды
                buffer.Add((byte)CMLCommandFields.CMD_RESULT_TAG);
                // No length byte comes before the code, unlike the result field in CMLCmd_PING.
                buffer.Add((byte)m_commandResult); // Code
            }

            // The command length counts only the fields; the command tag goes in front after it.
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

            if (this.HasParam)
                builder.AppendFormat("Param = {0} ", this.m_time.ToDateTime()); // Параметры команды

            if (this.HasValue)
                builder.AppendFormat("Value = {0} ", this.m_time.ToDateTime()); // Данные ответной команды

            if (m_commandResult != CMLCommandResult.NoResult)
                builder.AppendFormat("Command result = {0} [{1}] ", this.m_commandResult, (int)this.m_commandResult); // Код результата выполнения команды

            return builder.ToString();
        }
    }
}
