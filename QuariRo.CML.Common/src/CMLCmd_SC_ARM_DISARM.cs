/*
 * Builds an arm/disarm request from an SC board for a part number, and reads its reply.
 * ToByteArray frames ParamToByteArray's nine bytes with the 00 01 FF type field and a 0x01
 * parameter header, then the command tag, the event number under EVNUM_TAG and the outer COMMAND
 * tag. It then stuffs the frame and appends END. FromByteArray keeps only the result field and
 * returns a reply from the second constructor, with part number and arm value 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariRo.CML.Common
{
    /// <summary>
    /// Command for Arming/Disarming the system from an SC Board.
    /// </summary>
    public struct CMLCmd_SC_ARM_DISARM : ICMLCommand
    {
        #region Значения

        /// <summary>
        /// EVNUM_TAG is the event-number tag that ToByteArray writes, and TYPE_VALUE fills the
        /// user-number field in ParamToByteArray.
        /// </summary>
        private const byte EVNUM_TAG = 0x01;
        private const byte EVNUM_VALUE = 0x03;

        private const byte TYPE_TAG = 0x00;
        private const byte TYPE_VALUE = 0xFF;

        private const byte PARAM_TAG = 0x01;

        /// <summary>
        /// These are field tags inside the parameter block, each followed by length 1.
        /// </summary>
        private const byte PART_NUM_TAG = 0x01;
        private const byte USER_NUM_TAG = 0x02;
        private const byte ARM_DISARM_TAG = 0x03;
        
        #endregion Значения

        #region Свойства

        public uint EventNumber { get; set; }
        /// <summary>
        /// These are private and get-only, so only the constructors set them.
        /// </summary>
        uint PartNumber { get; }
        uint ArmDisarm { get; }
        int ResultCode { get; }

        #endregion Свойства

        #region Конструкторы

        /// <summary>
        /// Конструктор для получения запроса на взятие ДРСО на охрну/снятие DISARM с охраны.
        /// </summary>
        public CMLCmd_SC_ARM_DISARM(uint eventNumber, uint armDisarm, uint partNumber)
            : this()
        {
            // The preceding this() zeroes the struct first; a request then gets -1 as its result
            // code.
            EventNumber = eventNumber;
            PartNumber = partNumber;
            ArmDisarm = armDisarm;

            HasParam = true;

            ResultCode = -1;
        }

        /// <summary>
        /// Конструктор для ответа с кодом результата выполнения команды
        /// </summary>
        /// <param name="eventNumber"></param>
        /// <param name="code"></param>
        public CMLCmd_SC_ARM_DISARM(uint eventNumber, uint code)
            : this()
        {
            EventNumber = eventNumber;
            this.PartNumber = 0;
            this.ArmDisarm = 0;

            HasParam = false;

            // Codes from FromByteArray fit in one byte, since ExtractByteValue reads only one.
            ResultCode = (int)code;
        }

        #endregion Конструкторы

        #region Интерфейс ICMLCommand

        public CMLCommand CommandTag => CMLCommand.SC_ARM_DISARM;
        public CMLCommandType CommandType => CMLCommandType.Set;
        public CMLCommandResult CommandResult => (CMLCommandResult)this.ResultCode;
        public bool HasParam { get; }
        public bool HasValue => false;
        public object GetParam()
        {
            return null;
        }
        public object GetValue()
        {
            return ResultCode;
        }

        #endregion Интерфейс ICMLCommand

        public byte[] ParamToByteArray()
        {
            // The nine bytes are: part tag, 1, part number, user tag, 1, 0xFF, arm tag, 1, arm
            // value. Each uint value is cast to a single byte.
            return new List<byte>() { PART_NUM_TAG, 0x01, (byte)PartNumber, USER_NUM_TAG, 0x01, TYPE_VALUE, ARM_DISARM_TAG, 0x01, (byte)ArmDisarm }.ToArray();
        }

        public byte[] ValueToByteArray()
        {
            return new byte[0];
        }

        public static CMLCmd_SC_ARM_DISARM FromByteArray(uint eventNumber, byte[] input)
        {
            var cycleControl = 0;

            uint ResultCode = 0;

            while (cycleControl < input.Length)
            {
                switch (input[cycleControl])
                {
                    // Only the CMD_RESULT_TAG field is read; other fields are skipped by their
                    // length, and without a result field the result is 0.
                    case (byte)CMLCommandFields.CMD_RESULT_TAG: ResultCode = ExtractByteValue(input, ref cycleControl); break;
                    default: FailCyclePosition(input, ref cycleControl); break;
                }
            }

            return new CMLCmd_SC_ARM_DISARM(eventNumber, ResultCode);
        }

        public byte[] ToByteArray()
        {
            List<byte> list1 = new List<byte>();
            list1.AddRange(ParamToByteArray());

            // Команда под полем типа
            list1.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(list1.Count));
            // These are inserted in reverse, so the block starts 00 01 FF 01 <len> <params>. Each
            // length is measured before its header is added.
            list1.Insert(0, 0x01);
            list1.Insert(0, 0xFF);
            list1.Insert(0, 0x01);
            list1.Insert(0, 0x00);

            list1.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(list1.Count));
            list1.Insert(0, (byte)CMLCommand.SC_ARM_DISARM);

            // Номер события
            var numBytes = CMLByteConverter.GetBytes(EventNumber);
            list1.InsertRange(0, numBytes);
            list1.Insert(0, (byte)numBytes.Length);
            list1.Insert(0, EVNUM_TAG);
            // Длина команды
            list1.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(list1.Count));
            list1.Insert(0, (byte)CMLEventTag.COMMAND);

            List<byte> list2 = new List<byte>();
            // Stuffing covers the whole frame, and END follows it unstuffed as the terminator.
            list2.AddRange(ByteStaffing.ProcessForSending(list1.ToArray()));
            list2.Add(ByteStaffing.END);

            return list2.ToArray();
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();

            buf.AppendFormat("{0} [{1}] ", CMLEventTag.COMMAND, (int)CMLEventTag.COMMAND);
            // Both values are printed even for a reply, where they are 0.
            buf.AppendFormat("PartNumber = {0} ", PartNumber);
            buf.AppendFormat("ArmDisarm = {0} ", ArmDisarm);

            return buf.ToString();
        }

        #region Методы обработки неподдерживаемых команд, которые не обрабатываются в FromByteArray()

        /// <summary>
        /// A length of 0 returns 0 and moves index by 2; otherwise the helper returns the next byte
        /// and moves by 3, so 03 01 02 gives 2 with index 3.
        /// </summary>
        internal static uint ExtractByteValue(byte[] arr, ref int index)
        {
            // Здесь может быть или $00 - нет данных, или 1 байт данных
            if (arr[++index] == 0)
                // Нет данных
                index++;
            else
            {
                // Есть данные
                var value = arr[++index];
                index++;
                return value;
            }
            return 0;
        }

        internal static void FailCyclePosition(byte[] arr, ref int index)
        {
            // Skips tag, length and data; a zero length moves index by 2.
            index += arr[index + 1] == 0x00 ? 2 : arr[index + 1] + 2;
        }

        #endregion Методы обработки неподдерживаемых команд, которые не обрабатываются в FromByteArray()
    }
}
