/*
 * Builds and parses the EVACK packet. It carries an event number and at most one attachment: a
 * PING marker, a nested command or a setting code. FromByteArray can first undo byte stuffing,
 * then finds the body through CMLByteProcessor. It reads tag-length items, where the length takes
 * one byte, or two when the first exceeds 127, and then looks for one attachment after the
 * event-number items. ToByteArray nests the event-number item and any PING or COMMAND attachment
 * under an EVACK tag and outer length, byte-stuffs the frame and appends END. EnsureHeader and
 * EnsureAvailable guard the header and data reads, so short input raises an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariRo.CML.Common
{
    /// <summary>
    /// пакет EVACK
    /// </summary>
    public struct EVACK : ICMLPacket
    {
        /// <summary>
        /// Event number taken from the EVENT_NUM item; a parsed packet whose item loop never runs
        /// keeps zero.
        /// </summary>
        uint m_eventNum;
        /// <summary>
        /// Set only by the command constructor; parsing passes null there when the command code is
        /// not one of the four handled ones.
        /// </summary>
        ICMLCommand m_command;
        /// <summary>
        /// Which attachment follows the event number, NO_TAG when there is none; parsing can also
        /// store a byte that matches no handled tag.
        /// </summary>
        CMLEventTag m_eventTag;
        /// <summary>
        /// Holds a value only when built through the setting constructor, which FromByteArray uses
        /// for a SETTING attachment.
        /// </summary>
        CMLSetting? m_setting; 

        public uint EventNum
        {
            get
            {
                return m_eventNum;
            }
        }
        public CMLEventTag EventTag
        {
            get
            {
                return m_eventTag;
            }
        }
        public ICMLCommand Command
        {
            get
            {
                return m_command;
            }
        }
        public CMLSetting? Setting
        {
            get
            {
                return m_setting; 
            }
        }

        #region Конструкторы
        /// <summary>
        /// Every constructor assigns all four fields, as a struct constructor must; attachment
        /// fields it does not take are left null.
        /// </summary>
        public EVACK(uint eventNum, CMLEventTag eventTag, ICMLCommand command)
        {
            m_eventNum = eventNum;
            m_eventTag = eventTag;
            m_command = command;
            m_setting = null;
        }
        public EVACK(uint eventNum, CMLEventTag eventTag, CMLSetting setting)
        {
            m_eventNum = eventNum;
            m_eventTag = eventTag;
            m_command = null;
            m_setting = setting;
        }
        public EVACK(uint eventNum, CMLEventTag eventTag)
        {
            m_eventNum = eventNum;
            m_eventTag = eventTag;
            m_command = null;
            m_setting = null;
        }
        /// <summary>
        /// Plain acknowledgement with no attachment.
        /// </summary>
        public EVACK(uint eventNum)
        {
            m_eventNum = eventNum;
            m_eventTag = CMLEventTag.NO_TAG;
            m_command = null;
            m_setting = null;
        }

        #endregion


        /// <summary>
        /// Parses one EVACK frame; pass true for bMakeByteStaffing only when the bytes are still
        /// stuffed. Short or malformed input throws, and a tag other than EVENT_NUM among the
        /// leading items throws EVNACKException carrying that tag byte.
        /// </summary>
        public static EVACK FromByteArray(byte[] input, bool bMakeByteStaffing)
        {
            try
            {
                if (bMakeByteStaffing)
                    input = ByteStaffing.ProcessAfterReceive(input);


                int startIndex = -1;
                int dataLength = 0; //длина блока данных (полезных)
                // A negative startIndex means no body was found, which leads to the exception at
                // the bottom.
                CMLByteProcessor.GetDataStartAndLength(input, ref startIndex, ref dataLength);

                if (startIndex >= 0)
                {

                    int totalLength = 0;  //длина текущего блока успешно выделенных данных (включая длину тэга и длины длины данных)

                    int i = startIndex;
                    uint eventNum = 0;

                    ICMLCommand evackCommand = null;
                    CMLSetting? setting = null;

                    EnsureHeader(input, i);
                    // Replaces the length from GetDataStartAndLength with the length field after
                    // the first item's tag, and the loop runs while i is below startIndex plus
                    // that length. Example: body bytes [EVENT_NUM, 4, b0, b1, b2, b3] give
                    // dataLength 4, so the loop runs while i < startIndex + 4.
                    dataLength = input[i + 1] > 127 ? CMLLengthProcessor.ProcessLengthAfterReceive(new byte[] { input[i + 1], input[i + 2] })
                                                              : input[i + 1];

                    while (i < startIndex + dataLength)
                    {
                        EnsureAvailable(input, i, 1);
                        byte tag = input[i];
                        // totalLength, filled by ExtractBytes, is the step that moves i to the
                        // next item.
                        if (tag == (byte)CMLEventItem.EVENT_NUM)
                        {
                            //Множественное  использование eventNum будет проигнорировано
                            eventNum = BitConverter.ToUInt32(CMLByteProcessor.ExtractBytes(input, i, ref totalLength), 0);
                        }
                        else
                            throw new EVNACKException(input[i]);
                        i += totalLength;
                    }

                    //Обработка EVACK из сообщения в случае, если находим соответствующий тэг вложения
                    CMLEventTag eventTag = CMLEventTag.NO_TAG;

                    // An attachment needs at least a tag byte and a length byte left after the
                    // event-number items; otherwise the result is a plain NO_TAG acknowledgement.
                    // Any tag byte is stored, even one no case below handles, and then goes to the
                    // tag-only constructor.
                    if (i < input.Length - 1)
                    { 
                        eventTag = (CMLEventTag)input[i];
                        switch (input[i])
                        {
                            // These attachments carry nothing the packet keeps, so only the tag is
                            // recorded.
                            case (byte)CMLEventTag.ACCOUNT:
                            case (byte)CMLEventTag.PING:
                            case (byte)CMLEventTag.PANEL_EVENT:
                                break;
                            // A COMMAND attachment nests two headers: the COMMAND tag with its
                            // length, then the command code with the length of its data. Each
                            // header is 2 bytes, or 3 when its length byte exceeds 127, and the
                            // start index moves past it by that amount.
                            case (byte)CMLEventTag.COMMAND:
                                {
                                    EnsureHeader(input, i);
                                    dataLength = input[i + 1] > 127 ? CMLLengthProcessor.ProcessLengthAfterReceive(new byte[] { input[i + 1], input[i + 2] })
                                                          : input[i + 1];
                                    startIndex = i + (input[i + 1] > 127 ? 3 : 2);

                                    i = startIndex;
                                    EnsureHeader(input, i);
                                    CMLCommand cmdTag = (CMLCommand)input[i];

                                    List<byte> cmdData = new List<byte>();

                                    dataLength = input[i + 1] > 127 ? CMLLengthProcessor.ProcessLengthAfterReceive(new byte[] { input[i + 1], input[i + 2] })
                                                          : input[i + 1];
                                    startIndex = i + (input[i + 1] > 127 ? 3 : 2);
                                    i = startIndex;

                                    // All command data must lie inside the array before it is
                                    // copied.
                                    EnsureAvailable(input, startIndex, dataLength);
                                    for (int j = i; j < startIndex + dataLength; j++)
                                    {
                                        cmdData.Add(input[j]);
                                    }

                                    // Only these four command codes are decoded; any other leaves
                                    // evackCommand null. TIME is the only one decoded without the
                                    // event number.
                                    switch (cmdTag)
                                    {
                                        case CMLCommand.TIME:
                                            evackCommand = CMLCmd_TIME.FromByteArray(cmdData.ToArray());
                                            break;
                                        case CMLCommand.SC_ARM_DISARM:
                                            evackCommand = CMLCmd_SC_ARM_DISARM.FromByteArray(eventNum, cmdData.ToArray());
                                            break;
                                        case CMLCommand.MOBILE_APP_ARM_DISARM_CODE:
                                            evackCommand = CMLCmd_MOBILE_APP_ARM_DISARM_CODE.FromByteArray(eventNum, cmdData.ToArray());
                                            break;
                                        case CMLCommand.ACT_ON_OC:
                                            evackCommand = CMLCmd_ACT_ON_OC.FromByteArray(eventNum, cmdData.ToArray());
                                            break;

                                        default:
                                            break;
                                    }
                                    cmdData.Clear();
                                    cmdData = null;

                                    break;
                                }
                            // A SETTING attachment nests three headers; the byte right after the
                            // innermost header becomes the setting code, replacing the value first
                            // taken from the innermost tag byte.
                            case (byte)CMLEventTag.SETTING:
                                {
                                    EnsureHeader(input, i);
                                    dataLength = input[i + 1] > 127 ? CMLLengthProcessor.ProcessLengthAfterReceive(new byte[] { input[i + 1], input[i + 2] })
                                                          : input[i + 1];
                                    startIndex = i + (input[i + 1] > 127 ? 3 : 2);

                                    i = startIndex;

                                    EnsureHeader(input, i);
                                    CMLEventItem settingLengthTag = (CMLEventItem)input[i];

                                    dataLength = input[i + 1] > 127 ? CMLLengthProcessor.ProcessLengthAfterReceive(new byte[] { input[i + 1], input[i + 2] })
                                                          : input[i + 1];
                                    startIndex = i + (input[i + 1] > 127 ? 3 : 2);

                                    i = startIndex;

                                    EnsureHeader(input, i);
                                    setting = (CMLSetting)(int)input[i];

                                    dataLength = input[i + 1] > 127 ? CMLLengthProcessor.ProcessLengthAfterReceive(new byte[] { input[i + 1], input[i + 2] })
                                                          : input[i + 1];
                                    startIndex = i + (input[i + 1] > 127 ? 3 : 2);

                                    i = startIndex;

                                    EnsureAvailable(input, i, 1);
                                    setting = (CMLSetting)(int)input[i];

                                    break;
                                }
                            default:
                                break;
                        }
                    }


                    // SETTING is reached only through the case above, which assigns setting before
                    // it can break, so Value is present.
                    switch (eventTag)
                    {
                        case CMLEventTag.NO_TAG:
                            return new EVACK(eventNum);
                        case CMLEventTag.COMMAND:
                            return new EVACK(eventNum, eventTag, evackCommand);
                        case CMLEventTag.SETTING:
                            return new EVACK(eventNum, eventTag, setting.Value);
                        default:
                            return new EVACK(eventNum, eventTag);
                    }
                }
                else
                    throw new Exception("Не удалось восстановить команду EVACK из массива байт!");

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The event-number item comes first: its tag, its length, then the number's bytes.
        /// </summary>
        public byte[] ToByteArray()
        {

            List<byte> resultArray = new List<byte>();
            resultArray.AddRange(CMLByteConverter.GetBytes(m_eventNum));
            foreach (byte tempByte in CMLLengthProcessor.ProcessLengthForSending(resultArray.Count))
                resultArray.Insert(0, tempByte);
            resultArray.Insert(0, (byte)CMLEventItem.EVENT_NUM);
            // Only PING and COMMAND add an attachment; SETTING, ACCOUNT, PANEL_EVENT and NO_TAG
            // produce a frame with just the event number.
            switch (m_eventTag)
            {
                case CMLEventTag.PING:
                    // The PING attachment is its tag with a zero length.
                    resultArray.Add((byte)CMLEventTag.PING);
                    resultArray.Add((byte)0);
                    break;
                case CMLEventTag.COMMAND:
                    byte[] commandArray = m_command.ToByteArray();
                    resultArray.Add((byte)CMLEventTag.COMMAND);
                    resultArray.AddRange(CMLLengthProcessor.ProcessLengthForSending(commandArray.Length));
                    resultArray.AddRange(commandArray);

                    break;
                case CMLEventTag.PANEL_EVENT:
                    break;
            }
            // The outer length counts every byte built so far, so it has to be inserted after the
            // attachment is added.
            resultArray.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(resultArray.Count));
            resultArray.Insert(0, (byte)CMLEventTag.EVACK);
            List<byte> resultArray_withStaffing = new List<byte>();
            // Stuffing is applied before END is appended, so the END byte itself is not escaped.
            resultArray_withStaffing.AddRange(ByteStaffing.ProcessForSending(resultArray.ToArray()));
            resultArray_withStaffing.Add(ByteStaffing.END);
            return resultArray_withStaffing.ToArray();


        }

        /// <summary>
        /// Checks that a tag and its length field can be read at i: two bytes, or three when the
        /// length byte exceeds 127.
        /// </summary>
        private static void EnsureHeader(byte[] input, int i)
        {
            EnsureAvailable(input, i, 2);
            if (input[i + 1] > 127)
                EnsureAvailable(input, i, 3);
        }

        /// <summary>
        /// Throws unless count bytes from index lie within input. Comparing index with input.Length
        /// - count avoids the overflow index + count could hit; for a 10-byte array, index 8 with
        /// count 3 fails because 8 exceeds 7.
        /// </summary>
        private static void EnsureAvailable(byte[] input, int index, int count)
        {
            if (index < 0 || count < 0 || index > input.Length - count)
                throw new Exception("Не удалось восстановить команду EVACK из массива байт!");
        }

        /// <summary>
        /// The command text is added only when a command is present.
        /// </summary>
        public override string ToString()
        {
            if (m_command != null)
                return string.Format("EVACK number = {0}, tag = {1} [{2}], command = {3}", m_eventNum, m_eventTag, (int)m_eventTag, m_command.ToString());
            else
                return string.Format("EVACK number = {0}, tag = {1} [{2}]", m_eventNum, m_eventTag, (int)m_eventTag);
        }


       
    }

}
