/*
 * Parses a text frame of the form shown on FromString into destination and source ids, a message
 * type and the remaining payload. FromBytes takes a raw received buffer, cuts it at its final CR
 * LF, decodes it as UTF-8 and hands it to FromString, which does all field parsing. Empty or
 * unterminated buffers end in an Exception from FromString rather than a null result, and
 * ReceivedData is left unparsed.
 */
namespace QuariRo.Neman.Common
{
    using System;
    using System.Linq;
    using System.Text;

    public enum NemanMessageType
    {
        Vers = 0,
        Cmd1 = 1,
        Log1 = 2,
        Ans1 = 3,
        Init = 4
    }

    public sealed class NemanMessage
    {
        public NemanMessage(int destinationId, int sourceId, NemanMessageType messageType, string receivedData)
        {
            this.SourceId = sourceId;
            this.DestinationId = destinationId;
            this.MessageType = messageType;
            this.ReceivedData = receivedData;
        }

        /// <summary>
        /// Parse message from bytes.
        /// </summary>
        public static NemanMessage FromBytes(byte[] bytes)
        {
            // Null, empty and all-zero buffers pass an empty string to FromString, which throws on
            // it.
            if (bytes == null || bytes.All(b => b == 0x00))
            {
                return FromString(string.Empty);
            }

            // Only the last CR and last LF count, and a match at index 0 is treated as absent; in
            // a 10-byte buffer ending in CR LF, cr is 8 and lf is 9, and zero padding after the LF
            // leaves both unchanged.
            var cr = Array.FindLastIndex(bytes, t => t.Equals((byte)0x0D));
            var cr_found = cr > 0;
            var lf = cr > 0 ? Array.FindLastIndex(bytes, t => t.Equals((byte)0x0A)) : -1;
            var lf_found = lf > 0;
            // The final LF must directly follow the final CR; otherwise the empty text makes
            // FromString throw.
            if (!cr_found || !lf_found || (lf - cr != 1))
            {
                return FromString(string.Empty);
            }

            // Copying cr bytes keeps only what precedes the CR, so in the example bytes 0 to 7 are
            // decoded and the CR, LF and padding are dropped.
            var cleanMessage = new byte[cr];
            Array.ConstrainedCopy(bytes, 0, cleanMessage, 0, cr);

            var message = Encoding.UTF8.GetString(cleanMessage);
            return FromString(message);
        }

        /// <summary>
        /// $$$#DST#SRC#TYPE(DATA)
        /// </summary>
        public static NemanMessage FromString(string message)
        {
            if (string.IsNullOrEmpty(message.Trim()))
            {
                throw new Exception("Пустой исходный текст сообщения");
            }

            // "$$$#0000012#0000034#Log1(5)(17)(0)(3)" splits into "0000012", "0000034" and
            // "Log1(5)(17)(0)(3)", giving DST 12 and SRC 34.
            string[] messageParams = message.Replace(@"$$$#", string.Empty).Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries);

            int destId;
            if (!int.TryParse(messageParams[0], out destId))
            {
                throw new Exception("Не удалось распознать поле DST: " + message);
            }

            int srcId;
            if (!int.TryParse(messageParams[1], out srcId))
            {
                throw new Exception("Не удалось распознать поле SRC: " + message);
            }

            if (messageParams.Length < 3 || string.IsNullOrEmpty(messageParams[2].Trim()))
            {
                throw new Exception("Не удалось распознать тип сообщения: " + message);
            }

            // All type names are four characters, so the type is cut from the start of the third
            // field; a shorter field makes Substring throw here, outside the try, so that error is
            // not wrapped.
            var typeName = messageParams[2].Substring(0, 4);
            try
            {
                // Matching ignores case, so "LOG1" also yields Log1; whatever follows the four
                // characters, here "(5)(17)(0)(3)", becomes ReceivedData.
                var type = (NemanMessageType)Enum.Parse(typeof(NemanMessageType), typeName, true);
                return new NemanMessage(destId, srcId, type, messageParams[2].Length > 4 ? messageParams[2].Substring(4) : string.Empty);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Команда не распознана: {0}. Исходный текст: {1}", e.Message, message), e);
            }
        }

        public override string ToString()
        {
            // Ids are zero-padded to seven digits, so 12 prints as 0000012.
            return string.Format("DST: {0:0000000} SRC: {1:0000000} Type: {2} Data: {3}", new object[] { this.DestinationId, this.SourceId, this.MessageType, this.ReceivedData });
        }

        // Properties
        public int DestinationId { get; private set; }

        public NemanMessageType MessageType { get; private set; }

        public string ReceivedData { get; private set; }

        public int SourceId { get; private set; }
    }
}
