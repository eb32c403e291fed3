/*
 * Builds and reads the ACCOUNT packet as a series of tag-length-value items. Constructors fix
 * which of IMEI, IDC and time are present and apply their size limits. FromByteArray undoes byte
 * stuffing, locates the body, collects item values into locals and then picks a constructor.
 * ToByteArray writes the non-empty fields in a fixed order, puts the ACCOUNT tag and body length
 * in front, stuffs the frame and appends the END byte. The struct has no setters, so its values
 * cannot change after construction, except the caller's IDC array in the one case where it is kept
 * by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariRo.CML.Common
{
    /// <summary>
    /// пакет SC -> сервер
    /// </summary>
    public struct ACCOUNT : ICMLPacket
    {
        /// <summary>
        /// Each field is encoded only when non-zero, non-empty or non-null, so zero and absent are
        /// the same on the wire.
        /// </summary>
        byte[] m_IDC;
        /// <summary>
        /// Empty means absent. Every constructor except the time-only ones that pass a string cuts
        /// it to at most 15 characters.
        /// </summary>
        string m_IMEI;
        /// <summary>
        /// Null in the IMEI and IDC constructors and zero seconds in the bare constructor. HasTime
        /// treats both as absent.
        /// </summary>
        cml_time m_TIME;
        uint m_ACCNUM;
        uint m_CSN;
        uint m_TYPE;
        uint m_HWVERSION;
        uint m_SWVERSION;
        uint m_BUFSIZE;

        

        

        /// <summary>
        /// Read-only accessors over the fields. A default(ACCOUNT) has null IMEI, IDC and time,
        /// which HasIMEI, HasIDC, HasTime and IDCAsString all handle.
        /// </summary>
        public uint ACCNUM
        {
            get { return m_ACCNUM; }
        }
        public uint CSN
        {
            get { return m_CSN; }
        }
        public uint TYPE
        {
            get { return m_TYPE; }
        }
        public uint HWVERSION
        {
            get { return m_HWVERSION; }
        }
        public uint SWVERSION
        {
            get { return m_SWVERSION; }
        }
        public uint BUFSIZE
        {
            get { return m_BUFSIZE; }
        }
        public string IMEI
        {
            get { return m_IMEI; }
        }
        public byte[] IDC
        {
            get { return m_IDC; }
        }
        /// <summary>
        /// Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF" and a 12-byte
        /// IDC gives 24 characters.
        /// </summary>
        public string IDCAsString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Without an IDC (IMEI-only, time-only or bare ACCOUNT) the string is empty.
                foreach(byte b in m_IDC ?? new byte[0])
                {
                    sb.AppendFormat("{0:X2}", b);
                }
                return sb.ToString();

            }
        }
        public bool HasIMEI
        {
            get { return !String.IsNullOrEmpty(m_IMEI); }
        }
        public bool HasIDC
        {
            get { return m_IDC != null && m_IDC.Length > 0; }
        }
        /// <summary>
        /// Checks for null first, so the IMEI and IDC constructors, which store null, report no
        /// time without touching Seconds.
        /// </summary>
        public bool HasTime 
        {
            get { return m_TIME != null && m_TIME.Seconds != 0; }
        }
        public cml_time Time
        {
            get { return m_TIME; }
        }

        #region Создание выходного пакета

        
        /// <summary>
        /// The time is zero seconds, so HasTime is false and no TIME item is sent.
        /// </summary>
        public ACCOUNT(uint accnum, uint csn, uint type, uint hwversion, uint swversion, uint bufsize)
        {
            m_ACCNUM = accnum;
            m_CSN = csn;
            m_TYPE = type;
            m_HWVERSION = hwversion;
            m_SWVERSION = swversion;
            m_BUFSIZE = bufsize;

            // An empty IMEI and a null IDC make HasIMEI and HasIDC false, so ToByteArray leaves
            // both items out.
            m_IMEI = string.Empty;
            m_IDC = null;
            m_TIME = new cml_time(0);
        }
        public ACCOUNT(uint accnum, uint csn, uint type, uint hwversion, uint swversion, uint bufsize, string imei)
        {
            m_ACCNUM = accnum;
            m_CSN = csn;
            m_TYPE = type;
            m_HWVERSION = hwversion;
            m_SWVERSION = swversion;
            m_BUFSIZE = bufsize;

            // IMEI is cut to at most 15 characters; a null imei throws here.
            m_IMEI = imei.Length > 15 ? imei.Remove(15) : imei;
            // With no IDC and a null time, ToByteArray emits only the numeric items and the IMEI.
            m_IDC = null;
            m_TIME = null;

        }
        public ACCOUNT(uint accnum, uint csn, uint type, uint hwversion, uint swversion, uint bufsize, byte[] idc)
        {
            m_ACCNUM = accnum;
            m_CSN = csn;
            m_TYPE = type;
            m_HWVERSION = hwversion;
            m_SWVERSION = swversion;
            m_BUFSIZE = bufsize;

            m_IMEI = String.Empty;
            // IDC is normalised to exactly 12 bytes: longer input is truncated, shorter input is
            // zero-padded at the end. Only an exact 12-byte array is stored by reference.
            if (idc.Length > 12)
            {
                // For example, a 16-byte idc keeps its first 12 bytes and drops the last 4.
                m_IDC = new byte[12];
                Array.Copy(idc, m_IDC, 12); 
            }
            else if (idc.Length < 12)
            {
                m_IDC = new byte[12];
                // For example, a 5-byte idc fills positions 0 to 4, and positions 5 to 11 keep the
                // zeros of the new array.
                Array.ConstrainedCopy(idc, 0, m_IDC, 0, idc.Length);
            }
            else
                m_IDC = idc;

            m_TIME = null;

        }
        public ACCOUNT(uint accnum, uint csn, uint type, uint hwversion, uint swversion, uint bufsize, string imei, byte[] idc)
        {
            m_ACCNUM = accnum;
            m_CSN = csn;
            m_TYPE = type;
            m_HWVERSION = hwversion;
            m_SWVERSION = swversion;
            m_BUFSIZE = bufsize;

            // As in the IMEI-only constructor, a longer imei is cut to 15 characters. A null imei
            // or a null idc throws when its Length is read.
            m_IMEI = imei.Length > 15 ? imei.Remove(15) : imei;
            // Unlike the IDC-only constructor, a shorter idc is kept as given; only a longer one
            // is truncated.
            if (idc.Length > 12)
            {
                m_IDC = new byte[12];
                Array.Copy(idc, m_IDC, 12);
            }
            else
                m_IDC = idc;

            m_TIME = null;

        }
        /// <summary>
        /// Time-only form. All numeric fields are zero, so ToByteArray emits just the TIME item
        /// unless the time is zero seconds.
        /// </summary>
        public ACCOUNT(DateTime time, bool useMilliseconds)
        {
            m_ACCNUM = 0;
            m_CSN = 0;
            m_TYPE = 0;
            m_HWVERSION = 0;
            m_SWVERSION = 0;
            m_BUFSIZE = 0;

            m_IMEI = String.Empty;
            m_IDC = null;
            // Only the time is set. IMEI and IDC are left out of ToByteArray.
            m_TIME = cml_time.FromDateTime(time, useMilliseconds); 
        }
        public ACCOUNT(cml_time time)
        {
            m_ACCNUM = 0;
            m_CSN = 0;
            m_TYPE = 0;
            m_HWVERSION = 0;
            m_SWVERSION = 0;
            m_BUFSIZE = 0;

            m_IMEI = String.Empty;
            m_IDC = null;
            // The time is stored exactly as given. A null time or one with zero seconds makes
            // HasTime false, and ToByteArray then writes no items at all.
            m_TIME = time;
        }

#endregion


        /// <summary>
        /// Walks tag-length-value items across the body. totalLength from ExtractBytes covers the
        /// tag, length bytes and value, and is used to advance. An unrecognised tag throws
        /// EVNACKException carrying that tag.
        /// </summary>
        public static ACCOUNT FromByteArray(byte[] input, bool bMakeByteStaffing)
        {
            try
            {
                // Stuffing is removed before the body is located, so every index below refers to
                // the unstuffed bytes.
                if (bMakeByteStaffing)
                    input = ByteStaffing.ProcessAfterReceive(input);

                int startIndex = -1, length = 0;
                // Fills startIndex and length for the body. If startIndex stays negative, the
                // method falls through to the exception at the end.
                CMLByteProcessor.GetDataStartAndLength(input, ref startIndex, ref length);

                if (startIndex >= 0)
                {
                    int totalLength = 0;
                    
                    int i = startIndex;
                    byte[] data;
                    
                    // Locals start as null, empty or zero. A missing item therefore looks the same
                    // as the zero or absent value that ToByteArray leaves out.
                    byte[] idc = null;
                    string imei = string.Empty;
                    string password = string.Empty;

                    cml_time time = null;

                    uint accnum = 0;
                    
                    uint type = 0;
                    uint hwversion = 0;
                    uint swversion = 0;
                    uint bufsize = 0;
                    uint csn = 0;
                    
                    // Each case simply assigns its local, so a repeated tag overwrites the earlier
                    // value and the last occurrence wins.
                    while (i < startIndex + length)
                    {
                        data = CMLByteProcessor.ExtractBytes(input, i, ref totalLength);

                        
                        // The tag is read from input at i, not from data, which holds only the
                        // value bytes.
                        switch (input[i])
                        {
                            case (byte)CMLAccountAndAckTag.ACCNUM:
                                // BitConverter needs at least four bytes here, so a shorter value
                                // throws.
                                accnum = BitConverter.ToUInt32(data, 0);
                                break;

                            case (byte)CMLAccountAndAckTag.TYPE:
                                // Only the first four value bytes are read, in the machine's byte
                                // order; any extra bytes in the value are ignored.
                                type = BitConverter.ToUInt32(data, 0);
                                break;

                            case (byte)CMLAccountAndAckTag.TIME:
                                time = cml_time.FromByteArray(data);
                                break;

                            case (byte)CMLAccountAndAckTag.HWVERSION:
                                hwversion = BitConverter.ToUInt32(data, 0);
                                break;

                            case (byte)CMLAccountAndAckTag.SWVERSION:
                                swversion = BitConverter.ToUInt32(data, 0);
                                break;

                            case (byte)CMLAccountAndAckTag.BUFSIZE:
                                bufsize = BitConverter.ToUInt32(data, 0);
                                break;

                            case (byte)CMLAccountAndAckTag.IMEI:
                                // A leading zero byte is stripped before decoding. An empty value
                                // throws on data[0].
                                if (data[0] == 0)
                                {
                                    // For example, a value of 00 followed by fifteen digit bytes
                                    // decodes to the 15 digits. A value that is a single zero byte
                                    // decodes to an empty string, which then counts as no IMEI.
                                    byte[] imeiArray = new byte[data.Length - 1];
                                    Array.ConstrainedCopy(data, 1, imeiArray, 0, imeiArray.Length);
                                    imei = System.Text.Encoding.UTF8.GetString(imeiArray);
                                }
                                else
                                {
                                    imei = System.Text.Encoding.UTF8.GetString(data);
                                }
                                break;

                            case (byte)CMLAccountAndAckTag.IDC:
                                // The bytes are copied, so the result does not share the input
                                // buffer.
                                idc = new byte[data.Length];
                                Array.ConstrainedCopy(data, 0, idc, 0, data.Length);
                                break;

                            case (byte)CMLAccountAndAckTag.CODE:
                                // Uses the same leading-zero rule as IMEI.
                                if (data[0] == 0)
                                {
                                    byte[] passwordArray = new byte[data.Length - 1];
                                    Array.ConstrainedCopy(data, 1, passwordArray, 0, passwordArray.Length);
                                    password = System.Text.Encoding.UTF8.GetString(passwordArray);
                                }
                                else
                                {
                                    password = System.Text.Encoding.UTF8.GetString(data);
                                }
                                break;

                            case (byte)CMLAccountAndAckTag.CAPABILITIES:
                                // The value is discarded, but the read still throws if fewer than
                                // four bytes are present.
                                BitConverter.ToUInt32(data, 0);
                                break;
                            case (byte)CMLAccountAndAckTag.APPVERSION:
                                BitConverter.ToUInt32(data, 0);
                                break;
                            

                            case (byte)CMLAccountAndAckTag.CSN:
                                csn = BitConverter.ToUInt32(data, 0);
                                break;
                            default:
                                throw new EVNACKException(input[i]);
                        }

                        i += totalLength; 
                    }

                    // A TIME item takes precedence: every other parsed field is dropped and a
                    // time-only ACCOUNT is returned. Otherwise the constructor is chosen by which
                    // of IMEI and IDC were present, and those constructors apply the 15-character
                    // and 12-byte limits.
                    if (time != null)
                        return new ACCOUNT(time); 
                    else if (imei.Length > 0 && idc != null)
                        return new ACCOUNT(accnum, csn, type, hwversion, swversion, bufsize, imei, idc);
                    else if (imei.Length > 0 && idc == null)
                        return new ACCOUNT(accnum, csn, type, hwversion, swversion, bufsize, imei);
                    else if (imei.Length == 0 && idc != null)
                        return new ACCOUNT(accnum, csn, type, hwversion, swversion, bufsize, idc);
                    else
                        return new ACCOUNT(accnum, csn, type, hwversion, swversion, bufsize);

                }
                else
                    throw new Exception("Не удалось восстановить команду ACCOUNT из массива байт!");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Item order on the wire is ACCNUM, TYPE, TIME, HWVERSION, SWVERSION, BUFSIZE, IMEI, IDC, CSN.
        /// Zero-valued fields are left out entirely.
        /// </summary>
        public byte[] ToByteArray()
        {
            // Each item is its tag, then the length bytes from ProcessLengthForSending, then its
            // value. Fields are tested one by one, so an all-zero ACCOUNT gives an empty body.
            List<byte> resultArray = new List<byte>();
            byte[] temp; 
            // For a uint, "> 0" means non-zero, so an account number of 0 cannot be sent.
            if (m_ACCNUM > 0)
            {
                resultArray.Add((byte)CMLAccountAndAckTag.ACCNUM);
                temp = CMLByteConverter.GetBytes(m_ACCNUM);
                resultArray.AddRange(CMLLengthProcessor.ProcessLengthForSending(temp.Length));
                resultArray.AddRange(temp);
                
            }

            if (m_TYPE > 0)
            {
                resultArray.Add((byte)CMLAccountAndAckTag.TYPE);
                temp = CMLByteConverter.GetBytes(m_TYPE);
                resultArray.AddRange(CMLLengthProcessor.ProcessLengthForSending(temp.Length));
                resultArray.AddRange(temp);
            }

            // Uses HasTime rather than a null check, so a time of zero seconds is not sent either.
            if (HasTime)
            {
                resultArray.Add((byte)CMLAccountAndAckTag.TIME);
                temp = m_TIME.ToByteArray();
                resultArray.AddRange(CMLLengthProcessor.ProcessLengthForSending(temp.Length));
                resultArray.AddRange(temp);
            }

            if (m_HWVERSION > 0)
            {
                resultArray.Add((byte)CMLAccountAndAckTag.HWVERSION);
                temp = CMLByteConverter.GetBytes(m_HWVERSION);
                resultArray.AddRange(CMLLengthProcessor.ProcessLengthForSending(temp.Length)); 
                resultArray.AddRange(temp);
            }

            if (m_SWVERSION > 0)
            {
                resultArray.Add((byte)CMLAccountAndAckTag.SWVERSION);
                temp = CMLByteConverter.GetBytes(m_SWVERSION);
                resultArray.AddRange(CMLLengthProcessor.ProcessLengthForSending(temp.Length)); 
                resultArray.AddRange(temp);
            }

            if (m_BUFSIZE > 0)
            {
                resultArray.Add((byte)CMLAccountAndAckTag.BUFSIZE);
                temp = CMLByteConverter.GetBytes(m_BUFSIZE);
                resultArray.AddRange(CMLLengthProcessor.ProcessLengthForSending(temp.Length)); 
                resultArray.AddRange(temp);
            }

            if (HasIMEI)
            {
                resultArray.Add((byte)CMLAccountAndAckTag.IMEI);
                // The IMEI is sent without the leading zero byte that the parser accepts.
                temp = System.Text.Encoding.UTF8.GetBytes(m_IMEI);
                resultArray.AddRange(CMLLengthProcessor.ProcessLengthForSending(temp.Length)); 
                resultArray.AddRange(temp);
            }

            if (HasIDC)
            {
                resultArray.Add((byte)CMLAccountAndAckTag.IDC);
                // Written as stored: 12 bytes from the IDC-only constructor, or possibly fewer
                // from the IMEI-plus-IDC constructor.
                temp = m_IDC;
                resultArray.AddRange(CMLLengthProcessor.ProcessLengthForSending(temp.Length));
                resultArray.AddRange(temp);
                
            }

            if (m_CSN > 0)
            {
                resultArray.Add((byte)CMLAccountAndAckTag.CSN);
                temp = CMLByteConverter.GetBytes(m_CSN);
                resultArray.AddRange(CMLLengthProcessor.ProcessLengthForSending(temp.Length));
                resultArray.AddRange(temp);
            }

            // The body length is inserted before the packet type, so it covers only the items.
            resultArray.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(resultArray.Count));
            // The final layout is the ACCOUNT tag, then the body length, then the items.
            resultArray.Insert(0, (byte)CMLEventTag.ACCOUNT);

            List<byte> resultList_withStuffing = new List<byte>();
            // The whole frame, tag and length included, is stuffed. END is added afterwards, so it
            // is not itself transformed.
            resultList_withStuffing.AddRange(ByteStaffing.ProcessForSending(resultArray.ToArray()));
            resultList_withStuffing.Add(ByteStaffing.END);

            return resultList_withStuffing.ToArray(); 
        }

        /// <summary>
        /// ToString and ToShortString produce the same text.
        /// </summary>
        public override string ToString()
        {
                // Only ACCNUM, IDC and time appear in the text. For example, ACCNUM 7 with no IDC
                // and no time gives "ACCOUNT ACC=7".
                StringBuilder sb = new StringBuilder();
                sb.Append("ACCOUNT");
                if (m_ACCNUM > 0)
                    sb.AppendFormat(" ACC={0}", m_ACCNUM);
                if (HasIDC)
                    {
                         sb.Append(" IDC=");
                         foreach (byte b in m_IDC)
                         {
                                sb.AppendFormat("{0:X2}", b);
                         }
                    }
                if (HasTime)
                    sb.AppendFormat(" TIME={0}", m_TIME.ToDateTime()); 

                return sb.ToString();
        }
        public string ToShortString()
        {
                StringBuilder sb = new StringBuilder();
                sb.Append("ACCOUNT");
                if (m_ACCNUM > 0)
                    sb.AppendFormat(" ACC={0}", m_ACCNUM);
                if (HasIDC)
                {
                    sb.Append(" IDC=");
                    foreach (byte b in m_IDC)
                    {
                        sb.AppendFormat("{0:X2}", b);
                    }
                }
                if (HasTime)
                    sb.AppendFormat(" TIME={0}", m_TIME.ToDateTime());

                return sb.ToString();
        }
    }
}
