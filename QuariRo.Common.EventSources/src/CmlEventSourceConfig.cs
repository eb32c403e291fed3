/*
 * Extends the shared event-source settings with a crypto method and a ping interval kept within
 * 5–1800, defaulting to 90. Its constructors validate the same ranges as the base class and write
 * backing fields directly, so a new instance does not ask for a restart. CreateFromDB parses a
 * stored Params string by key and builds the instance through the validating constructors. It then
 * sets ChannelType and clears the restart flag that setter may raise. ToString writes the settings
 * back in a form CreateFromDB reads, adding CryptoMethod for every type except one.
 */
namespace QuariRo.Common.EventSources
{
    using System;

    using QuariRo.Common.EventSources.Attributes;
    using QuariRo.Common.EventSources.DB;

    public class CmlEventSourceConfig : BaseEventSourceConfig
    {
        public const string WindowsServiceNameCml = "C.Nord CML Event Source";
        public const string WindowsServiceTitleCml = "C.Nord CML Event Source";
        public const string WindowsServiceDescriptionCml = "Security Center event source, CML protocol";

        public const string WindowsServiceNameJupiter = "C.Nord Jupiter Event Source";
        public const string WindowsServiceTitleJupiter = "C.Nord Jupiter Event Source";
        public const string WindowsServiceDescriptionJupiter = "Security Center event source, Yupiter PK-4 protocol";

        /// <summary>
        /// Replaces any ping interval outside the accepted range, and is the value m_pingInterval
        /// holds until something changes it.
        /// </summary>
        private const uint DEFAULT_PING_INTERVAL = 90;
        
        /// <summary>
        /// Assigned only through the range check or this default, so it always lies within 5–1800.
        /// </summary>
        private uint m_pingInterval = DEFAULT_PING_INTERVAL;

        public CmlEventSourceConfig(EventSourceType type)
        {
            // This constructor defaults CryptoMethod to 1, whereas CreateFromDB uses 0 when the
            // key is absent.
            this.CryptoMethod = 1;
            this.EventSourceId = -1;
            this.ServiceRestartRequired = false;
            this.EventSourceType = type;
        }

        public CmlEventSourceConfig(
            string host,
            int port, 
            uint internalObjectNumber, 
            uint channelNumber,
            uint objectNumShift,
            bool isEnabled, 
            string name,
            string description,
            uint cryptoMethod) : base()
        {
            this.EventSourceId = -1;
            this.ServiceRestartRequired = false;

            // These are the same checks and messages as the base validating constructor, repeated
            // because base() is chained instead. Each throws ArgumentOutOfRangeException before
            // any field is written, and the fields are then set directly, so no restart is
            // flagged.
            if (internalObjectNumber < 1 || internalObjectNumber > 99999)
            {
                throw new ArgumentOutOfRangeException("internalObjectNumber", "Внутренний номер объекта должен быть в диапазоне 1 – 99999");
            }
            if (channelNumber < 1 || channelNumber > 255)
            {
                throw new ArgumentOutOfRangeException("channelNumber", "Номер канала связи должен быть в диапазоне 1 – 255");
            }
            if (objectNumShift > 900000)
            {
                throw new ArgumentOutOfRangeException("objectNumShift", "Сдвиг номеров объектов должен быть в диапазоне 0 – 900000");
            }
            if (port < 1 || port > 65535)
            {
                throw new ArgumentOutOfRangeException("port", "Порт должен быть в диапазоне 1 – 65535");
            }
            if (string.IsNullOrEmpty(host))
            {
                throw new ArgumentOutOfRangeException("host", "Сетевой интерфейс не должен быть пустым");
            }

            this.ChannelNumField = channelNumber;
            this.Description = description;
            this.EnabledField = isEnabled;
            this.HostField = host;
            this.InternalNumberField = internalObjectNumber;
            this.ObjectNumberShiftField = objectNumShift;
            this.PortField = port;
            this.Name = name;
            this.CryptoMethod = cryptoMethod;
        }

        public CmlEventSourceConfig(
            int eventSourceId, 
            string host, 
            int port, 
            uint internalNumber, 
            uint channelNum,
            uint objectNumberShift, 
            bool enabled, 
            string name, 
            string description, 
            uint cryptoMethod)
            : this(host, port, internalNumber, channelNum, objectNumberShift, enabled, name, description, cryptoMethod)
        {
            this.EventSourceId = eventSourceId;
        }

        public CmlEventSourceConfig(
            int eventSourceId,
            string host, 
            int port, 
            uint internalNumber, 
            uint channelNum,
            uint objectNumberShift, 
            bool enabled, 
            string name, 
            string description,
            uint cryptoMethod,
            uint pingInterval)
            :
            this(eventSourceId, host, port, internalNumber, channelNum, objectNumberShift, enabled, name, description, cryptoMethod)
        {
           // An out-of-range interval is replaced rather than rejected: 3 or 2000 becomes 90,
           // while 60 is kept.
           m_pingInterval = CheckPingInterval(pingInterval) ? pingInterval : DEFAULT_PING_INTERVAL;
        }

