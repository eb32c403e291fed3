/*
 * Builds an arm/disarm request that carries a part number, an arm/disarm value and a code, and
 * reads the reply to it. ToByteArray wraps ParamToByteArray's fields in the same layers as the
 * output-control command: the 00 01 FF type field with a 0x01 parameter header, the command tag,
 * the event number and the outer COMMAND tag. It then stuffs the frame and appends END.
 * FromByteArray keeps only the 0x03 result field and returns a reply, which has HasParam false and
 * no part, arm value or code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariRo.CML.Common
{
    public class CMLCmd_MOBILE_APP_ARM_DISARM_CODE : ICMLCommand
    {
        public uint EventNumber { get; set; }
        /// <summary>
        /// ParamToByteArray needs both of these to hold values, because casting a null nullable to
        /// byte throws InvalidOperationException.
        /// </summary>
        public byte? PartNumber { get; set; }
        public uint? ArmDisarm { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// The reply constructor keeps only the low byte of the code given to it.
        /// </summary>
        public byte ResultCode { get; private set; }
        public CMLCmd_MOBILE_APP_ARM_DISARM_CODE(uint eventNumber, byte partNum, uint arm, string code)
        {
            EventNumber = eventNumber;
            PartNumber = partNum;
            ArmDisarm = arm;
            Code = code;
            HasParam = true;
        }

        /// <summary>
        /// Конструктор для ответа с кодом результата выполнения команды
        /// </summary>
        /// <param name="eventNumber"></param>
        /// <param name="code"></param>
        public CMLCmd_MOBILE_APP_ARM_DISARM_CODE(uint eventNumber, uint code)
        {
            EventNumber = eventNumber;
            // A reply carries no parameters; the request constructor sets HasParam.
            HasParam = false;

            ResultCode = (byte)code;
        }

        public CMLCommand CommandTag => CMLCommand.MOBILE_APP_ARM_DISARM_CODE;
        public CMLCommandType CommandType => CMLCommandType.Set;
        public CMLCommandResult CommandResult => (CMLCommandResult)ResultCode;
        public bool HasParam { get; }
        public bool HasValue => false;
        public object GetParam()
        {
            return null;
        }
        public object GetValue()
        {
            return null;
        }

        public byte[] ParamToByteArray()
        {
            List<byte> buf = new List<byte>();

            // Обязательные параметры
            buf.Add(0x01); // Part Number tag
            // A nonzero part number is written as tag, length 1, value. A zero one is written as
            // the tag followed by a single 0x00, which the reading helpers treat as an empty
            // field.
            if (PartNumber > 0)
                buf.Add(0x01); // Length
            buf.Add((byte)PartNumber);
            buf.Add(0x03); // Arm/Disarm tag
            // The arm/disarm value under tag 0x03 follows the same rule.
            if (ArmDisarm > 0)
                buf.Add(0x1);
            buf.Add((byte)ArmDisarm);
            buf.Add(0x04); // Code tag
            // ASCII gives one byte per character, so Code.Length matches the count of bytes that
            // follow.
            buf.Add((byte)Code.Length); // Code length
            buf.AddRange(Encoding.ASCII.GetBytes(Code)); // Code

            return buf.ToArray();
        }

        public byte[] ValueToByteArray()
        {
            return new byte[0];
        }

        public byte[] ToByteArray()
        {
            List<byte> list1 = new List<byte>();
            list1.AddRange(ParamToByteArray());

            // Команда под полем типа
            list1.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(list1.Count));
            // These are inserted in reverse so the front reads 00 01 FF 01 <len> <params>.
            list1.Insert(0, 0x01);
            list1.Insert(0, 0xFF);
            list1.Insert(0, 0x01);
            list1.Insert(0, 0x00);

            list1.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(list1.Count));
            list1.Insert(0, (byte)CMLCommand.MOBILE_APP_ARM_DISARM_CODE);

            // Номер события
            var numBytes = CMLByteConverter.GetBytes(EventNumber);
            list1.InsertRange(0, numBytes);
            list1.Insert(0, (byte)numBytes.Length);
            list1.Insert(0, (byte)CMLEventItem.EVENT_NUM);

            // Длина команды
            list1.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(list1.Count));
            list1.Insert(0, (byte)CMLEventTag.COMMAND);

            List<byte> list2 = new List<byte>();
            // Stuffing covers the whole frame before END is added, so END marks only the end.
            list2.AddRange(ByteStaffing.ProcessForSending(list1.ToArray()));
            list2.Add(ByteStaffing.END);

            return list2.ToArray();
        }

        public static CMLCmd_MOBILE_APP_ARM_DISARM_CODE FromByteArray(uint eventNumber, byte[] input)
        {
            int cycleControl = 0;

            uint ResultCode = 0;

            // Only the 0x03 result field is read; other fields are skipped by their length, and
            // without a 0x03 field the result is 0.
            while (cycleControl < input.Length)
            {
                switch (input[cycleControl])
                {
                    case 0x03: ResultCode = ExtractByteValue(input, ref cycleControl); break;
                    default: FailCyclePosition(input, ref cycleControl); break;
                }
            }

            return new CMLCmd_MOBILE_APP_ARM_DISARM_CODE(eventNumber, ResultCode);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendFormat("{0} [{1}] ", CommandTag, (int)CommandTag);
            if (PartNumber.HasValue)
                builder.AppendFormat("PartNumber = {0} ", PartNumber);
            if (ArmDisarm.HasValue)
                builder.AppendFormat("ArmDisarm = {0} ", ArmDisarm);
            // The code is masked as one asterisk per character.
            if (Code != null)
                builder.AppendFormat("Code = {0} ", "".PadRight(Code.Length, '*'));
            return builder.ToString();
        }

        #region Методы обработки неподдерживаемых команд, которые не обрабатываются в FromByteArray()

        /// <summary>
        /// A length of 0 returns 0 and moves index by 2; otherwise the helper returns the next byte
        /// and moves by 3, so 03 01 04 gives 4 with index 3.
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
            // Skips tag, length and data, so a length of 3 at index 0 moves to 5.
            index += arr[index + 1] == 0x00 ? 2 : arr[index + 1] + 2;
        }

        #endregion Методы обработки неподдерживаемых команд, которые не обрабатываются в FromByteArray()
    }
}
