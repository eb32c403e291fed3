/*
 * Builds and parses the PING packet, which carries only an event number. ToByteArray writes the
 * event-number item under a PING tag and outer length, then byte-stuffs the frame and appends END.
 * FromByteArray reads the number back by scanning for the event-number tag byte rather than
 * walking the headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariRo.CML.Common
{
    /// <summary>
    /// пакет от панели с номером события
    /// </summary>
    public struct PING : ICMLPacket
    {
        uint m_eventNum;

        public uint EventNum
        {
            get { return m_eventNum; }
        }

        public PING(uint eventNum)
        {
            m_eventNum = eventNum;
        }

        /// <summary>
        /// Finds the first 0x01 byte as the event-number tag and skips the length after it. A
        /// length byte above 127 means a two-byte length, so the skip is 3 instead of 2. It then
        /// reads as many bytes as that length gives (at most four), and zero-pads short data.
        /// </summary>
        public static PING FromByteArray(byte[] input, bool bMakeByteStaffing)
        {
            try
            {
                if (bMakeByteStaffing)
                {
                    input = ByteStaffing.ProcessAfterReceive(input); 
                }

                int index = -1;
                // The first 0x01 byte in the input is taken, wherever it occurs; the IndexOf call
                // returns that same first position.
                foreach (byte item in input)
                {
                    if (item == (byte)'\x01')
                    {
                        index = Array.IndexOf(input, item);
                        break;
                    }
                }

                // A 0x01 in the last position leaves no length byte after it, so it counts as not
                // found.
                if (index >= 0 && index + 1 < input.Length)
                    index += input[index+1] > 127 ? 3 : 2;
                else
                    index = -1;

                if (index >= 0)
                {
                    byte[] tempArray = new byte[4]; 
                    // The copy stops at the end of input, after four bytes, or after as many bytes
                    // as input[index - 1] holds. Example: [0x01, 0x02, 0x10, 0x27] copies 0x10 and
                    // 0x27 and leaves the two upper bytes zero.
                    for (int i = index; i < input.Length && i - index < tempArray.Length && i - index < input[index - 1]; i++)
                    {
                        tempArray[i - index] = input[i];                    
                    }
                    
                    return new PING(BitConverter.ToUInt32(tempArray, 0));
                }
                else
                    throw new Exception("Не найден тэг номера события!");
            }
            catch
            {
                throw;
            }
        }

        public byte[] ToByteArray()
        {
            List<byte> resultArray = new List<byte>();
            byte[] temp = CMLByteConverter.GetBytes(m_eventNum);
            resultArray.AddRange(temp);
            // The inner length field counts only the number's bytes.
            foreach(byte tempByte in CMLLengthProcessor.ProcessLengthForSending(temp.Length))
                resultArray.Insert(0, tempByte);
            resultArray.Insert(0, (byte)CMLEventItem.EVENT_NUM);

            // The outer length covers the whole event-number item, tag and length included.
            resultArray.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(resultArray.Count));
            resultArray.Insert(0, (byte)CMLEventTag.PING);

            List<byte> resultArray_withStaffing = new List<byte>();
            resultArray_withStaffing.AddRange(ByteStaffing.ProcessForSending(resultArray.ToArray()));
            resultArray_withStaffing.Add(ByteStaffing.END);

            return resultArray_withStaffing.ToArray();
        }

        public override string ToString()
        {
            return string.Format("PING, Event number = {0}", m_eventNum); 
        }
    }
}