        #region Properties

        /// <summary>
        /// Unlike the other settings, assigning this does not flag a restart.
        /// </summary>
        public uint CryptoMethod { get; set; }

        public uint PingInterval
        {
            get
            {
                return m_pingInterval;
            }
            set
            {
                // Clamped before the equality check, so setting 3 while the value is 90 changes
                // nothing and flags no restart.
                value = CheckPingInterval(value) ? value : DEFAULT_PING_INTERVAL;
                if (m_pingInterval == value)
                {
                    return;
                }

                SetServiceToRestart();

                m_pingInterval = value;
            }
        }

        #endregion Properties

        #region Methods

        public static CmlEventSourceConfig CreateFromDB(
            int eventSourceId, 
            string name, 
            string description, 
            bool enabled,
            string paramsSource, 
            EventSourceType eventSourceType)
        {
            string tempHost = AnyHost;
            // The random port is used only when Params has no Port key. Stored values outside the
            // constructor ranges, such as Port=0 or InternalNumber=0, throw
            // ArgumentOutOfRangeException when the instance is built below.
            int tempPort = new Random().Next(1, 65535);
            uint tempInternalNumber = 9000;
            uint tempChannelNum = 1;
            uint cryptoMethod = 0;
            uint tempPingInterval = DEFAULT_PING_INTERVAL;
            uint tempShift = 0;
            int tempChannelType = 0;

            // InternalNumber=N;CommChannelNum=N;ObjNumShift=N;Host=0.0.0.0;Port=N;ChannelType=0
            string[] parameters = paramsSource.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string param in parameters)
            {
                // Split has no limit, so a value containing '=' keeps only the text before its
                // second '='. A recognized key without '=' throws IndexOutOfRangeException, while
                // unknown keys are ignored. A repeated key overwrites the earlier one, so the last
                // occurrence wins, unlike DeserializeProperties.
                string[] pair = param.Split('=');
                switch (pair[0].ToUpper())
                {
                    case "INTERNALNUMBER":
                        {
                            // Malformed numbers throw FormatException and negative ones
                            // OverflowException, here rather than in the range checks.
                            tempInternalNumber = UInt32.Parse(pair[1]);
                            break;
                        }
                    case "COMMCHANNELNUM":
                        {
                            tempChannelNum = UInt32.Parse(pair[1]);
                            break;
                        }
                    case "OBJNUMSHIFT":
                        {
                            tempShift = UInt32.Parse(pair[1]);
                            break;
                        }
                    case "PORT":
                        {
                            tempPort = Int32.Parse(pair[1]);
                            break;
                        }
                    case "HOST":
                        {
                            tempHost = pair[1];
                            break;
                        }
                    case "CRYPTOMETHOD":
                        {
                            cryptoMethod = UInt32.Parse(pair[1]);
                            break;
                        }
                    // Both spellings feed the same value; whichever appears last wins.
                    case "PING_INTERVAL":
                        {
                            tempPingInterval = UInt32.Parse(pair[1]);
                            break;
                        }
                    case "PINGINTERVAL":
                        {
                            tempPingInterval = UInt32.Parse(pair[1]);
                            break;
                        }

                    case "CHANNELTYPE":
                        {
                            tempChannelType = Int32.Parse(pair[1]);
                            break;
                        }
                }
            }

            CmlEventSourceConfig result;
            // Zero selects the constructor without an interval, which leaves the field default of
            // 90; a positive value goes through the range check. For example, 0 and 3 both end as
            // 90, while 120 stays 120.
            if (tempPingInterval > 0)
            {
                result = new CmlEventSourceConfig(
                    eventSourceId,
                    tempHost,
                    tempPort,
                    tempInternalNumber,
                    tempChannelNum,
                    tempShift,
                    enabled,
                    name,
                    description,
                    cryptoMethod,
                    tempPingInterval);
            }
            else
            {
                result = new CmlEventSourceConfig(
                    eventSourceId,
                    tempHost,
                    tempPort,
                    tempInternalNumber,
                    tempChannelNum,
                    tempShift,
                    enabled,
                    name,
                    description,
                    cryptoMethod);
            }

            result.EventSourceType = eventSourceType;
            // ChannelType is set through its setter, which may flag a restart, so the flag is
            // cleared right after.
            result.ChannelType = ChannelType.GetByIndex(tempChannelType);
            result.ServiceRestartRequired = false;
            return result;
        }

        public override string ToString()
        {
            
            return string.Format("{0}{1}{2}", 
                base.ToString(),
                    !ReferenceEquals(this.EventSourceType, EventSourceType.JupiterEventSourceType) ?
                    string.Format(";CryptoMethod={0}", this.CryptoMethod) :
                    string.Empty,
                PingInterval > 0 ? string.Format(";PingInterval={0}", PingInterval) : string.Empty);
        }

        #endregion Methods
    }
}
