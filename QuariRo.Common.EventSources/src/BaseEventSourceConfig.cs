/*
 * Holds the settings shared by event sources: listening host and port, internal object number,
 * channel number and type, object-number shift and enabled state. It can load them from a database
 * row, whose Params string is matched to alias-marked properties by reflection. Property setters
 * raise ServiceRestartRequired whenever a value actually changes, while constructors, Enable and
 * Disable write the backing fields directly, so the row constructors clear the flag after
 * deserializing. GetEndPoint turns Host and Port into a bindable endpoint.
 * TestConflictedConfigurations checks a candidate against existing configurations, using the
 * effective host and port of TCP-based and barrier sources.
 */
namespace QuariRo.Common.EventSources
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Text;

    using QuariRo.Common.EventSources.Attributes;
    using QuariRo.Common.EventSources.Configurations.TransportProtocol;
    using QuariRo.Common.EventSources.DB;

    #region Base Config
    
    public abstract class BaseEventSourceConfig
    {
        #region Public constants
        /// <summary>
        /// Any host
        /// </summary>
        public const string AnyHost = "0.0.0.0";
        #endregion
        #region Constants
        /// <summary>
        /// Inclusive bounds used by CheckPingInterval; CmlEventSourceConfig replaces any interval
        /// outside 5–1800 with its own default instead of rejecting it.
        /// </summary>
        protected const int MinPingInterval = 5;
        protected const int MaxPingInterval = 1800;
        #endregion
        #region Private fields
        /// <summary>
        /// Backing fields are protected so derived constructors can assign them without going
        /// through the setters, which would flag a restart.
        /// </summary>
        protected bool EnabledField;
        protected uint ObjectNumberShiftField;
        #endregion
        #region Protected fields
        protected ChannelType ChannelTypeField = ChannelType.GPRS;
        protected string HostField = AnyHost;
        protected uint InternalNumberField = 9000;
        protected uint ChannelNumField = 1;
        /// <summary>
        /// The default port is random in 1–65534 because Random.Next excludes its upper bound; it
        /// stays only when no constructor or parsed parameter overrides it.
        /// </summary>
        protected int PortField = new Random().Next(1, 65535);
        #endregion
        #region Constructors
        protected BaseEventSourceConfig()
        {
            this.Description = string.Empty;
            this.Name = string.Empty;
        }
        protected BaseEventSourceConfig(
            string host, 
            int port, 
            uint internalObjectNumber, 
            uint channelNumber,
            uint objectNumShift, 
            bool isEnabled, 
            string name, 
            string description)
        {
            this.EventSourceId = -1;
            this.ServiceRestartRequired = false;

            // Every check throws ArgumentOutOfRangeException before any field is written; a null
            // or empty host is rejected too. Fields are then assigned directly, so construction
            // never flags a restart.
            CheckInternalObjectNumber(internalObjectNumber);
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
        }

        protected BaseEventSourceConfig(EventSource row)
        {
            #region code
            this.EventSourceId = row.EventSourceID;
            this.Name = row.Name;
            this.Description = row.Description;
            // A null Enabled column means disabled.
            this.EnabledField = row.Enabled ?? default(bool);
            this.DeserializeProperties(row.Params);
            // Cleared after the aliased setters ran, so a freshly loaded config asks for no restart.
            this.ServiceRestartRequired = false;
            #endregion
        }

        protected BaseEventSourceConfig(DSEventSource.EventSourceRow row)
        {
            #region code
            // A null id becomes -1, the same value the validating constructor assigns.
            this.EventSourceId = row.IsEventSourceIdNull() ? -1 : row.EventSourceId;
            this.Name = row.Title;
            this.Description = row.Description;
            this.EnabledField = row.Enabled;
            this.DeserializeProperties(row.Params);
            this.ServiceRestartRequired = false;
            #endregion
        }

        /// <summary>
        /// Fills public properties marked with AliasAttribute from a "Key=Value;Key=Value" string.
        /// Keys match case-insensitively; empty entries between ';' are skipped. An entry without
        /// '=' throws IndexOutOfRangeException; a value may itself contain '='. With duplicate keys, the first occurrence wins. In this class Host, Port and
        /// Enabled carry no alias, so they are not set here.
        /// </summary>
        private void DeserializeProperties(string paramseters)
        {
            #region code
            // A null Params string throws NullReferenceException here. For example,
            // "InternalNumber=12;CommChannelNum=3;ChannelType=1" sets InternalNumber to 12,
            // ChannelNum to 3 and ChannelType to GetByIndex(1), and each changed value flags a
            // restart.
            var parameters = paramseters.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var pairs = parameters.Select(a => a.Split(new[] { '=' }, 2)).Select(a => new KeyValuePair<string, string>(a[0].ToUpper(), a[1])).ToList();

            // For each property, aliases are tried in declared order, and the first alias present
            // in the string decides the value.
            foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).ToList())
            {
                var attribute = propertyInfo.GetCustomAttributes(typeof(AliasAttribute), false).FirstOrDefault() as AliasAttribute;
                if (attribute != null)
                {
                    foreach (var alias in attribute.Alias)
                    {
                        var tmpStringValue = pairs.FirstOrDefault(a => a.Key == alias.ToUpper()).Value;
                        if (tmpStringValue != null)
                        {
                            // Enum.Parse accepts a member name or a numeric string and throws
                            // ArgumentException for anything else.
                            if (propertyInfo.PropertyType.IsEnum)
                            {
                                propertyInfo.SetValue(this, (int)Enum.Parse(propertyInfo.PropertyType, tmpStringValue), null);
                                break;
                            }

                            // ChannelType is a class with an index rather than an enum, so its
                            // stored index is mapped back through ChannelType.GetByIndex, matching
                            // the index that ToString writes.
                            if (propertyInfo.PropertyType.Name == "ChannelType")
                            {
                                propertyInfo.SetValue(this, ChannelType.GetByIndex(int.Parse(tmpStringValue)), null);
                                break;
                            }

                            // Other types go through Convert.ChangeType with the current culture;
                            // for a uint property, a non-numeric value throws FormatException and
                            // a negative one OverflowException.
                            propertyInfo.SetValue(this, Convert.ChangeType(tmpStringValue, propertyInfo.PropertyType), null);
                            break;
                        }
                    }
                }
            }
            #endregion
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Each aliased setter flags a restart only when the value differs, so assigning the
        /// current value again during deserialization changes nothing.
        /// </summary>
        [Alias("CommChannelNum")]
        public uint ChannelNum
        {
            get
            {
                return this.ChannelNumField;
            }

            set
            {
                if (this.ChannelNumField != value)
                {
                    this.SetServiceToRestart();
                    this.ChannelNumField = value;
                }
            }
        }

        [Alias("ChannelType")]
        public ChannelType ChannelType
        {
            get
            {
                return this.ChannelTypeField;
            }
            
            set
            {
                // Comparison is by reference, so a different ChannelType instance counts as a
                // change even if it looks equal.
                if (ReferenceEquals(this.ChannelTypeField, value))
                {
                    return;
                }
            
                this.SetServiceToRestart();
                this.ChannelTypeField = value;
            }
        }

        public string Description { get; set; }

        public bool Enabled
        {
            get
            {
                return this.EnabledField;
            }

            set
            {
                if (this.EnabledField == value)
                {
                    return;
                }
            
                this.SetServiceToRestart();
                this.EnabledField = value;
            }
        }

        public int EventSourceId { get; set; }

        public EventSourceType EventSourceType { get; set; }

        public string Host
        {
            get
            {
                return this.HostField;
            }

            set
            {
                if (this.HostField == value)
                {
                    return;
                }
            
                this.SetServiceToRestart();
                this.HostField = value;
            }
        }

        [Alias("InternalNumber")]
        public uint InternalNumber
        {
            get
            {
                return this.InternalNumberField;
            }
            
            set
            {
                if (this.InternalNumberField != value)
                {
                    this.SetServiceToRestart();
                    this.InternalNumberField = value;
                }
            }
        }

        /// <summary>
        /// Recomputed on every read through GetEndPoint, which may perform a DNS lookup.
        /// </summary>
        public IPEndPoint LocalEndPoint
        {
            get
            { 
                return GetEndPoint(this);
            }
        }

        public string Name { get; set; }

        [Alias("ObjNumShift")]
        public uint ObjectNumberShift
        {
            get
            {
                return this.ObjectNumberShiftField;
            }

            set
            {
                if (this.ObjectNumberShiftField != value)
                {
                    this.SetServiceToRestart();
                    this.ObjectNumberShiftField = value;
                }
            }
        }

        public int Port
        {
            get
            {
                return this.PortField;
            }
            
            set
            {
                if (this.PortField == value)
                {
                    return;
                }
            
                this.SetServiceToRestart();
                this.PortField = value;
            }
        }

        public bool ServiceRestartRequired { get; set; }

        #endregion
        #region Public methods
        public static IPEndPoint GetEndPoint(BaseEventSourceConfig config)
        {
            #region code

            IPEndPoint localEndPoint;
            string host = config.Host;
            // A port of 0 falls back to 8300; the constructors reject 0, but the Port setter does
            // not.
            int port = config.Port == 0 ? 8300 : config.Port;

            if (string.Equals(host, AnyHost))
            {
                localEndPoint = new IPEndPoint(IPAddress.Any, port);
            }
            else
            {
                IPAddress address;
                address = IPAddress.TryParse(host, out address) ? address : Dns.GetHostAddresses(host).FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
                // A name that resolves to no IPv4 address binds to all interfaces instead;
                // Dns.GetHostAddresses throws SocketException for a name it cannot resolve.
                localEndPoint = address == null ? new IPEndPoint(IPAddress.Any, port) : new IPEndPoint(address, port);
            }

            return localEndPoint;
            #endregion
        }

        /// <summary>
        /// Проверка конфигурации на коллизии
        /// </summary>
        /// <param name="test">Тестируемая конфигурация</param>
        /// <param name="existsSourceConfigs">Существующие конфигурации</param>
        /// <param name="conflictInterfaces">Конфликтующие сетевые интерфейсы</param>
        /// <returns>Результат теста</returns>
        public static bool TestConflictedConfigurations(BaseEventSourceConfig test, IEnumerable<BaseEventSourceConfig> existsSourceConfigs, out string conflictInterfaces)
        {
            #region code
            // For a Common source the effective endpoint is its TCP transport's host and port, not
            // the base Host and Port. Non-TCP transports and barriers on a COM port take no
            // network port and return true at once.
            int testPort = test.Port;
            string testHost = test.Host;

            if (test is CommonEventSourceConfig common)
            {
                if (common.TransportProtocol is TcpIpTransportProtocolConfiguration tcp)
                {
                    testPort = tcp.Port;
                    testHost = tcp.Host;
                }
                else
                {
                    conflictInterfaces = null;
                    return true;
                }
            }
            else if (test is BarrierEventSourceConfig barrier)
            {
                if (barrier.UseComPort == 1)
                {
                    conflictInterfaces = null;
                    return true;
                }
            }
            
            // An existing entry conflicts only if its EventSourceId differs, both configs are
            // enabled, and its effective port equals the test port. Barriers count only when
            // UseComPort is 0, and Common sources only with a TCP transport. A disabled test
            // config therefore never conflicts.
            IEnumerable<BaseEventSourceConfig> sourceConfigs = existsSourceConfigs.Where(
                e => e.EventSourceId != test.EventSourceId &&
                     e.Enabled && test.Enabled &&
                     ((!(e is BarrierEventSourceConfig) && 
                       !(e is CommonEventSourceConfig) && 
                       e.Port == testPort) || (
                       e is BarrierEventSourceConfig barrier && 
                       barrier.UseComPort == 0 && 
                       e.Port == testPort) || (
                       e is CommonEventSourceConfig com && 
                       com.TransportProtocol is TcpIpTransportProtocolConfiguration tcp && 
                       tcp.Port == testPort)));

            List<BaseEventSourceConfig> conflicted;
            if (string.Equals(testHost, AnyHost))
            {
                conflicted = sourceConfigs.Select(e => e).ToList();
            }
            else
            {
                conflicted =
                    sourceConfigs.Where(e => (((e as CommonEventSourceConfig)?.TransportProtocol as TcpIpTransportProtocolConfiguration)?.Host ?? e.Host) is string host &&
                                             (string.Equals(host.ToUpper(), testHost.ToUpper()) || string.Equals(host, AnyHost)))
                    .Select(e => e)
                    .ToList();
            }
            

            // Если был найден хотя бы один конфликт - возвращаем false
            if (conflicted.Any())
            {
                StringBuilder builder = new StringBuilder();
                foreach (BaseEventSourceConfig config in conflicted)
                {
                    if (config is CommonEventSourceConfig commonConfig && commonConfig.TransportProtocol is TcpIpTransportProtocolConfiguration tcpConfig)
                    {
                        builder.AppendFormat("{3}{0} ({1}:{2})", config.Name, tcpConfig.Host, tcpConfig.Port, Environment.NewLine);
                    }
                    else
                    {
                        builder.AppendFormat("{3}{0} ({1}:{2})", config.Name, config.Host, config.Port, Environment.NewLine);
                    }
                }

                conflictInterfaces = builder.ToString();
                return false;
            }

            // Конфликтующих сетевых интерфейсов нет, возвращаем true
            conflictInterfaces = null;
            return true;
            #endregion
        }

        /// <summary>
        /// Выключить источник событий
        /// </summary>
        public void Disable()
        {
            #region code
            // Writes the field directly, so unlike the Enabled setter it does not flag a restart.
            this.EnabledField = false;
            #endregion
        }

        /// <summary>
        /// Включить источник событий
        /// </summary>
        public void Enable()
        {
            #region code
            // Like Disable, this bypasses the setter and leaves ServiceRestartRequired unchanged.
            this.EnabledField = true;
            #endregion
        }

        public override string ToString()
        {
            #region code
            // Writes the Key=Value form with ChannelType as its index. Host and Port have no
            // alias, so DeserializeProperties never reads them back, though
            // CmlEventSourceConfig.CreateFromDB does. There is no trailing ';', so subclasses
            // prefix their extra keys with one.
            return string.Format("InternalNumber={0};", this.InternalNumberField) +
                string.Format("CommChannelNum={0};", this.ChannelNumField) +
                string.Format("ObjNumShift={0};", this.ObjectNumberShiftField) +
                string.Format("Host={0};", this.HostField) +
                string.Format("Port={0};", this.PortField) +
                string.Format("ChannelType={0}", this.ChannelTypeField.Index);
            #endregion
        }

        protected bool CheckPingInterval(uint value)
        {
            #region code
            // Inclusive check: 5 and 1800 pass, 4 and 1801 fail.
            return value >= MinPingInterval && value <= MaxPingInterval;
            #endregion
        }

        protected void SetServiceToRestart()
        {
            #region code
            // Called by every change-detecting setter; within this class only the row constructors
            // clear the flag again.
            this.ServiceRestartRequired = true;
            #endregion
        }

        #region Private methods
        private static void CheckInternalObjectNumber(uint internalObjectNumber)
        {
            // Used only by the validating constructor; CmlEventSourceConfig repeats the same range
            // check inline.
            if (internalObjectNumber < 1 || internalObjectNumber > 99999)
            {
                throw new ArgumentOutOfRangeException("internalObjectNumber", "Внутренний номер объекта должен быть в диапазоне 1 – 99999");
            }
        }
        #endregion

        #endregion
    }
    
    #endregion
}
