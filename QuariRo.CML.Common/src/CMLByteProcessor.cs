/*
 * Reads the tag-length-value headers of received packets. GetDataStartAndLength finds where a
 * packet's data starts and how long it is. ExtractBytes takes one field at a given tag index and
 * reports how far to step to reach the next tag.
 */
using System;

namespace QuariRo.CML.Common
{
    public static class CMLByteProcessor
    {
        public static void GetDataStartAndLength(byte[] input, ref int dataStart, ref int dataLength)
        {
            // Byte 0 is the packet tag and byte 1 the length; a length byte above 127 marks a
            // two-byte length that also needs byte 2. For example, {0x46, 0x81, 0x01, ...} gives
            // dataStart 3 and dataLength 1 + 1*128 = 129.
            if (input.Length < 2 || (input[1] > 127 && input.Length < 3))
            {
                throw new ArgumentOutOfRangeException("input", "Длина массива данных недостаточна для заголовка сообщения!");
            }
            if (input[1] > 127)
            {
                dataStart = 3;
                dataLength = CMLLengthProcessor.ProcessLengthAfterReceive(new byte[] { input[1], input[2] });
            }
            else
            {
                dataStart = 2;
                dataLength = (int)input[1];
            }
            if (dataLength > input.Length - dataStart)
            {
                throw new ArgumentOutOfRangeException("input", "Длина данных сообщения превышает размер массива!");
            }
        }

        public static byte[] ExtractBytes(byte[] input, int i, ref int dataOffset)
        {
            int len = 0, currentInd = 0;
            if (i < 0 || i + 1 >= input.Length || (input[i + 1] > 127 && i + 2 >= input.Length))
            {
                throw new ArgumentOutOfRangeException("input", "Длина массива данных недостаточна для заголовка поля!");
            }
            len = input[i + 1] > 127 ? CMLLengthProcessor.ProcessLengthAfterReceive(new byte[] { input[i + 1], input[i + 2] }) : input[i + 1];
            currentInd = i + (input[i + 1] > 127 ? 3 : 2);
            if (len > input.Length - currentInd)
            {
                throw new ArgumentOutOfRangeException("input", "Длина поля превышает размер массива!");
            }
            // The buffer is zero-padded to at least four bytes so BitConverter.ToUInt32 can read a
            // trimmed value. For example, {0x09, 0x02, 0x2C, 0x01} at i gives {0x2C, 0x01, 0x00,
            // 0x00} and dataOffset 4.
            byte[] valBytes = new byte[len <= 4 ? 4 : len];
            for (int valInd = currentInd; valInd < (currentInd + len); ++valInd)
            {
                valBytes[valInd - currentInd] = input[valInd];
            }
            dataOffset = len + (input[i + 1] > 127 ? 3 : 2);
            return valBytes;
        }
    }
}
