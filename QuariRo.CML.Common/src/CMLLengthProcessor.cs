/*
 * Encodes and decodes field length prefixes. Lengths up to 127 take one byte. Lengths up to 32767
 * take two bytes, with bit 7 of the first byte set.
 */
using System;

namespace QuariRo.CML.Common
{
    public static class CMLLengthProcessor
    {
        public static byte[] ProcessLengthForSending(int length)
        {
            if(length > Int16.MaxValue)
            {
                throw new ArgumentOutOfRangeException("Длина массива данных", "Длина массива данных не должна превышать 32767!");
            }
            if(length > 127)
            {
                byte LowerByte, HighestByte;
                // The two-byte form is first = (length & 0x7F) | 0x80 and second = length >> 7.
                // For example, 300 gives 0xAC, 0x02, and 32767 gives 0xFF, 0xFF.
                HighestByte = (byte)(length / 256);
                LowerByte = (byte)(length - (HighestByte * 256));
                HighestByte = (byte)((HighestByte << 1) + ((LowerByte >> 7 == 1) ? 1 : 0));
                LowerByte = (byte)(LowerByte | 128);
                return new byte[2] { LowerByte, HighestByte };
            }
            return new byte[1] { (byte)length };
        }

        public static int ProcessLengthAfterReceive(byte[] length)
        {
            // Two bytes decode as (b0 & 127) + b1*128, so 0xAC, 0x02 gives 44 + 256 = 300. Any
            // other nonempty array returns its first byte.
            if(length.Length == 0)
            {
                return -1; // ошибка
            }
            else if(length.Length == 2)
            {
                // длина = (byte1 and 127) + byte2*128
                return ((length[0] & 127) + (length[1] * 128));
            }
            return length[0];
        }
    }
}
