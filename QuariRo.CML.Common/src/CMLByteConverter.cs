/*
 * Turns primitive values into the shortest byte form used in wire fields. Each overload takes the
 * output of BitConverter.GetBytes, drops the trailing zero bytes and always keeps at least one
 * byte. On a little-endian machine the trailing bytes are the high-order ones, so the result is
 * the value in little-endian order without its leading zeros. Field writers put this result after
 * a length prefix. Readers such as CMLByteProcessor.ExtractBytes pad it back with zeros before
 * BitConverter reads it.
 */
using System;

namespace QuariRo.CML.Common
{
    public static class CMLByteConverter
    {
        #region Моя версия
        /// <summary>
        /// BitConverter gives a single byte for a Boolean, so the result is {1} for true and {0}
        /// for false.
        /// </summary>
        public static byte[] GetBytes(Boolean value)
        {
            byte[] bArr = BitConverter.GetBytes(value);
            // Scans from the last byte downward to the highest index that holds a nonzero byte.
            // The index ends at -1 only when every byte is zero.
            int nonZeroByteInd = bArr.Length - 1;
            for (; nonZeroByteInd >= 0; nonZeroByteInd--)
            {
                if (bArr[nonZeroByteInd] != 0)
                    break;
            }
            // An all-zero value still yields one byte, so a field written from it never has length
            // 0.
            if (nonZeroByteInd == -1)
            {
                return new byte[] { 0 };
            }
            // Copies indices 0..nonZeroByteInd, which is the low part of the array, and leaves any
            // zero bytes below the last nonzero one in place.
            byte[] res = new byte[nonZeroByteInd + 1];
            for(int ind = nonZeroByteInd; ind >= 0; --ind)
            {
                res[ind] = bArr[ind];
            }

            return res;
        }

        /// <summary>
        /// 'A' gives {0x41, 0x00} from BitConverter and returns {0x41}. A char above 0xFF keeps
        /// both bytes.
        /// </summary>
        public static byte[] GetBytes(char value)
        {
            byte[] bArr = BitConverter.GetBytes(value);
            int nonZeroByteInd = bArr.Length - 1;
            for (; nonZeroByteInd >= 0; nonZeroByteInd--)
            {
                if (bArr[nonZeroByteInd] != 0)
                    break;
            }
            if (nonZeroByteInd == -1)
            {
                return new byte[] { 0 };
            }
            byte[] res = new byte[nonZeroByteInd + 1];
            for (int ind = nonZeroByteInd; ind >= 0; --ind)
            {
                res[ind] = bArr[ind];
            }

            return res;
        }

        /// <summary>
        /// Only trailing zeros of the eight bytes are removed. For 1.0 the exponent sits in the
        /// last byte, so it stays eight bytes long. 0.0 becomes {0}, and -0.0 keeps all eight bytes
        /// because its last byte is 0x80.
        /// </summary>
        public static byte[] GetBytes(double value)
        {
            byte[] bArr = BitConverter.GetBytes(value);
            int nonZeroByteInd = bArr.Length - 1;
            for (; nonZeroByteInd >= 0; nonZeroByteInd--)
            {
                if (bArr[nonZeroByteInd] != 0)
                    break;
            }
            if (nonZeroByteInd == -1)
            {
                return new byte[] { 0 };
            }
            byte[] res = new byte[nonZeroByteInd + 1];
            for (int ind = nonZeroByteInd; ind >= 0; --ind)
            {
                res[ind] = bArr[ind];
            }

            return res;
        }

        /// <summary>
        /// 1.0f gives {0x00, 0x00, 0x80, 0x3F} and is returned unchanged, because leading zeros
        /// stay and only trailing ones go.
        /// </summary>
        public static byte[] GetBytes(float value)
        {
            byte[] bArr = BitConverter.GetBytes(value);
            int nonZeroByteInd = bArr.Length - 1;
            for (; nonZeroByteInd >= 0; nonZeroByteInd--)
            {
                if (bArr[nonZeroByteInd] != 0)
                    break;
            }
            if (nonZeroByteInd == -1)
            {
                return new byte[] { 0 };
            }
            byte[] res = new byte[nonZeroByteInd + 1];
            for (int ind = nonZeroByteInd; ind >= 0; --ind)
            {
                res[ind] = bArr[ind];
            }

            return res;
        }

