/*
 * Represents a time as whole seconds since 1970-01-01 plus an optional millisecond part, and
 * converts it to and from DateTime and a byte form. The byte form is four seconds bytes, followed
 * by millisecond bytes only when the millisecond part is non-zero. FromByteArray tells the two
 * forms apart by length.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QuariRo.CML.Common
{
    /// <summary>
    /// время в формате CML
    /// </summary>
    public class cml_time
    {
        /// <summary>
        /// Seconds from 1970-01-01 00:00:00, worked out with no time-zone conversion.
        /// </summary>
        uint m_seconds;
        ushort m_milliseconds;

        public ushort Milliseconds 
        {
            get
            {
                return m_milliseconds;
            }
        }
        public uint Seconds
        {
            get
            {
                return m_seconds;
            }
        }

        public cml_time(uint seconds)
        {
            m_milliseconds = 0;
            m_seconds = seconds;
        }
        public cml_time(uint seconds, ushort milliseconds)
        {
            m_milliseconds = milliseconds;
            m_seconds = seconds;
        }

        /// <summary>
        /// Создание cml_time из DateTime
        /// </summary>
        public static cml_time FromDateTime(DateTime input, bool useMilliseconds)
        {
            // Earlier times are clamped to the start date, so the difference is never negative
            // before the cast to uint, which drops any fraction. Example: 1970-01-01 00:01:30.250
            // gives 90 seconds, and 250 milliseconds when useMilliseconds is true.
            DateTime startDate = DateTime.Parse("1970-01-01 00:00:00.000");
            
            if (input < startDate)
                input = startDate;

            if (useMilliseconds)
                return new cml_time((uint)(input - startDate).TotalSeconds, (ushort)input.Millisecond);
            else
                return new cml_time((uint)(input - startDate).TotalSeconds);

        }
        /// <summary>
        /// Создание cml_time из DateTime без миллисекунд
        /// </summary>
        public static cml_time FromDateTime(DateTime input)
        {
            // Same clamping and truncation as the overload above, with milliseconds left at zero.
            DateTime startDate = DateTime.Parse("1970-01-01 00:00:00.000");

            if (input < startDate)
                input = startDate;

            return new cml_time((uint)(input - startDate).TotalSeconds);

        }

        /// <summary>
        /// Создание cml_time из массива байтов
        /// </summary>
        public static cml_time FromByteArray(byte[] input)
        {
            byte[] secondsArray = new byte[4];
            byte[] millisArray = new byte[4];

            for (int i = 0; i < 4; i++)
            {
                if (i < input.Length)
                    secondsArray[i] = input[i];
            }

            // Four bytes or fewer mean seconds only; shorter input leaves the high bytes zero.
            if (input.Length <= 4)
            {
                return new cml_time(BitConverter.ToUInt32(secondsArray, 0));
            }
            else
            {
                // Bytes from offset 4 hold the milliseconds, and ToUInt16 reads only the first two
                // of them. Example: a 6-byte input takes seconds from bytes 0-3 and milliseconds
                // from bytes 4-5.
                for (int i = 4; i < input.Length && i - 4 < millisArray.Length; i++)
                {
                    millisArray[i - 4] = input[i];
                }
                return new cml_time(BitConverter.ToUInt32(secondsArray, 0), BitConverter.ToUInt16(millisArray, 0));
            }
        }
        /// <summary>
        /// Преобразование в массив байтов
        /// </summary>
        public byte[] ToByteArray()
        {
            List<byte> resultList = new List<byte>();
            // Zero milliseconds are left out, giving the four-byte form that FromByteArray reads
            // as seconds only.
            if (m_milliseconds > 0)
            {
                // Copying into a fixed four-byte array keeps the milliseconds at offset 4, where
                // FromByteArray looks for them.
                byte[] secondsArray = new byte[4];
                int i = 0;
                foreach (byte b in CMLByteConverter.GetBytes(m_seconds))
                { 
                    secondsArray[i++] = b;                
                }

                resultList.AddRange(secondsArray);
                resultList.AddRange(CMLByteConverter.GetBytes(m_milliseconds));
            }
            else
            {
                resultList.AddRange(CMLByteConverter.GetBytes(m_seconds));
            }

            return resultList.ToArray();
        }

        public DateTime ToDateTime()
        {
            // Milliseconds are not added, so the result has whole-second precision.
            DateTime startDate = DateTime.Parse("1970-01-01 00:00:00.000");
            startDate = startDate.AddSeconds(m_seconds);

            return startDate;
        }
    }
}
