namespace QuariRo.Common.EventSources
{
    /// <summary>
    /// Represents the settings of the event source Barrier.
    /// </summary>
    public class BarrierEventSourceConfig : BaseEventSourceConfig
    {
        /// <summary>
        /// The Windows service name.
        /// </summary>
        public const string WindowsServiceName = "C.Nord Barrier Event Source";
        /// <summary>
        /// The Windows service title.
        /// </summary>
        public new const string WindowsServiceTitle = "C.Nord Barrier Event Source";
        /// <summary>
        /// The Windows service description.
        /// </summary>
        public new const string WindowsServiceDescription = "Security Center event source, Barrier protocol";

        /// <summary>
        /// Backing fields start at the same defaults CreateFromDB applies when a key is absent, so
        /// both creation paths agree.
        /// </summary>
        private uint m_objectNumber2007Shift;
        private uint m_logging;
        private uint m_eventFilteredTime = 60;
        private uint m_controlTime = 15;
        private uint m_useComPort = 1;
        private uint m_ComNumber = 1;
        private uint m_ComBaudRate = 115200;

        #region .ctor
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="QuariRo.Common.EventSources.BarrierEventSourceConfig"/>.
        /// </summary>
        /// <param name="type">Тип источника событий.</param>
        public BarrierEventSourceConfig(EventSourceType type)
        {
            // -1 marks a configuration not yet stored, since a stored one receives its id through
            // the other constructor.
            EventSourceId = -1;
            ServiceRestartRequired = false;
            EventSourceType = type;

            // Same default internal number as CreateFromDB uses when the parameter string has no
            // INTERNALNUMBER entry.
            InternalNumberField = 9001;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="QuariRo.Common.EventSources.BarrierEventSourceConfig"/>.
        /// </summary>
        /// <param name="eventSourceId">Идентификатор в БД.</param>
        /// <param name="host">Хост, к которому подключается источник событий, или 'любой хост', если соединение устанавливается самим источником.</param>
        /// <param name="port">Порт, к которому подключается источник событий, или 0, если соединение устанавливается самим источником.</param>
        /// <param name="channelNum">Номер канала.</param>
        /// <param name="objectNumber2000Shift">Номер объекта события 2000.</param>
        /// <param name="enabled">Состояние (вкл./выкл.).</param>
        /// <param name="name">Имя.</param>
        /// <param name="description">Описание.</param>
        /// <param name="isUseComPort">Признак того, подключен ли контроллер к Com порту ПК.</param>
        /// <param name="comNumber">Номер Com-порта к которому подключен контроллер</param>
        /// <param name="comBaudRate">Скорость обмена данными по Com-порту ПК.</param>
        public BarrierEventSourceConfig(int eventSourceId,
                                        string host,
                                        int port,
                                        uint internalNumber,
                                        uint channelNum,
                                        uint objectNumber2000Shift,
                                        uint objectNumber2007Shift,
                                        bool enabled,
                                        string name,
                                        string description,
                                        uint eventFilteredTime,
                                        uint controlTime,
                                        uint logging,
                                        uint isUseComPort,
                                        uint comNumber,
                                        uint comBaudRate) : this(host, port, internalNumber, channelNum, objectNumber2000Shift, objectNumber2007Shift, enabled, name, description, eventFilteredTime, controlTime, logging, isUseComPort, comNumber, comBaudRate)
        {
            // Assigned after the chained constructor runs, so the id overwrites whatever the base
            // constructors set.
            EventSourceId = eventSourceId;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="QuariRo.Common.EventSources.BarrierEventSourceConfig"/>.
        /// </summary>
        /// <param name="host">Хост, к которому подключается источник событий, или 'любой хост', если соединение устанавливается самим источником.</param>
        /// <param name="port">Порт, к которому подключается источник событий, или 0, если соединение устанавливается самим источником.</param>
        /// <param name="channelNumber">Номер канала.</param>
        /// <param name="objectNum2000Shift">Номер объекта события 2000.</param>
        /// <param name="isEnabled">Состояние (вкл./выкл.).</param>
        /// <param name="name">Имя.</param>
        /// <param name="description">Описание.</param>
        /// <param name="isUseComPort">Признак того, подключен ли контроллер к Com порту ПК.</param>
        /// <param name="comNumber">Номер Com-порта к которому подключен контроллер</param>
        /// <param name="comBaudRate">Скорость обмена данными по Com-порту ПК.</param>
        public BarrierEventSourceConfig(string host,
                                        int port,
                                        uint internalObjectNumber,
                                        uint channelNumber,
                                        uint objectNum2000Shift,
                                        uint objectNumber2007Shift,
                                        bool isEnabled,
                                        string name,
                                        string description,
                                        uint eventFilteredTime,
                                        uint controlTime,
                                        uint logging,
                                        uint isUseComPort,
                                        uint comNumber,
                                        uint comBaudRate) : base(host, port, internalObjectNumber, channelNumber, objectNum2000Shift, isEnabled, name, description)
        {
            // These go through the property setters, so a value differing from the field default
            // calls SetServiceToRestart; CreateFromDB clears the flag afterwards.
            ObjectNumber2007Shift = objectNumber2007Shift;
            EventFilteredTime = eventFilteredTime;
            ControlTime = controlTime;
            Logging = logging;
            UseComPort = isUseComPort;
            ComNumber = comNumber;
            ComBaudRate = comBaudRate;

        }
        #endregion
        #region IEventSourceConfig Members
        #region "Protocol specific"

        /// <summary>
        /// Gets the type of the connection.
        /// </summary>
        /// <value>The type of the connection.</value>
        public ChannelType ChannelType
        {
            // Always Ethernet, even when UseComPort selects the serial port; ToString writes
            // ChannelTypeField instead, which this getter does not read.
            get { return ChannelType.Ethernet; }
        }

        /// <summary>
        /// Every setter below follows one rule: only a real change requests a restart, and
        /// assigning the current value leaves the flag untouched.
        /// </summary>
        public uint InternalNumber
        {
            get { return InternalNumberField; }
            set
            {
                if (InternalNumberField != value)
                {
                    // The restart is requested before the field is written, so the flag is set
                    // before the new value is visible.
                    SetServiceToRestart();
                    InternalNumberField = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the ObjectNumber2000 shift.
        /// </summary>
        /// <value>The ObjectNumber2000 shift.</value>
        public uint ObjectNumber2000Shift
        {
            get { return ObjectNumberShiftField; }
            set
            {
                if (ObjectNumberShiftField != value)
                {
                    SetServiceToRestart();
                    ObjectNumberShiftField = value;
                }
            }
        }

        public uint ObjectNumber2007Shift
        {
            get { return m_objectNumber2007Shift; }
            set
            {
                // Each setter compares first, so saving an unchanged form does not force the
                // receiving service to restart.
                if (m_objectNumber2007Shift != value)
                {
                    SetServiceToRestart();
                    m_objectNumber2007Shift = value;
                }
            }
        }

        public uint EventFilteredTime
        {
            get { return m_eventFilteredTime; }
            set
            {
                if (m_eventFilteredTime != value)
                {
                    SetServiceToRestart();
                    m_eventFilteredTime = value;
                }
            }
        }
        public uint ControlTime
        {
            get { return m_controlTime; }
            set
            {
                if (m_controlTime != value)
                {
                    SetServiceToRestart();
                    m_controlTime = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the flag that a controller indicates is connected to the COM port PC.
        /// </summary>
        /// <value>Флаг, показывающий, что контроллер подключен к COM порту ПК.</value>
        public uint UseComPort
        {
            get { return m_useComPort; }
            set
            {
                // Non-zero selects the serial port (default 1); stored as uint to match the
                // numeric USECOM value in the parameter string.
                if (m_useComPort != value)
                {
                    SetServiceToRestart();
                    m_useComPort = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Com-port, indicates is connected to the controller, number.
        /// </summary>
        /// <value>Номер Com-порта к которому подключен контроллер.</value>
        public uint ComNumber
        {
            get { return m_ComNumber; }
            set
            {
                if (m_ComNumber != value)
                {
                    SetServiceToRestart();
                    m_ComNumber = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the COM port speed PC.
        /// </summary>
        /// <value>Скорость обмена данными по COM порту ПК.</value>
        public uint ComBaudRate
        {
            get { return m_ComBaudRate; }
            set
            {
                // Default 115200 baud; the value is not checked against the rates a serial port
                // accepts.
                if (m_ComBaudRate != value)
                {
                    SetServiceToRestart();
                    m_ComBaudRate = value;
                }
            }
        }

        public uint Logging
        {
            get { return m_logging; }
            set
            {
                // Changing logging also restarts the service, like every other protocol setting
                // here.
                if (m_logging != value)
                {
                    SetServiceToRestart();
                    m_logging = value;
                }
            }
        }

        #endregion
        #endregion

        public static BarrierEventSourceConfig CreateFromDB(int eventSourceId, string name, string description, bool enabled, string paramsSource, EventSourceType eventSourceType)
        {
            // значения по умолчанию
            var host = AnyHost;
            // With no PORT key, the port is random in 1..65534 (Next's upper bound is exclusive),
            // so two loads of the same string can differ.
            var port = new System.Random().Next(1, 65535);

            uint internalNumber = 9001;
            uint channelNum = 1;
            uint objNum2000Shift = 0;
            uint objNum2007Shift = 0;
            uint eventFilteredTime = 60;
            uint controlTime = 15;
            uint logging = 0;
            uint useComPort = 1;
            uint comNumber = 1;
            uint comBaudRate = 115200;

            // Empty pieces such as a trailing ';' are skipped, but a null paramsSource throws.
            foreach (var pair in paramsSource.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                // A piece without '=' leaves name_value with one element, and a known key then
                // throws IndexOutOfRangeException; a value containing '=' is cut at the first '='.
                var name_value = pair.Split('=');

                // Only the key is trimmed; values go to uint.Parse as they are, which allows
                // surrounding whitespace but throws FormatException or OverflowException on bad or
                // negative input.
                switch (name_value[0].ToUpper().Trim())
                {
                    case "INTERNALNUMBER":
                        internalNumber = uint.Parse(name_value[1]);
                        break;
                    case "COMMCHANNELNUM":
                        channelNum = uint.Parse(name_value[1]);
                        break;
                    case "OBJNUM2000SHIFT":
                        objNum2000Shift = uint.Parse(name_value[1]);
                        break;

                    case "OBJNUM2007SHIFT":
                        objNum2007Shift = uint.Parse(name_value[1]);
                        break;
                    case "EVENTFILTEREDTIME":
                        eventFilteredTime = uint.Parse(name_value[1]);
                        break;
                    case "CONTROLTIME":
                        controlTime = uint.Parse(name_value[1]);
                        break;
                    case "PORT":
                        port = int.Parse(name_value[1]);
                        break;
                    case "HOST":
                        host = name_value[1];
                        break;
                    case "LOGGING":
                        logging = uint.Parse(name_value[1]);
                        break;
                    case "USECOM":
                        useComPort = uint.Parse(name_value[1]);
                        break;
                    case "COMNUMBER":
                        comNumber = uint.Parse(name_value[1]);
                        break;
                    case "COMBAUDRATE":
                        comBaudRate = uint.Parse(name_value[1]);
                        break;
                    // Unknown keys, including ChannelType written by ToString, are ignored so
                    // older or newer strings still load.
                    default:
                        continue;
                }
            }
            // ServiceRestartRequired is reset after construction, because the constructor's setter
            // calls may already have set it for non-default values.
            return new BarrierEventSourceConfig(eventSourceId, host, port, internalNumber, channelNum, objNum2000Shift, objNum2007Shift, enabled, name, description, eventFilteredTime, controlTime, logging, useComPort, comNumber, comBaudRate)
            {
                EventSourceType = eventSourceType,
                ServiceRestartRequired = false
            };
        }
        
        /// <summary>
        /// Produces a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Produces the keys CreateFromDB reads, so a config survives a round trip; ChannelType
            // is written as an index but not read back.
            return string.Format("InternalNumber={0};CommChannelNum={1};ChannelType={2};ObjNum2000Shift={3};ObjNum2007Shift={4};EventFilteredTime={5};ControlTime={6};UseCom={7};ComNumber={8};ComBaudRate={9};Host={10};Port={11};Logging={12}", InternalNumberField, ChannelNumField, ChannelTypeField.Index, ObjectNumber2000Shift, ObjectNumber2007Shift, EventFilteredTime, ControlTime, UseComPort, ComNumber, ComBaudRate, HostField, PortField, Logging);
        }

    }
}
