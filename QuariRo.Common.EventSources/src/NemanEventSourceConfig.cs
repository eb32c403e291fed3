/*
 * Holds the settings of one device-family event source: the base settings plus a server id and a
 * reconnect filter interval, with the channel type always reported as GPRS. CreateFromDB parses
 * the semicolon-separated KEY=value Params string, keeps a default for each absent key, and passes
 * the values through the constructor chain. The property setters there replace out-of-range
 * numbers with defaults. ToString writes the keys back in the same format. ChannelType is written
 * but ignored by the parser.
 */
using System;
using System.Linq;

namespace QuariRo.Common.EventSources
{
    /// <summary>
    /// Параметры источника событий для приборов "Неман"
    /// </summary>
    public class NemanEventSourceConfig : BaseEventSourceConfig
    {
        #region Constants

        public const string WindowsServiceName = "C.Nord Neman Event Source";
        public const string WindowsServiceTitle = "C.Nord Neman Event Source";
        public const string WindowsServiceDescription = "Security Center event source, Neman protocol";
        /// <summary>
        /// ReconnectFilterInterval uses this when a value falls outside 0..300, and the field
        /// starts with it.
        /// </summary>
        private const int DEFAULT_RECONNECT_FILTER_INTERVAL = 120;
        /// <summary>
        /// ServerId falls back to this when a value falls outside 0..9999999.
        /// </summary>
        private const int DEFAULT_SERVER_ID = 0;

        #endregion

        #region Private fields

        private int m_serverId;
        private int m_reconnectFilterInterval = DEFAULT_RECONNECT_FILTER_INTERVAL;

        #endregion

        #region Constructors

        /// <summary>
        /// This sets InternalNumberField directly rather than through InternalNumber, so building
        /// the object does not call SetServiceToRestart.
        /// </summary>
        public NemanEventSourceConfig(EventSourceType type)
        {
            EventSourceId = -1;
            ServiceRestartRequired = false;
            EventSourceType = type;
            InternalNumberField = 9001;
        }

        /// <summary>
        /// Chains to the constructor below and sets EventSourceId only after the base and that
        /// constructor have run.
        /// </summary>
        public NemanEventSourceConfig(
            int eventSourceId,
            string host,
            int port,
            uint internalNumber,
            uint channelNum,
            uint objectNumberShift,
            bool enabled,
            string name,
            string description,
            int serverId,
            int reconnectFilterInterval)
            : this(
            host,
            port,
            internalNumber,
            channelNum,
            objectNumberShift,
            enabled,
            name,
            description,
            serverId,
            reconnectFilterInterval)
        {
            EventSourceId = eventSourceId;
        }

        public NemanEventSourceConfig(
            string host,
            int port,
            uint internalObjectNumber,
            uint channelNumber,
            uint objectNumShift,
            bool isEnabled,
            string name,
            string description,
            int serverId,
            int reconnectFilterInterval)
            : base(
            host,
            port,
            internalObjectNumber,
            channelNumber,
            objectNumShift,
            isEnabled,
            name,
            description)
        {
            // Assigned through the properties, so their range checks also apply to constructor
            // arguments.
            ServerId = serverId;
            ReconnectFilterInterval = reconnectFilterInterval;
        }

        #endregion

        #region Instance properties

        /// <summary>
        /// Returns GPRS whatever the base stores. ToString, by contrast, writes
        /// ChannelTypeField.Index.
        /// </summary>
        public ChannelType ChannelType
        {
            get { return ChannelType.GPRS; }
        }

        public uint InternalNumber
        {
            get { return InternalNumberField; }

            set
            {
                // Only a real change marks the service for restart. Assigning the same number
                // leaves the restart flag as it is.
                if (InternalNumberField != value)
                {
                    SetServiceToRestart();
                    InternalNumberField = value;
                }
            }
        }

        public int ReconnectFilterInterval
        {
            get { return m_reconnectFilterInterval; }
            // Example: 0 and 300 are kept, while 301 or -5 become 120.
            set { m_reconnectFilterInterval = (value >= 0 && value <= 300) ? value : DEFAULT_RECONNECT_FILTER_INTERVAL; }
        }

        public int ServerId
        {
            get { return m_serverId; }
            // Example: 1234567 is kept, while 10000000 or -1 become 0. Seven digits is also the
            // width ToString pads to.
            set { m_serverId = (value >= 0 && value <= 9999999) ? value : DEFAULT_SERVER_ID; }
        }

        #endregion

        #region Static methods

        public static NemanEventSourceConfig CreateFromDB(int eventSourceId, string name, string description, bool enabled, string paramsSource, EventSourceType eventSourceType)
        {
            var host = AnyHost;
            // Without a PORT entry the port is random within 1..65534, since Next excludes its
            // upper bound. Without a HOST entry the host is AnyHost.
            var port = new Random().Next(1, 65535);
            var internalNumber = (uint)9001;
            var commChannelNumber = (uint)1;
            var objNumShift = (uint)0;

            var serverId = DEFAULT_SERVER_ID;
            var reconnectFilterInterval = DEFAULT_RECONNECT_FILTER_INTERVAL;

            // Example: "Host=srv;Port=5000;ServerId=42" gives host srv, port 5000 and serverId 42.
            // Keys match case-insensitively through ToUpper, and unknown keys are skipped. A known
            // key without '=' throws IndexOutOfRangeException, and a number that will not parse
            // throws FormatException.
            var splitSource = paramsSource.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var pair in splitSource)
            {
                var prop = pair.Split(new[] { '=' });
                switch (prop[0].ToUpper())
                {
                    case "INTERNALNUMBER":
                        internalNumber = uint.Parse(prop[1]);
                        break;

                    case "COMMCHANNELNUM":
                        commChannelNumber = uint.Parse(prop[1]);
                        break;

                    case "OBJNUMSHIFT":
                        objNumShift = uint.Parse(prop[1]);
                        break;

                    case "PORT":
                        port = int.Parse(prop[1]);
                        break;

                    case "HOST":
                        host = prop[1];
                        break;

                    case "SERVERID":
                        serverId = int.Parse(prop[1]);
                        break;

                    case "RECONNECTFILTERINTERVAL":
                        reconnectFilterInterval = int.Parse(prop[1]);
                        break;
				}
            }

            // The object initializer runs after all constructors, so a loaded config is tagged
            // with the given type. It is also not marked for restart, whatever the constructors
            // set.
            return new NemanEventSourceConfig(
                eventSourceId,
                host,
                port,
                internalNumber,
                commChannelNumber,
                objNumShift,
                enabled,
                name,
                description,
                serverId,
                reconnectFilterInterval)
                {
                    EventSourceType = eventSourceType,
                    ServiceRestartRequired = false
                };
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            // ServerId is zero-padded to seven digits, so 42 is written as 0000042, which
            // int.Parse reads back as 42. Example output:
            // InternalNumber=9001;CommChannelNum=1;ObjNumShift=0;Host=srv;Port=5000;ChannelType=5;ServerId=0000042;ReconnectFilterInterval=120.
            return string.Format("InternalNumber={0};CommChannelNum={1};ObjNumShift={2};Host={3};Port={4};ChannelType={5};ServerId={6:0000000};ReconnectFilterInterval={7}",
                InternalNumberField, ChannelNumField, ObjectNumberShiftField, HostField, PortField, ChannelTypeField.Index, ServerId, ReconnectFilterInterval);
        }

        #endregion
    }
}