        /// <summary>
        /// 300 gives {0x2C, 0x01, 0x00, 0x00} and returns {0x2C, 0x01}. Any negative int keeps all
        /// four bytes, because its top byte holds the sign bit.
        /// </summary>
        public static byte[] GetBytes(int value)
        {
            byte[] bArr = BitConverter.GetBytes(value);
            int nonZeroByteInd = bArr.Length - 1;
            for (; nonZeroByteInd >= 0; nonZeroByteInd--)
            {
                if (bArr[nonZeroByteInd] != 0)
                    break;
            }
            if (nonZeroByteInd == -1)
            {
                return new byte[] { 0 };
            }
            byte[] res = new byte[nonZeroByteInd + 1];
            for (int ind = nonZeroByteInd; ind >= 0; --ind)
            {
                res[ind] = bArr[ind];
            }

            return res;
        }

        /// <summary>
        /// 1L returns {0x01}. Any negative long keeps all eight bytes, because its top byte holds
        /// the sign bit.
        /// </summary>
        public static byte[] GetBytes(long value)
        {
            byte[] bArr = BitConverter.GetBytes(value);
            int nonZeroByteInd = bArr.Length - 1;
            for (; nonZeroByteInd >= 0; nonZeroByteInd--)
            {
                if (bArr[nonZeroByteInd] != 0)
                    break;
            }
            if (nonZeroByteInd == -1)
            {
                return new byte[] { 0 };
            }
            byte[] res = new byte[nonZeroByteInd + 1];
            for (int ind = nonZeroByteInd; ind >= 0; --ind)
            {
                res[ind] = bArr[ind];
            }

            return res;
        }

        /// <summary>
        /// 256 gives {0x00, 0x01}: the low zero byte stays and only the trailing zero is cut.
        /// </summary>
        public static byte[] GetBytes(short value)
        {
            byte[] bArr = BitConverter.GetBytes(value);
            int nonZeroByteInd = bArr.Length - 1;
            for (; nonZeroByteInd >= 0; nonZeroByteInd--)
            {
                if (bArr[nonZeroByteInd] != 0)
                    break;
            }
            if (nonZeroByteInd == -1)
            {
                return new byte[] { 0 };
            }
            byte[] res = new byte[nonZeroByteInd + 1];
            for (int ind = nonZeroByteInd; ind >= 0; --ind)
            {
                res[ind] = bArr[ind];
            }

            return res;
        }

        /// <summary>
        /// This is the overload used for event numbers and PANEL_EVENT fields. 0 returns {0}, and
        /// 0x01000000 keeps all four bytes {0x00, 0x00, 0x00, 0x01}.
        /// </summary>
        public static byte[] GetBytes(uint value)
        {
            byte[] bArr = BitConverter.GetBytes(value);
            int nonZeroByteInd = bArr.Length - 1;
            for (; nonZeroByteInd >= 0; nonZeroByteInd--)
            {
                if (bArr[nonZeroByteInd] != 0)
                    break;
            }
            if (nonZeroByteInd == -1)
            {
                return new byte[]{ 0 };
            }
            byte[] res = new byte[nonZeroByteInd + 1];
            for (int ind = nonZeroByteInd; ind >= 0; --ind)
            {
                res[ind] = bArr[ind];
            }

            return res;
        }

        /// <summary>
        /// 256 returns {0x00, 0x01}, and ulong.MaxValue keeps all eight bytes.
        /// </summary>
        public static byte[] GetBytes(ulong value)
        {
            byte[] bArr = BitConverter.GetBytes(value);
            int nonZeroByteInd = bArr.Length - 1;
            for (; nonZeroByteInd >= 0; nonZeroByteInd--)
            {
                if (bArr[nonZeroByteInd] != 0)
                    break;
            }
            if (nonZeroByteInd == -1)
            {
                return new byte[] { 0 };
            }
            byte[] res = new byte[nonZeroByteInd + 1];
            for (int ind = nonZeroByteInd; ind >= 0; --ind)
            {
                res[ind] = bArr[ind];
            }

            return res;
        }

        /// <summary>
        /// 0x00FF returns {0xFF}, and 0xFF00 keeps both bytes {0x00, 0xFF}.
        /// </summary>
        public static byte[] GetBytes(ushort value)
        {
            byte[] bArr = BitConverter.GetBytes(value);
            int nonZeroByteInd = bArr.Length - 1;
            for (; nonZeroByteInd >= 0; nonZeroByteInd--)
            {
                if (bArr[nonZeroByteInd] != 0)
                    break;
            }

            if (nonZeroByteInd == -1)
            {
                return new byte[] { 0 };
            }

            byte[] res = new byte[nonZeroByteInd + 1];
            for (int ind = nonZeroByteInd; ind >= 0; --ind)
            {
                res[ind] = bArr[ind];
            }

            return res;
        }
        #endregion
    }
}
