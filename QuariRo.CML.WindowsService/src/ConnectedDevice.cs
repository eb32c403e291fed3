/*
 * Tracks one connected device: its endpoint, the account data it reported, and several activity
 * and timing stamps. It also turns the bytes the device sends into replies. ProcessCMLData runs
 * the input through ByteStaffing and cuts it into length-prefixed CML messages. It decodes each
 * message by the tag in its first byte, giving one CMLProcessResult per message that holds the
 * reply bytes (an acknowledgement, a negative acknowledgement or an ACCOUNT answer) and a log
 * text. The activity and event timestamps are read and written under a private lock object. The
 * account fields are plain fields with no locking. Authenticate copies the account fields from a
 * decoded ACCOUNT; message processing does not call it, but returns the decoded ACCOUNT in
 * EventDetails.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using QuariRo.CML.Common;

namespace QuariRo.CML.WindowsService
{
    /// <summary>
    /// Подключенное устройство
    /// </summary>
    public class ConnectedDevice
    {
        /// <summary>
        /// Compared against whole elapsed minutes in NeedSetTime.
        /// </summary>
        private const int nSetTimeSendInterval = 2;   // Интервал высылки SetTime для подключенных клиентов в минутах

        private bool _authenticated;

        private DateTime _lastEventDateTime = DateTime.Now.AddYears(-1);    // Время последнего события

        private IPEndPoint _endpoint;
        private DateTime _lastActivityDateTime;
        private object _locker;

        private int _objectNumber;

        private int _pingPeriodInSec;

        private uint m_ACCNUM;
        private uint m_BUFSIZE;
        private uint m_HWVERSION;
        private string m_IDC;
        private string m_IMEI;
        private uint m_SWVERSION;
        private uint m_TYPE;
        /// <summary>
        /// Starts twenty minutes in the past; ValidEventDateTime moves it forward one second on
        /// each read.
        /// </summary>
        private DateTime _validEventDateTime = DateTime.Now.AddMinutes(-20); // время, после которого можно высылать десяток событий
        /// <summary>
        /// Starting two minutes back makes NeedSetTime turn true about one minute after
        /// construction, not a full interval later.
        /// </summary>
        private DateTime _lastSetTimeDateTime = DateTime.Now.AddMinutes(-2);  // время отправки последней команды UTC

        /// <summary>
        /// Starts unauthenticated with zeroed account fields, an empty IMEI and a null IDC. The
        /// object number is -1, the ping period is 90 seconds, and the last activity time is the
        /// moment of construction.
        /// </summary>
        public ConnectedDevice(IPEndPoint endpoint)
        {
            _authenticated = false;

            m_ACCNUM = 0;
            m_TYPE = 0;
            m_HWVERSION = 0;
            m_SWVERSION = 0;
            m_BUFSIZE = 0;
            m_IMEI = string.Empty;
            m_IDC = null;

            _endpoint = endpoint;
            _objectNumber = -1;
            _pingPeriodInSec = 90;
            _lastActivityDateTime = DateTime.Now;
            _locker = new object();
        }

        /// <summary>
        /// Copies the account fields from a decoded ACCOUNT message and marks the device
        /// authenticated. IMEI becomes empty when the account has none.
        /// </summary>
        public void Authenticate(ACCOUNT acc)
        {
            ACCNUM = acc.ACCNUM;
            BUFSIZE = acc.BUFSIZE;
            HWVERSION = acc.HWVERSION;
            SWVERSION = acc.SWVERSION;
            this.IMEI = acc.HasIMEI ? acc.IMEI : string.Empty;
            this.IDC = acc.IDCAsString;
            TYPE = acc.TYPE;

            Authenticated = true;
        }

        public uint ACCNUM
        {
            get { return m_ACCNUM; }
            set { this.m_ACCNUM = value; }
        }

        public bool Authenticated
        {
            get { return _authenticated; }
            set { _authenticated = value; }
        }

        public uint BUFSIZE
        {
            get { return m_BUFSIZE; }
            set { this.m_BUFSIZE = value; }
        }

        public IPEndPoint Endpoint
        {
            get { return _endpoint; }
        }
        
        public uint HWVERSION
        {
            get { return m_HWVERSION; }
            set { this.m_HWVERSION = value; }
        }

        public string IDC
        {
            get { return m_IDC; }
            set { m_IDC = value; }
        }
        
        public string IMEI
        {
            get { return m_IMEI; }
            set { this.m_IMEI = value; }
        }
        
        /// <summary>
        /// Elapsed seconds are truncated before the comparison. With the default 90-second period,
        /// 90.9 seconds since the last activity gives 90, which still counts as active; 91 seconds
        /// counts as inactive.
        /// </summary>
        public bool IsInactive
        {
            // Reads the activity time under the lock that the LastActivity property uses.
            get { lock (_locker) { return (int) (DateTime.Now - _lastActivityDateTime).TotalSeconds > _pingPeriodInSec; } }
        }

        public DateTime LastActivity
        {
            get
            {
                lock (_locker)
                {
                    return _lastActivityDateTime;
                }
            }
            set
            {
                lock (_locker)
                {
                    _lastActivityDateTime = value;
                }
            }
        }

        public bool NeedSetTime
        {
            // Whole minutes are compared, so the interval must reach three full minutes. At 2
            // minutes 59 seconds the cast gives 2 and the result is false; at 3 minutes it is
            // true.
            get { return (int)((DateTime.Now - this._lastSetTimeDateTime).TotalMinutes) > nSetTimeSendInterval; }
        }

        /// <summary>
        /// Resets the NeedSetTime clock; the stamp is not taken under the lock.
        /// </summary>
        public void UpdateLastSetTime()
        {
            _lastSetTimeDateTime = DateTime.Now;
        }

        public DateTime LastEventDateTime
        {
            get
            {
                lock (_locker)
                {
                    return _lastEventDateTime;
                }
            }
            set
            {
                lock (_locker)
                {
                    _lastEventDateTime = value;
                }
            }
        }

        public int ObjectNumber
        {
            get
            {
                return _objectNumber;
            }
            set
            {
                _objectNumber = value;
            }
        }

        public int PingPeriodInSec
        {
            get { return _pingPeriodInSec; }
            set { _pingPeriodInSec = value; }
        }

        public uint SWVERSION
        {
            get { return m_SWVERSION; }
            set { this.m_SWVERSION = value; }
        }

        public uint TYPE
        {
            get { return m_TYPE; }
            set { this.m_TYPE = value; }
        }

        /// <summary>
        /// Each read moves the stored time forward by one second but never past the current time.
        /// Starting twenty minutes back, successive reads return times one second apart until about
        /// 1200 reads have caught up with the clock; after that every read returns the current
        /// time.
        /// </summary>
        public DateTime ValidEventDateTime
        {
            get
            {
                lock (_locker)
                {
                    _validEventDateTime = _validEventDateTime.AddSeconds(1);

                    if (_validEventDateTime > DateTime.Now)
                    {
                        _validEventDateTime = DateTime.Now;
                    }
                    return _validEventDateTime;
                }
            }
        }

        /// <summary>
        /// Обработать массив байтов, пришедших с устройства
        /// </summary>
        /// <param name="input">Входящий массив байтов</param>
        public List<CMLProcessResult> ProcessCMLData(byte[] input)
        {
            //Разбиваем входящий массив на отдельные сообщения
            List<byte[]> result = GetCMLMessageList(input);

            //Возвращать будем список результатов обработки
            List<CMLProcessResult> resultList = new List<CMLProcessResult>();

            // Produces one result per message found. Input that holds no complete message gives an
            // empty list.
            foreach (var s in result)
            {
                resultList.Add(ProcessCMLMessage(s));
            }

            return resultList;
        }

        /// <summary>
        /// Из входящего массива байтов получаем список выделенных сообщений протокола CML
        /// </summary>
        /// <param name="input">Входящий массив байтов</param>
        private List<byte[]> GetCMLMessageList(byte[] input)
        {
            // The input goes through ByteStaffing.ProcessAfterReceive before it is cut up, so all
            // offsets below refer to its output.
            byte[] inputAfterByteStaff = ByteStaffing.ProcessAfterReceive(input);

            List<byte[]> outputList = new List<byte[]>();

            int processedBytes = 0;

            var message = GetCMLMessageFromStart(inputAfterByteStaff);
            while (message != null)
            {
                outputList.Add(message);
                
                // processedBytes is the offset into the processed input where the next message
                // starts.
                processedBytes += message.Length;

                // A single ByteStaffing.END byte between two messages is skipped if it is present.
                if (processedBytes < inputAfterByteStaff.Length && inputAfterByteStaff[processedBytes] == ByteStaffing.END)
                {
                    processedBytes++;
                }

                int delta = inputAfterByteStaff.Length - processedBytes;
                // Parsing stops when fewer than 2 bytes are left. With 12 bytes in total, a
                // 10-byte first message and an END byte at offset 10, processedBytes becomes 11,
                // delta is 1 and the last byte is dropped.
                if (delta < 2)
                {
                    //остаток должен быть как минимум тэгом и длиной - два байта
                    break;  
                }

                // The rest of the input is copied to a new array so that the next parse starts at
                // offset 0.
                byte[] inputAfterest = new byte[inputAfterByteStaff.Length - processedBytes];
                Array.Copy(inputAfterByteStaff, processedBytes, inputAfterest, 0, delta);

                // The loop also ends when a message has zero length or does not fit. The bytes
                // left over are discarded, not kept for a later call.
                message = GetCMLMessageFromStart(inputAfterest);
            }

            return outputList;
        }
        
        /// <summary>
        /// Authenticated devices show the endpoint followed by ACCNUM and IDC, for example "
        /// ACCNUM:5 IDC:..." after the endpoint; others show the endpoint followed by " [NoAuth]".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}{1}",
                                 _endpoint.ToString(),
                                 _authenticated
                                     ? string.Format(" ACCNUM:{0} IDC:{1}", m_ACCNUM, m_IDC)
                                     : " [NoAuth]");
        }

        #region Private methods

        /// <summary>
        /// Содержит первое сообщение CML Protocol
        /// </summary>
        private byte[] GetCMLMessageFromStart(byte[] inputAfterByteStaff)
        {
            // CMLByteProcessor fills in the header size and the content length. The message is the
            // header plus the content, both counted from the start of the buffer.
            int dataStartIndex = 0;
            int contentLength = 0;

            CMLByteProcessor.GetDataStartAndLength(inputAfterByteStaff, ref dataStartIndex, ref contentLength);

            //Длина данных CML-сообщения = 0 => размер сообщения меньше 2 байтов => просто игнорируем входящее сообщение
            if (contentLength == 0)
            {
                return null;
            }

            //Сообщение не помещается в принятые данные => игнорируем его
            if (contentLength < 0 || dataStartIndex < 0 ||
                (long)contentLength + dataStartIndex > inputAfterByteStaff.Length)
            {
                return null;
            }

            int fullMessageLength = contentLength + dataStartIndex;

            byte[] CMLMessage = new byte[fullMessageLength];

            Array.Copy(inputAfterByteStaff, CMLMessage, fullMessageLength);

            return CMLMessage;
        }

        /// <summary>
        /// Профессионально кодируем/декодируем CML-сообщение
        /// </summary>
        private CMLProcessResult ProcessCMLMessage(byte[] CMLMessage)
        {
            // The first byte is the message tag, and the buffer always has at least one byte here.
            // An unknown tag falls past the switch to the generic negative acknowledgement at the
            // end.
            CMLEventTag CMLTag = (CMLEventTag)CMLMessage[0];

            switch (CMLTag)
            {
                    #region ACCOUNT

                case CMLEventTag.ACCOUNT:

                    try
                    {
                        //Отсылает подключенец, присылает сервер
                        var accRequest = ACCOUNT.FromByteArray(CMLMessage, false);

                        try
                        {
                            // The reply is a new ACCOUNT message built from the current time.
                            var accResponce = new ACCOUNT(cml_time.FromDateTime(DateTime.Now));

                            // The decoded request goes into EventDetails, so the caller receives
                            // the account data the device sent.
                            return new CMLProcessResult(true,
                                                        accResponce.ToByteArray(),
                                                        string.Format("<< {0} {1} >> {2}", 
                                                                        accRequest.ToString(),
                                                                        Environment.NewLine,
                                                                        accResponce.ToString()),
                                                        accRequest);
                        }
                        catch
                        {
                            // A failure while building or serialising the reply is answered with a
                            // bare negative acknowledgement.
                            return new CMLProcessResult(false,
                                                        new EVNACK().ToByteArray(),
                                                        string.Format("Не удалось сформировать ответ на сообщение ACCOUNT"));
                        }

                    }
                    catch (EVNACKException ex)
                    {
                        var evNackResult = new EVNACK(ex.EventNum, ex.UnknownTag);

                        return new CMLProcessResult(false,
                                                    evNackResult.ToByteArray(),
                                                    "Не удалось распознать сообщение ACCOUNT");
                    }
                    catch
                    {
                        return new CMLProcessResult(false,
                                                    new EVNACK().ToByteArray(),
                                                    "Не удалось распознать сообщение ACCOUNT");
                    }

                    #endregion



                #region COMMAND

                //Start Report от прибора
                case CMLEventTag.COMMAND:

                    try
                    {
                        // Only EVNACKException is caught in this case; any other exception leaves
                        // ProcessCMLMessage and ProcessCMLData.
                        var commandMsg = COMMAND.FromByteArray(CMLMessage, false);

                        // When Command is null, control reaches the break and then the generic
                        // negative acknowledgement.
                        if (commandMsg.Command != null)
                        {

                            switch (commandMsg.Command.CommandTag)
                            {
                                case CMLCommand.STARTREPORT :
                                    // Both branches send the same acknowledgement and report
                                    // success. Only the log text differs between an INVPARM result
                                    // and any other result.
                                    if (commandMsg.Command.CommandResult == CMLCommandResult.INVPARM)
                                    {
                                        var evEvackResult = new EVACK(commandMsg.EventNum, CMLEventTag.COMMAND, (ICMLCommand)null);

                                        return new CMLProcessResult(true,
                                                                    evEvackResult.ToByteArray(),
                                                                    string.Format("Ошибка выполнения команды {0} на устройстве",
                                                                                  commandMsg.ToString()));
                                    }
                                    else
                                    {
                                        var evEvackResult = new EVACK(commandMsg.EventNum, CMLEventTag.COMMAND, (ICMLCommand)null);

                                        return new CMLProcessResult(true,
                                                                    evEvackResult.ToByteArray(),
                                                                    string.Format("Команда {0} успешно выполнена на устройстве",
                                                                                  commandMsg.ToString()));
                                    }



                                // Any other command tag gets a negative acknowledgement with the
                                // message's event number and tag 0.
                                default:
                                    var evNackResult = new EVNACK(commandMsg.EventNum, 0);

                                    return new CMLProcessResult(false,
                                                                evNackResult.ToByteArray(),
                                                                "Не удалось распознать сообщение COMMAND");
                            }
                        }
                    }
                    catch (EVNACKException ex)
                    {
                        var evNackResult = new EVNACK(ex.EventNum, ex.UnknownTag);
                        return new CMLProcessResult(false,
                                                    evNackResult.ToByteArray(),
                                                    "Не удалось распознать сообщение COMMAND");
                    }

                // Reached only when the decoded COMMAND has no command.
                break;

                                #endregion



                #region PANEL_EVENT

                case CMLEventTag.PANEL_EVENT:

                    try
                    {
                        //Отсылает подключенец, присылает сервер
                        var panelEvent = PANEL_EVENT.FromByteArray(CMLMessage, false);

                        // The panel event is always acknowledged with its own event number once it
                        // parses.
                        var processRes = new EVACK(panelEvent.EventNum,
                                                   CMLEventTag.PANEL_EVENT);

                        string szUser,
                               szEvent;
                        string deviceType;
                        // Type codes 0 to 4 get fixed display names; any other code shows its
                        // number.
                        switch (panelEvent.TYPE)
                        {
                            case 0: deviceType = "Союз"; break;
                            case 1: deviceType = "Болид"; break;
                            case 2: deviceType = "Стрелец"; break;
                            case 3: deviceType = "TR100_IN"; break;
                            case 4: deviceType = "PSTN_IN"; break;
                            default: deviceType = string.Format("Устройство типа {0}", panelEvent.TYPE); break;
                        }

                        // The event code is shown in hexadecimal, so a code of 26 appears as 1A.
                        szEvent = string.Format("Событие {0}", panelEvent.CODE.ToString("X"));
                        szUser = string.Format("Раздел: {0} Ш/П: {1}", panelEvent.PART, panelEvent.ZONEUSER);
                        StringBuilder s = new StringBuilder();
                        // szUser is always filled just above, so the ", " separator is always
                        // written.
                        s.AppendFormat("\"{0}\": {1}{2}{3}",
                            deviceType,
                            szEvent,
                            string.IsNullOrEmpty(szUser) ? string.Empty : ", ",
                            szUser);

                        // The log text is the readable summary, then the decoded event, then the
                        // acknowledgement. The event object goes into EventDetails.
                        return new CMLProcessResult(true,
                                                    processRes.ToByteArray(),
                                                    string.Format("{0}{1} << {2}{3} >> {4}", 
                                                                    s.ToString(),
                                                                    Environment.NewLine,
                                                                    panelEvent.ToString(),
                                                                    Environment.NewLine,
                                                                    processRes.ToString()),
                                                    panelEvent);
                    }
                    catch (EVNACKException ex)
                    {
                        var evNackResult = new EVNACK(ex.EventNum, ex.UnknownTag);

                        return new CMLProcessResult(false,
                                                    evNackResult.ToByteArray(),
                                                    "Не удалось распознать сообщение PANEL_EVENT");
                    }
                #endregion



                #region PING
                case CMLEventTag.PING:

                    try
                    {
                        //Отсылает подключенец, присылает сервер
                        var pingMsg = PING.FromByteArray(CMLMessage, false);

                        var processRes = new EVACK(pingMsg.EventNum, CMLEventTag.PING);

                        // The result is marked not to be written to the log, but it still carries
                        // the decoded ping.
                        return new CMLProcessResult(true,
                                                    processRes.ToByteArray(),
                                                    string.Format("<< {0}{1} >> {2}",
                                                                    pingMsg.ToString(),
                                                                    Environment.NewLine,
                                                                    processRes.ToString()),
                                                    false,
                                                    pingMsg);
                    }
                    catch (EVNACKException ex)
                    {
                        var evNackResult = new EVNACK(ex.EventNum, ex.UnknownTag);

                        return new CMLProcessResult(false,
                                                    evNackResult.ToByteArray(),
                                                    "Не удалось распознать сообщение PING");
                    }

                #endregion



                #region EVACK

                case CMLEventTag.EVACK:

                    try
                    {
                        // An acknowledgement from the device gets no reply, so an empty byte array
                        // is returned.
                        var evAckMsg = EVACK.FromByteArray(CMLMessage, false);

                        bool hasDetails;
                        // The decoded acknowledgement is attached only when it carries details: a
                        // command for COMMAND, or a setting value for SETTING.
                        switch (evAckMsg.EventTag)
                        {
                            case CMLEventTag.COMMAND:
                                hasDetails = evAckMsg.Command != null;
                                break;
                            case CMLEventTag.SETTING:
                                hasDetails = evAckMsg.Setting.HasValue;
                                break;
                            default:
                                hasDetails = false;
                                break;
                        }

                        if (!hasDetails)
                        {
                            return new CMLProcessResult(true, new byte[0], "<< " + evAckMsg.ToString());
                        }

                        return new CMLProcessResult(true,
                                                    new byte[0],
                                                    "<< " + evAckMsg.ToString(),
                                                    evAckMsg);
                    }
                    catch (EVNACKException)
                    {
                        // A malformed acknowledgement is not answered; only the failure text is
                        // returned.
                        return new CMLProcessResult(false,
                                                    new byte[0],
                                                    "Не удалось распознать сообщение EVACK");
                    }
                #endregion

                #region EVNACK
                case CMLEventTag.EVNACK:

                    try
                    {
                        // A negative acknowledgement from the device is logged and gets no reply.
                        var evNackMsg = EVNACK.FromByteArray(CMLMessage, false);

                        return new CMLProcessResult(true,
                                                    new byte[0],
                                                    "<< " + evNackMsg.ToString());
                    }
                    catch (EVNACKException)
                    {
                        return new CMLProcessResult(false,
                                                    new byte[0],
                                                    "Не удалось распознать сообщение EVNACK");
                    }
                #endregion
            }

            // Reached for unknown tags and for a COMMAND without a command; the device gets a bare
            // negative acknowledgement.
            return new CMLProcessResult(false,
                                        new EVNACK().ToByteArray(),
                                        "Не удалось распознать сообщение");
        }

        #endregion
    }
}
