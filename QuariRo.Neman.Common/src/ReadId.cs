/*
 * Builds a READ_ID result from answer text by reading four hex-coded bytes after a two-character
 * prefix, the first two forming a serial number with its low byte first.
 */
namespace QuariRo.Neman.Common
{
    using System;
    using System.Globalization;

    public sealed class ReadId : Cmd1Ans
    {
        // Methods
        public ReadId(int serNum, int revision, int family, int upgrade)
            : base(Cmd1Type.READ_ID)
        {
            this.SerNum = serNum;
            this.Family = family;
            this.Revision = revision;
            this.Upgrade = upgrade;
        }

        public static ReadId Parse(string source)
        {
            // Only the raw length is checked; after brackets and the prefix are removed, ten
            // characters must remain or Substring throws ArgumentOutOfRangeException.
            if (source == null || source.Length < 12)
            {
                throw new Exception("Не удалось распознать ответ на команду READ_ID: неверная длина строки");
            }

            source = source.Replace("(", string.Empty).Replace(")", string.Empty).Substring(2);

            // "(01)(34)(12)(05)(02)(07)" strips to "3412050207": SerNum joins "12" and "34" into
            // hex 1234, which is 4660, then Revision is 5, Family 2 and Upgrade 7; a non-hex pair
            // throws FormatException.
            return new ReadId(
                int.Parse(
                    string.Format("{0}{1}", source.Substring(2, 2), source.Substring(0, 2)),
                    NumberStyles.HexNumber),
                int.Parse(source.Substring(4, 2), NumberStyles.HexNumber),
                int.Parse(source.Substring(6, 2), NumberStyles.HexNumber),
                int.Parse(source.Substring(8, 2), NumberStyles.HexNumber));
        }

        public override string ToString()
        {
            return string.Format("ReadId SerNum:{0} Revision:{1} Family:{2} Upgrade:{3}", new object[] { this.SerNum, this.Revision, this.Family, this.Upgrade });
        }

        // Properties
        public int Family { get; private set; }

        public int Revision { get; private set; }

        public int SerNum { get; private set; }

        public int Upgrade { get; private set; }
    }
}
