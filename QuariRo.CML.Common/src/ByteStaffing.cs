using System.Collections.Generic;

namespace QuariRo.CML.Common
{
    /// <summary>
    /// Byte staffing
    /// </summary>
    public static class ByteStaffing
    {
        /// <summary>
        /// Finish signal
        /// </summary>
        public const byte END = 0xFD; // 253

        /// <summary>
        /// Escape signal
        /// </summary>
        public const byte ESC = 0x7D; // 125

        /// <summary>
        /// Substitution symbol
        /// for END byte in data stream
        /// </summary>
        public const byte STEND = 0x5E; // 94

        /// <summary>
        /// Substitution symbol
        /// for ESC byte in data stream
        /// </summary>
        public const byte STESC = 0x5D; // 93

        /// <summary>
        /// Добавляет в массив байт отправляемых на сервер данных 
        /// управляющие символы, при обнаружении специальных символов 
        /// 'END' и 'ESC', так как это весьма нежелательно в телеметрии
        /// </summary>
        /// <param name="input">Входной массив байт, который нужно обработать</param>
        /// <returns></returns>
        public static byte[] ProcessForSending(byte[] input)
        {
            var list = new List<byte>();
            foreach (var i in input)
            {
                // Example: 7D becomes 7D 5D and FD becomes 7D 5E; other bytes pass through
                // unchanged.
                switch (i)
                {
                    case ESC:
                        list.Add(ESC);
                        list.Add(STESC);
                        break;
                    case END:
                        list.Add(ESC);
                        list.Add(STEND);
                        break;
                    default:
                        list.Add(i);
                        break;
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Удаляет из принятого массива дополнительные символы, с приведением массива
        /// к корректному набору команд 
        /// </summary>
        /// <param name="input">Входной массив байт, который нужно обработать</param>
        /// <returns></returns>
        public static byte[] ProcessAfterReceive(byte[] input)
        {
            var list = new List<byte>();
            var hasEscapeEnvent = false;

            // Reverses ProcessForSending. The input must not include the END terminator; an ESC at
            // the very end is dropped.
            foreach (var inputElement in input)
            {
                switch (inputElement)
                {
                    case STEND:
                        if (hasEscapeEnvent)
                        {
                            list.Add(END);
                            hasEscapeEnvent = false;
                        }
                        else
                            list.Add(inputElement);
                        break;
                    case STESC:
                        if (hasEscapeEnvent)
                        {
                            list.Add(ESC);
                            hasEscapeEnvent = false;
                        }
                        else
                            list.Add(inputElement);
                        break;
                    default:
                        // The ESC byte itself is dropped. A second ESC just sets the flag again,
                        // and an ESC followed by any other byte loses the ESC.
                        if (inputElement == ESC)
                            hasEscapeEnvent = true;
                        else
                            list.Add(inputElement);
                        break;
                }
            }

            return list.ToArray();
        }
    }
}
