/*
 * Builds and parses the EVNACK packet, which returns an event number together with one raw tag
 * byte. ToByteArray writes the event-number item and appends that byte with no length of its own.
 * It wraps both under the EVNACK tag and outer length, then byte-stuffs the frame and appends END.
 * FromByteArray reads the same layout back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariRo.CML.Common
{
    /// <summary>
    /// Пакет EVNACK
    /// </summary>
    public struct EVNACK : ICMLPacket
    {
        uint m_eventNum;
        byte m_unknownTag;

        public byte UnknownTag
        {
            get
            {
                return m_unknownTag;
            }
        }
        public uint EventNum
        {
            get
            {
                return m_eventNum;
            }
        }

        public EVNACK(uint eventNum, byte unknownTag)
        {
            m_eventNum = eventNum;
            m_unknownTag = unknownTag;
        }
        
        public byte[] ToByteArray()
        {

            List<byte> resultArray = new List<byte>();
            resultArray.AddRange(CMLByteConverter.GetBytes(m_eventNum));
            foreach (byte tempByte in CMLLengthProcessor.ProcessLengthForSending(resultArray.Count))
                resultArray.Insert(0, tempByte);
            resultArray.Insert(0, (byte)CMLEventItem.EVENT_NUM);

            // The tag byte goes in bare, without a length, so FromByteArray reads it as the single
            // byte after the event-number item.
            resultArray.Add(m_unknownTag); 

            resultArray.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(resultArray.Count));
            resultArray.Insert(0, (byte)CMLEventTag.EVNACK);

            List<byte> resultArray_withStaffing = new List<byte>();
                    resultArray_withStaffing.AddRange(ByteStaffing.ProcessForSending(resultArray.ToArray()));
            resultArray_withStaffing.Add(ByteStaffing.END);
            return resultArray_withStaffing.ToArray(); 
        }

        public override string ToString()
        {
            return string.Format("EVNACK Event number = {0} Unknown tag = {1} [{1:X2}]", m_eventNum, m_unknownTag);
            
        }

        public static EVNACK FromByteArray(byte[] input, bool bMakeByteStaffing)
        {
            try
            {
                if (bMakeByteStaffing)
                    input = ByteStaffing.ProcessAfterReceive(input);

                int startIndex = -1;
                int totalLength = 0;

                CMLByteProcessor.GetDataStartAndLength(input, ref startIndex, ref totalLength);

                int currentLength = 0; 
                uint eventNum = 0; 

                // The body must start with an EVENT_NUM item; anything else falls through to the
                // exception.
                if(startIndex >= 0 && startIndex < input.Length && input[startIndex] == (byte)CMLEventItem.EVENT_NUM && eventNum == 0)
                {
                    eventNum = BitConverter.ToUInt32(CMLByteProcessor.ExtractBytes(input, startIndex, ref currentLength), 0);
                    // currentLength, filled by ExtractBytes, steps past the whole event-number
                    // item to the tag byte.
                    startIndex += currentLength;
                    if (startIndex >= 0 && startIndex < input.Length)
                        return new EVNACK(eventNum, input[startIndex]);
                }

                // Also reached when the body ends right after the event number, leaving no tag
                // byte.
                throw new Exception("Не удалось восстановить EVNACK из массива байт");
            }
            catch
            {
                throw;
            }
        }
    }
}
