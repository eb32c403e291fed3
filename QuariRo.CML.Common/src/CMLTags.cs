/*
 * Defines two packet types, a panel event and a command, that can be both sent and parsed. Each is
 * serialised as a tag byte, a length prefix and a run of tag-length-value items, then passed
 * through ByteStaffing and closed with ByteStaffing.END. FromByteArray optionally undoes the
 * stuffing, uses CMLByteProcessor to locate the data and each item, and rebuilds the struct. An
 * unknown item tag raises EVNACKException with the event number read so far. Numbers are written
 * in CMLByteConverter's trimmed form and read back from four-byte padded buffers.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QuariRo.CML.Common
{
    /// <summary>
    /// Both constructors throw when TYPE is above 255, and they clamp PART and ZONEUSER.
    /// </summary>
    public struct PANEL_EVENT : ICMLPacket
    {
        private UInt32 m_eventNum;
        private UInt32 m_TYPE; // 0 - 255
        private UInt32 m_CODE;
        private UInt32 m_PART;
        private UInt32 m_OBJECTNUM;
        private UInt32 m_ZONEUSER;
        cml_time m_eventTime;

        public UInt32 OBJECTNUM
        {
            get { return m_OBJECTNUM; }
        }
        public UInt32 ZONEUSER
        {
            get { return m_ZONEUSER; }
        }
        public UInt32 PART
        {
            get { return m_PART; }
        }
        public UInt32 CODE
        {
            get { return m_CODE; }
        }
        public UInt32 TYPE
        {
            get { return m_TYPE;}
        }
        public UInt32 EventNum
        {
            get { return m_eventNum; }
        }
        public cml_time EventTime
        {
            get { return m_eventTime; }
        }

        /// <summary>
        /// FromByteArray uses this constructor, so a CODE above 65535 from the wire becomes 3000
        /// instead of failing. PART above 153 and ZONEUSER above 2457 are clamped to those limits.
        /// </summary>
        public PANEL_EVENT(UInt32 eventNum, UInt32 type, UInt32 code, UInt32 part, UInt32 zoneUser, UInt32 objectnum, cml_time eventTime)
        {
            m_eventNum = eventNum;
            m_eventTime = eventTime;
            if(type > 255)
            {
                throw new Exception("Тип устройства должен быть в диапазоне 0..255.");
            }
            m_TYPE = type;
            if(code > 65535)
            {
                code = 3000;
            }
            m_CODE = code;
            if(part > 153)
            {
                part = 153;
            }
            m_PART = part;
            if(zoneUser > 2457)
            {
                zoneUser = 2457;
            }
            m_ZONEUSER = zoneUser;
            m_OBJECTNUM = objectnum;
        }

        /// <summary>
        /// Unlike the seven-argument form, a CODE above 65535 throws here. OBJECTNUM is 0, so
        /// ToByteArray leaves out the 0x0D item.
        /// </summary>
        public PANEL_EVENT(UInt32 eventNum, UInt32 type, UInt32 code, UInt32 part, UInt32 zoneUser, cml_time eventTime)
        {
            m_eventNum = eventNum;
            m_eventTime = eventTime;
            if(type > 255)
            {
                throw new Exception("Тип устройства должен быть в диапазоне 0..255!");
            }
            m_TYPE = type;
            if(code > 65535)
            {
                throw new Exception("Код события должен быть в диапазоне 0..65535!");
            }
            m_CODE = code;
            if(part > 153)
            {
                part = 153;
            }
            m_PART = part;
            if(zoneUser > 2457)
            {
                zoneUser = 2457;
            }
            m_ZONEUSER = zoneUser;
            m_OBJECTNUM = 0;
        }

        public byte[] ToByteArray()
        {
            // The event-number item is built by prepending its length and then its tag to the
            // value, so it comes first as {0x01, len, bytes}. The later items are appended after
            // it.
            List<byte> res = new List<byte>();
            byte[] num = CMLByteConverter.GetBytes(m_eventNum);
            res.AddRange(num);
            res.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(num.Length));
            res.Insert(0, (byte)CMLEventItem.EVENT_NUM); // номер события

            num = CMLByteConverter.GetBytes(m_TYPE);
            res.Add(0x08); // TYPE
            res.AddRange(CMLLengthProcessor.ProcessLengthForSending(num.Length));
            res.AddRange(num);

            // For example, CODE 0x1234 is written as {0x09, 0x02, 0x34, 0x12}.
            num = CMLByteConverter.GetBytes(m_CODE);
            res.Add(0x09); // CODE
            res.AddRange(CMLLengthProcessor.ProcessLengthForSending(num.Length));
            res.AddRange(num);

            num = CMLByteConverter.GetBytes(m_PART);
            res.Add(0x0A); // PART
            res.AddRange(CMLLengthProcessor.ProcessLengthForSending(num.Length));
            res.AddRange(num);

            num = CMLByteConverter.GetBytes(m_ZONEUSER);
            res.Add(0x0B); // ZONEUSER
            res.AddRange(CMLLengthProcessor.ProcessLengthForSending(num.Length));
            res.AddRange(num);

            // The time is written under 0x0C. FromByteArray also accepts 0x02 for the time.
            num = m_eventTime.ToByteArray();
            res.Add(0x0C); // время события
            res.AddRange(CMLLengthProcessor.ProcessLengthForSending(num.Length));
            res.AddRange(num);

            // An OBJECTNUM of 0 is omitted, and FromByteArray turns a missing item back into 0.
            if(m_OBJECTNUM > 0)
            {
                num = CMLByteConverter.GetBytes(m_OBJECTNUM);
                res.Add(0x0D); // OBJECTNUM
                res.AddRange(CMLLengthProcessor.ProcessLengthForSending(num.Length));
                res.AddRange(num);
            }

            // The outer length counts every item and is added before the tag and before stuffing.
            res.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(res.Count));
            res.Insert(0, (byte) CMLEventTag.PANEL_EVENT);
            List<byte> msg = new List<byte>();
            msg.AddRange(ByteStaffing.ProcessForSending(res.ToArray()));
            msg.Add(ByteStaffing.END);
            return msg.ToArray();
        }

        public static PANEL_EVENT FromByteArray(byte[] input, bool bMakeByteStaffing)
        {
            if(bMakeByteStaffing)
            {
                input = ByteStaffing.ProcessAfterReceive(input);
            }
            // GetDataStartAndLength throws when the packet is too short or its declared length is
            // too long; otherwise it sets dataStart to 2 or 3. input[0] is not read here, so the
            // packet type must be chosen before this call.
            int dataStart = -1, dataLength = 0;
            CMLByteProcessor.GetDataStartAndLength(input, ref dataStart, ref dataLength);
            if (dataStart >= 0)
            {
                UInt32 eventnum = 0;
                UInt32 type = 0;
                UInt32 code = 0;
                UInt32 part = 0;
                UInt32 objectnum = 0;
                UInt32 zoneUser = 0;
                // If no time item is present, the event gets the time of parsing.
                cml_time eventTime = cml_time.FromDateTime(DateTime.Now, false);
                // Each pass reads the tag at i. ExtractBytes sets dataOffset to the header size
                // plus the value length, so i lands on the next tag. A repeated tag overwrites the
                // earlier value.
                for (int i = dataStart, dataOffset = 0; i < dataStart + dataLength; i += dataOffset)
                {
                    switch (input[i])
                    {
                        case (byte)CMLEventItem.EVENT_NUM: // номер события
                            // Only the first four bytes of the padded buffer are read into the
                            // uint.
                            eventnum = BitConverter.ToUInt32(CMLByteProcessor.ExtractBytes(input, i, ref dataOffset), 0);
                            break;
                        case 0x02: // время события
                            eventTime = cml_time.FromByteArray(CMLByteProcessor.ExtractBytes(input, i, ref dataOffset));
                            break;
                        case 0x08: // TYPE
                            type = BitConverter.ToUInt32(CMLByteProcessor.ExtractBytes(input, i, ref dataOffset), 0);
                            break;
                        case 0x09: // CODE
                            code = BitConverter.ToUInt32(CMLByteProcessor.ExtractBytes(input, i, ref dataOffset), 0);
                            break;
                        case 0x0A: // PART
                            part = BitConverter.ToUInt32(CMLByteProcessor.ExtractBytes(input, i, ref dataOffset), 0);
                            break;
                        case 0x0B: // ZONEUSER
                            zoneUser = BitConverter.ToUInt32(CMLByteProcessor.ExtractBytes(input, i, ref dataOffset), 0);
                            break;
                        case 0x0C: // время события
                            eventTime = cml_time.FromByteArray(CMLByteProcessor.ExtractBytes(input, i, ref dataOffset));
                            break;
                        case 0x0D: // OBJECTNUM
                            objectnum = BitConverter.ToUInt32(CMLByteProcessor.ExtractBytes(input, i, ref dataOffset), 0);
                            break;
                        default:
                            // An unknown tag ends parsing. eventnum is still 0 here if the
                            // event-number item has not been read yet.
                            throw new EVNACKException(eventnum, input[i]);
                    }
                }
                try
                {
                    return new PANEL_EVENT(eventnum, type, code, part, zoneUser, objectnum, eventTime);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                throw new Exception("Не удалось восстановить сообщение EVNACK, т.к. не найден тэг номера события!");
            }

        }

        public override string ToString()
        {
            // The OBJECTNUM form puts OBJECT before TIME by using placeholder {6} before {5}.
            // CODE, PART and ZONEUSER print as hex, so PART 3 shows as 03 and ZONEUSER 10 as 00A.
            if (m_OBJECTNUM > 0)
            {
                return string.Format("PANEL_EVENT number = {0} TYPE = {1} CODE = {2} PART = {3} ZU = {4} OBJECT = {6} TIME = {5}", m_eventNum, m_TYPE, m_CODE.ToString("X4"), m_PART.ToString("X2"), m_ZONEUSER.ToString("X3"), m_eventTime.ToDateTime(), m_OBJECTNUM.ToString());
            }
            return string.Format("PANEL_EVENT Event number = {0} TYPE = {1} CODE = {2} PART = {3} ZU = {4} TIME = {5}", m_eventNum, m_TYPE, m_CODE.ToString("X4"), m_PART.ToString("X2"), m_ZONEUSER.ToString("X3"), m_eventTime.ToDateTime());
        }
    }

    // команда
    /*
     * 
        15 -- 0x0F
             1 
             x
             2   
             x
             <команда из табл. 4>
     * 
     */
    public struct COMMAND : ICMLPacket
    {
        /// <summary>
        /// After FromByteArray, m_command is null when the command tag has no parser. ToString and
        /// ToByteArray dereference it, so both need a non-null command.
        /// </summary>
        private UInt32          m_eventNum;
        private cml_time        m_eventTime;
        private ICMLCommand     m_command;

        public ICMLCommand Command
        {
            get { return m_command; }
        }
        public UInt32 EventNum
        {
            get { return m_eventNum; }
        }
        public cml_time EventTime
        {
            get { return m_eventTime; }
        }

        public COMMAND(UInt32 eventNum, cml_time eventTime, ICMLCommand command)
        {
            m_eventNum = eventNum;
            m_eventTime = eventTime;
            m_command = command;
        }

        public static COMMAND FromByteArray(byte[] input, bool bMakeByteStaffing)
        {
            if(bMakeByteStaffing)
            {
               input = ByteStaffing.ProcessAfterReceive(input);
            }
            int dataStart = -1, dataLength = 0;
            CMLByteProcessor.GetDataStartAndLength(input, ref dataStart, ref dataLength);
            if (dataStart >= 0)
            {
                UInt32 eventNum = 0;
                cml_time eventTime = cml_time.FromDateTime(DateTime.Now, false);
                ICMLCommand command = null;
                // Items are read in order: the event number, then the time under 0x02. The first
                // other nonzero tag is taken as the command tag and ends the loop.
                for (int i = dataStart, dataOffset = 0; i < dataStart + dataLength; i += dataOffset)
                {
                    // Only the first nonzero event number is kept. Once it is set, a further 0x01
                    // tag goes to the command branch and parses as STARTREPORT.
                    if (input[i] == (byte)CMLEventItem.EVENT_NUM && eventNum == 0)
                    {
                        eventNum = BitConverter.ToUInt32(CMLByteProcessor.ExtractBytes(input, i, ref dataOffset), 0);
                    }
                    else if (input[i] == 0x02)
                    {
                        eventTime = cml_time.FromByteArray(CMLByteProcessor.ExtractBytes(input, i, ref dataOffset));
                    }
                    else if (input[i] > 0 && eventNum >= 0)
                    {
                        // Every nonzero tag except the event number and time reaches this branch;
                        // a tag of 0 goes to the exception below. Enum.Parse on the decimal string
                        // returns a CMLCommand for any number, named or not.
                        CMLCommand cmd = (CMLCommand)Enum.Parse(typeof(CMLCommand), input[i].ToString());
                        if (i + 1 >= input.Length)
                        {
                            throw new ArgumentOutOfRangeException("input", "Длина массива данных недостаточна для команды!");
                        }
                        List<byte> cmdArr = new List<byte>();
                        // The command body is every byte from after the command's length header to
                        // the end of the packet data. For example, {0x14, 0x03, 0x00, 0x01, 0xFF}
                        // passes {0x00, 0x01, 0xFF} to the PING parser.
                        for (int cmdInd = (i + (input[i+1] > 127 ? 3 : 2)); cmdInd < (dataStart + dataLength); ++cmdInd)
                        {
                            cmdArr.Add(input[cmdInd]);
                        }
                        switch (cmd)
                        {
                            case CMLCommand.TIME:
                                command = CMLCmd_TIME.FromByteArray(cmdArr.ToArray());
                                break;
                            case CMLCommand.PING:
                                command = CMLCmd_PING.FromByteArray(cmdArr.ToArray());
                                break;
                            default:
                                break;
                        }
                        cmdArr.Clear();
                        cmdArr = null;
                        // Setting i to the end of the data exits the loop, because the step that
                        // follows adds a non-negative dataOffset.
                        i = dataStart + dataLength; // конец данных
                    }
                    else
                    {
                        throw new EVNACKException(eventNum, input[i]);
                    }
                }
                // A packet with no event-number item, or with event number 0, is rejected.
                if (eventNum > 0)
                {
                    try
                    {
                        return new COMMAND(eventNum, eventTime, command);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    throw new Exception("Не удалось восстановить команду COMMAND, т.к. не обнаружен номер события!");
                }
            }
            else
            {
                throw new Exception("Не удалось восстановить команду COMMAND из массива байт!");
            }
        }

        public byte[] ToByteArray()
        {
            // payload holds the outer items. cmdPayload collects the command's subfields so that
            // their total length can be written before them.
            List<byte> payload = new List<byte>();
            List<byte> cmdPayload = new List<byte>();

            byte[] fieldBytes = CMLByteConverter.GetBytes(m_eventNum);
            payload.Add((byte)CMLEventItem.EVENT_NUM); // номер события
            payload.AddRange(CMLLengthProcessor.ProcessLengthForSending(fieldBytes.Length));
            payload.AddRange(fieldBytes);
            fieldBytes = m_eventTime.ToByteArray();
            payload.Add(0x02); // время события
            payload.AddRange(CMLLengthProcessor.ProcessLengthForSending(fieldBytes.Length));
            payload.AddRange(fieldBytes);
            // The command tag is a byte, so its trimmed form is always exactly one byte. It has no
            // length of its own; the length of the subfield block follows it.
            fieldBytes = CMLByteConverter.GetBytes((byte)m_command.CommandTag);
            payload.AddRange(fieldBytes);
            // Each subfield is written as tag, length, bytes: 0x00 for type, 0x01 parameter, 0x02
            // value, 0x03 result. NoCommandType and NoResult leave their subfield out, while Get
            // still writes {0x00, 0x01, 0x00}.
            if (m_command.CommandType != CMLCommandType.NoCommandType)
            {
                fieldBytes = CMLByteConverter.GetBytes((byte)m_command.CommandType);
                cmdPayload.Add(0x00); // тип команды
                cmdPayload.AddRange(CMLLengthProcessor.ProcessLengthForSending(fieldBytes.Length));
                cmdPayload.AddRange(fieldBytes);
            }
            if (m_command.HasParam)
            {
                fieldBytes = m_command.ParamToByteArray();
                cmdPayload.Add(0x01); // параметр
                cmdPayload.AddRange(CMLLengthProcessor.ProcessLengthForSending(fieldBytes.Length));
                cmdPayload.AddRange(fieldBytes);
            }
            if (m_command.HasValue)
            {
                fieldBytes = m_command.ValueToByteArray();
                cmdPayload.Add(0x02); // значение
                cmdPayload.AddRange(CMLLengthProcessor.ProcessLengthForSending(fieldBytes.Length));
                cmdPayload.AddRange(fieldBytes);
            }
            if (m_command.CommandResult != CMLCommandResult.NoResult)
            {
                // A result is always one byte, so its length 0x01 is written directly.
                cmdPayload.Add(0x03); // результат
                cmdPayload.Add(0x01);
                cmdPayload.Add((byte)m_command.CommandResult);
            }
            // For example, a Get PING with nothing else yields 0x14, 0x03, 0x00, 0x01, 0x00, which
            // is the body layout FromByteArray hands to the command parser.
            payload.AddRange(CMLLengthProcessor.ProcessLengthForSending(cmdPayload.Count));
            payload.AddRange(cmdPayload.ToArray());
            cmdPayload.Clear();
            cmdPayload = null;
            // The outer length covers the event number, time, tag and command block. It is
            // inserted before the COMMAND tag 0x0F and before stuffing.
            payload.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(payload.Count));
            payload.Insert(0, (byte)CMLEventTag.COMMAND);

            List<byte> msg = new List<byte>();
            msg.AddRange(ByteStaffing.ProcessForSending(payload.ToArray()));
            msg.Add(ByteStaffing.END);
            return msg.ToArray();
        }

        public override string ToString()
        {
            return string.Format("COMMAND number = {0} time = {1} Command: {2}", m_eventNum, m_eventTime.ToDateTime(), m_command.ToString());
        }
    }
}
