/*
 * Builds and reads one output-control command, which carries an output number, an action, on and
 * off times and an optional token in tag-length-value form. ToByteArray takes ParamToByteArray's
 * fields and wraps them from the inside out: first a type field and parameter header, then the
 * command tag, the event number and the outer COMMAND tag. It then byte-stuffs the frame and
 * appends END. FromByteArray goes the other way, keeping only the result field and returning a
 * reply built by the two-argument constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariRo.CML.Common
{
    public struct CMLCmd_ACT_ON_OC : ICMLCommand
    {
        #region Value constants

        public const byte ACTION_PULSE = 0;
        public const byte ACTION_ON = 1;
        public const byte ACTION_OFF = 2;
        public const byte ACTION_PERIODIC = 3;

        #endregion Value constants

        private byte m_Num;
        private byte m_Action;
        private uint m_OnTime;
        private uint m_OffTime;
        /// <summary>
        /// Sent under tag 0x04 only when nonzero, so a zero token is never written.
        /// </summary>
        private byte m_Token;

        public uint EventNumber { get; set; }
        /// <summary>
        /// Holds -1 for a request and the received code for a reply; CommandResult casts it, and
        /// GetValue returns it boxed as an int.
        /// </summary>
        private int ResultCode { get; }
        /// <summary>
        /// True only for requests; the reply constructor and a default struct leave it false.
        /// </summary>
        private readonly bool _hasParam;

        #region Constructors

        public CMLCmd_ACT_ON_OC(uint eventNumber,
            byte Num,
            byte Action,
            uint OnTime,
            uint OffTime,
            byte Token)
        {
            EventNumber = eventNumber;
            _hasParam = true;

            m_Num = Num;
            m_Action = Action;
            m_OnTime = OnTime;
            m_OffTime = OffTime;
            m_Token = Token;

            // A request has no received result, so it carries -1 here.
            ResultCode = -1;
        }

        /// <summary>
        /// Output command as the queue gives it: the pulse interval is the on time, no off time
        /// and no token.
        /// </summary>
        public CMLCmd_ACT_ON_OC(uint eventNumber, byte relayNumber, byte actionType, uint pulseInterval)
            : this(eventNumber, relayNumber, actionType, pulseInterval, 0, 0)
        {
        }

        /// <summary>
        /// Конструктор для ответа с кодом результата выполнения команды
        /// </summary>
        /// <param name="eventNumber"></param>
        /// <param name="code"></param>
        public CMLCmd_ACT_ON_OC(uint eventNumber, uint code)
            : this()
        {
            // The preceding this() zeroes every field, so a reply has number, action, times and
            // token of 0.
            EventNumber = eventNumber;
            _hasParam = false;

            ResultCode = (int)code;
        }

        #endregion Constructors

        #region ICMLCommand

        public CMLCommand CommandTag => CMLCommand.ACT_ON_OC;
        public CMLCommandType CommandType => CMLCommandType.Set;
        public CMLCommandResult CommandResult => (CMLCommandResult)this.ResultCode;
        public bool HasParam => _hasParam;
        public bool HasValue => false;
        public object GetParam()
        {
            return null;
        }
        public object GetValue()
        {
            return ResultCode;
        }

        public byte[] ParamToByteArray()
        {
            // Fields go in the order number (0x00), action (0x01), on time (0x02), off time
            // (0x03), each as tag, length, data; the byte fields always have length 1.
            List<byte> buf = new List<byte>();

            // Обязательные параметры
            AddByteValue(ref buf, 0x00, m_Num);
            AddByteValue(ref buf, 0x01, m_Action);
            // The length written here comes from the size of CMLByteConverter's output, not a
            // fixed 4.
            AddUInt32Value(ref buf, 0x02, m_OnTime);
            AddUInt32Value(ref buf, 0x03, m_OffTime);

            // Необязательные параметры
            if (m_Token != 0)
                AddByteValue(ref buf, 0x04, m_Token);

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
            // Each insert at index 0 builds the frame inward-out; after this line the front reads
            // 0x01, length, parameters.
            list1.Insert(0, 0x01);
            // This adds 00 01 FF ahead of that block, giving 00 01 FF 01 <len> <params>. Each
            // length is measured before its own header is inserted, so reordering these steps
            // changes the lengths.
            InsertByteValue(ref list1, 0x00, 0xFF, 0);

            list1.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(list1.Count));
            list1.Insert(0, (byte)CMLCommand.ACT_ON_OC);

            // Номер события
            var numBytes  = CMLByteConverter.GetBytes(EventNumber);
            list1.InsertRange(0, numBytes);
            list1.Insert(0, (byte)numBytes.Length);
            // The event-number field becomes EVENT_NUM, byte count, then the converter's bytes,
            // placed ahead of the command.
            list1.Insert(0, (byte)CMLEventItem.EVENT_NUM);

            // Длина команды
            list1.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(list1.Count));
            list1.Insert(0, (byte)CMLEventTag.COMMAND);

            List<byte> list2 = new List<byte>();
            // Stuffing runs over the finished frame before END is appended, so END can appear only
            // as the terminator.
            list2.AddRange(ByteStaffing.ProcessForSending(list1.ToArray()));
            list2.Add(ByteStaffing.END);

            return list2.ToArray();
        }

        public static CMLCmd_ACT_ON_OC FromByteArray(uint eventNumber, byte[] input)
        {
            var cycleControl = 0;

            uint ResultCode = 0;
            // Each helper moves cycleControl past the field it handles; with no 0x03 field the
            // result code stays 0.
            while (cycleControl < input.Length)
            {
                switch (input[cycleControl])
                {
                    case 0x03:
                        ResultCode = ExtractByteValue(input, ref cycleControl);
                        break;
                    default:
                        FailCyclePosition(input, ref cycleControl);
                        break;
                }
            }

            return new CMLCmd_ACT_ON_OC(eventNumber, ResultCode);
        }

        #endregion ICMLCommand

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();

            // The header prints the COMMAND event tag, not CommandTag.
            buf.AppendFormat("{0} [{1}] ", CMLEventTag.COMMAND, (int)CMLEventTag.COMMAND);
            
            buf.AppendFormat("OC Num = {0} ", m_Num);

            switch (m_Action)
            {
                case ACTION_PULSE:
                    buf.AppendFormat("Action = {0} ({1}) ", "PULSE", m_Action);
                    break;
                case ACTION_ON:
                    buf.AppendFormat("Action = {0} ({1}) ", "ACTION_ON", m_Action);
                    break;
                case ACTION_OFF:
                    buf.AppendFormat("Action = {0} ({1}) ", "ACTION_OFF", m_Action);
                    break;
                case ACTION_PERIODIC:
                    buf.AppendFormat("Action = {0} ({1}) ", "ACTION_PERIODIC", m_Action);
                    break;
            }

            // Требуется только для пульса и периодических команд
            if (m_Action == ACTION_PULSE ||
                m_Action == ACTION_PERIODIC)
                buf.AppendFormat("ON Time = {0} ", m_OnTime);

            // Требуется только для периодических команд
            if (m_Action == ACTION_PERIODIC)
                buf.AppendFormat("OFF Time = {0} ", m_OffTime);

            // Необязательный параметр
            if (m_Token != 0)
                buf.AppendFormat("Token = {0} ", m_Token);

            return buf.ToString();
        }

        void AddByteValue(ref List<byte> buf, byte Tag, byte Value)
        {
            buf.Add(Tag);
            buf.Add(1);
            buf.Add(Value);
        }

        void AddUInt32Value(ref List<byte> buf, byte Tag, uint Value)
        {
            var arr = CMLByteConverter.GetBytes(Value);
            buf.Add(Tag);
            buf.AddRange(CMLLengthProcessor.ProcessLengthForSending(arr.Length));
            buf.AddRange(arr);
        }

        void InsertByteValue(ref List<byte> buf, byte Tag, byte Value, byte Pos)
        {
            // Inserting Value, then 1, then Tag at the same position leaves them in the order Tag,
            // 1, Value.
            buf.Insert(Pos, Value);
            buf.Insert(Pos, 1);
            buf.Insert(Pos, Tag);
        }

        /// <summary>
        /// Reads the field whose tag is at index. A length of 0 returns 0 and moves index by 2;
        /// otherwise it returns the byte after the length and moves by 3, so 03 01 05 at index 0
        /// yields 5 with index 3.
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

        #region Методы обработки неподдерживаемых команд, которые не обрабатываются в FromByteArray()

        internal static void FailCyclePosition(byte[] arr, ref int index)
        {
            // Skips tag, length byte and that many data bytes: 07 02 AA BB from index 0 moves to
            // 4, and a zero length moves by 2. A length byte past the end throws
            // IndexOutOfRangeException.
            index += arr[index + 1] == 0x00 ? 2 : arr[index + 1] + 2;
        }

        #endregion Методы обработки неподдерживаемых команд, которые не обрабатываются в FromByteArray()
    }
}
