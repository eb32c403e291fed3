namespace QuariRo.Common.EvMan
{
	using System;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Timers;

	using QuariRo.Common.EventSources;
	using QuariRo.Common.Logging;

	using Timer = System.Timers.Timer;

	/// <summary>
	/// Реализует логику передачи кодов событий на Менеджер событий через TCP.
	/// </summary>
	public sealed class EvManMessenger
	{
		#region <--- Поля и константы --->

		/// <summary>
		/// Milliseconds, as System.Timers.Timer intervals are: the default retries the connection
		/// every 5 s and polls the queue every 0.5 s.
		/// </summary>
		private const int DefaultReconnectInterval = 5000;
		private const int DefaultSendInterval = 500;

		/// <summary>
		/// Linger on with a zero timeout makes Close reset the connection at once instead of
		/// waiting for unsent data to drain.
		/// </summary>
		private readonly LingerOption m_lingerOption = new LingerOption(true, 0);
		private readonly EventManagerEvents m_events;
		private readonly string m_host;
		private readonly AndromedaLogger m_logger;
		private readonly int m_port;
		private readonly Timer m_timerReconnect;
		private readonly Timer m_timerSend;

		/// <summary>
		/// Receive buffer of 1024 bytes, recreated before each new connection and after each
		/// processed reply.
		/// </summary>
		private byte[] m_buffer;
		private Socket m_socket;

		/// <summary>
		/// Frames sent and answers received on this connection, and the number of the first send of
		/// the queue head (0 until it goes out). The server answers every frame in order, so an
		/// answer numbered below that belongs to a repeated copy of an earlier event and removes
		/// nothing. Guarded by m_sendLock, which also keeps the timer and the receive callback from
		/// sending at once.
		/// </summary>
		private readonly object m_sendLock = new object();
		private int m_sentCount;
		private int m_answerCount;
		private int m_headFirstSend;

		#endregion

		#region <--- Конструкторы --->

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="EvManMessenger"/>.
		/// </summary>
		/// <param name="host">Хост Менеджера событий.</param>
		/// <param name="port">Порт Менеджера событий.</param>
		/// <param name="logger">Экземпляр бинарного лога.</param>
		/// <param name="reconectInterval">Пауза между переподключениями к Менеджеру событий.</param>
		/// <param name="sendInterval">Пауза между отправками событий.</param>
		public EvManMessenger(string host, int port, AndromedaLogger logger, double reconectInterval, double sendInterval)
		{
			// An empty host is rejected here with the same exception type as null.
			if (string.IsNullOrEmpty(host))
			{
				throw new ArgumentNullException("host");
			}

			// Zero is accepted here even though it cannot name a remote port, so it only fails at
			// connect time.
			if (port < 0 || port > 65535)
			{
				throw new ArgumentOutOfRangeException("port");
			}

			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			m_host = host;
			m_port = port;
			m_logger = logger;
			Connected = false;

			m_events = new EventManagerEvents();

			// Math.Abs turns a negative interval into a positive one; Timer still rejects zero
			// with ArgumentException.
			m_timerReconnect = new Timer(Math.Abs(reconectInterval));
			m_timerSend = new Timer(Math.Abs(sendInterval));
			// Both timers fire on thread-pool threads, so Start, SendData and the socket callbacks
			// may run concurrently.
			m_timerReconnect.Elapsed += (o, e) =>
			{
				try
				{
					Start();
				}
				catch (Exception ex)
				{
					// The host name did not resolve: report it and try again on the timer.
					ReportNetworkException(ex);
					ReportConnectionFailed();
					Stop(true);
				}
			};
			m_timerSend.Elapsed += (o, e) => SendData();
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="EvManMessenger"/>.
		/// </summary>
		/// <param name="host">Хост Менеджера событий.</param>
		/// <param name="port">Порт Менеджера событий.</param>
		/// <param name="logger">Экземпляр бинарного лога.</param>
		public EvManMessenger(string host, int port, AndromedaLogger logger)
			: this(host, port, logger, DefaultReconnectInterval, DefaultSendInterval)
		{
		}

		#endregion

		#region <--- Публичные свойства --->

		/// <summary>
		/// Показывает, установлено ли соединение с Менеджером событий.
		/// </summary>
		public bool Connected { get; private set; }

		#endregion

		#region <--- Методы доступа --->

		/// <summary>
		/// Добавляет в очередь на отправку новое событие с указанными параметрами.
		/// </summary>
		/// <param name="config">Конфигурация устройства, от имени которого отправляется событие.</param>
		/// <param name="eventCode">Код отсылаемого события.</param>
		/// <param name="objectNumber">Номер объекта.</param>
		/// <param name="dateTime">Дата и время возникновения события.</param>
		public void AddEvent(BaseEventSourceConfig config, string eventCode, uint objectNumber, DateTime dateTime)
		{
			// Frame layout: "5", two-digit channel, channel type, " 18", six-digit internal
			// number, event code, six-digit object number, "hh:mm:ss-dd/MM", then 0x14 as
			// terminator. Wider numbers are not truncated, so overlong values lengthen the frame.
			StringBuilder message = new StringBuilder();
			message.Append("5");
			message.AppendFormat("{0:00}", config.ChannelNum);
			message.AppendFormat("{0}", config.ChannelType.Index);
			message.Append(" 18");
			message.AppendFormat("{0:000000}", config.InternalNumber);
			message.Append(eventCode);
			message.AppendFormat("{0:000000}", objectNumber);
			message.AppendFormat("{0:00}:{1:00}:{2:00}-{3:00}/{4:00}", dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Day, dateTime.Month);
			message.Append(Convert.ToChar(0x14));

			m_events.AddEvent(Encoding.UTF8.GetBytes(message.ToString()));
			m_logger.Info("Готово к передаче: {0} ({1})", message.ToString(), m_events.Count);
		}

		/// <summary>
		/// Добавляет в очередь на отправку новое событие с указанными параметрами.
		/// </summary>
		/// <param name="config">Конфигурация устройства, от имени которого отправляется событие.</param>
		/// <param name="eventCode">Код отсылаемого события.</param>
		/// <param name="objectNumber">Номер объекта.</param>
		/// <param name="partNumber">Номер раздела.</param>
		/// <param name="zoneUser">Номер зоны/пользователя.</param>
		/// <param name="dateTime">Дата и время возникновения события.</param>
		public void AddEvent(BaseEventSourceConfig config, string eventCode, uint objectNumber, uint partNumber, uint zoneUser, DateTime dateTime)
		{
			// Some event codes are timestamped one second earlier before the frame is built.
			DateTime evDateTime = ChangeTimeByEventCode(eventCode, dateTime);

			string ev = CreateEvent(config.ChannelNum, config.ChannelType.Index, objectNumber, eventCode, partNumber, zoneUser, evDateTime);

			m_events.AddEvent(Encoding.UTF8.GetBytes(ev));
			m_logger.Info("Готово к передаче: {0} ({1})", ev, m_events.Count);
		}

		/// <summary>
		/// Add a common event
		/// </summary>
		/// <param name="eventCode">Код отсылаемого события.</param>
		/// <param name="objectNumber">Номер объекта.</param>
		/// <param name="dateTime">Дата и время возникновения события.</param>
		public void AddEvent(string eventCode, uint objectNumber, DateTime dateTime)
		{
			// Channel 0 and channel type 1, with partition and zone/user both zero, written as
			// "000000".
			string ev = CreateEvent(0, 1, objectNumber, eventCode, 0, 0, dateTime);

			m_events.AddEvent(Encoding.UTF8.GetBytes(ev));
			m_logger.Info("Готово к передаче: {0} ({1})", ev, m_events.Count);
		}

		/// <summary>
		/// Добавляет в очередь на отправку новое событие с указанными параметрами.
		/// </summary>
		/// <param name="objectNumber">Номер объекта.</param>
		/// <param name="eventCode">Код события.</param>
		/// <param name="partNumber">Номер раздела.</param>
		/// <param name="zoneUser">Номер зоны/пользователя.</param>
		/// <param name="dateTime">Дата и время возникновения события.</param>
		/// <param name="config">Конфигурация устройства, от имени которого отправляется событие.</param>
		public void AddEvent(uint objectNumber, uint eventCode, uint partNumber, uint zoneUser, DateTime dateTime, BaseEventSourceConfig config)
		{
			// The numeric code becomes four uppercase hex digits, e.g. 1136 gives "0470"; values
			// above 0xFFFF produce more digits.
			AddEvent(config, string.Format("{0:X4}", eventCode), objectNumber, partNumber, zoneUser, dateTime);
		}

		/// <summary>
		/// Запускает соединение с Менеджером событий и отсылает все события, ожидающие своей очереди, запуская таймер <see cref="Timer"/>, таймер отправки будет работать пока существуют неисчерпанные события. 
		/// В случае существующего соединения метод пытается отправить накопленные события через существующее соединение.
		/// </summary>
		/// <exception cref="Exception">Таймаут соединения вышел.</exception>
		public void Start()
		{
			// соединение в процессе инициализации.. таймер остановлен       
			m_timerReconnect.Stop();

			// (re)Создаем сокет
			m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			// Each call creates a fresh socket without closing the previous one.
			m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, m_lingerOption);
			m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

			// Обработка соединения		
			IPAddress ip;
			// A literal IPv4 or IPv6 address is used as is; otherwise only the first IPv4 address
			// from DNS is taken.
			if (!IPAddress.TryParse(m_host, out ip))
			{
				IPHostEntry entry = Dns.GetHostEntry(m_host);
				ip = entry.AddressList.FirstOrDefault(dnsIp => dnsIp.AddressFamily == AddressFamily.InterNetwork && !dnsIp.IsIPv6LinkLocal && !dnsIp.IsIPv6Multicast && !dnsIp.IsIPv6SiteLocal);
			}

			// Thrown synchronously to the caller; the reconnect timer handler reports it and
			// schedules the next attempt.
			if (ip == null)
			{
				throw new Exception("Не удало распознать хост Менеджера событий.");
			}

			// Fresh buffer so no bytes from an earlier connection are mistaken for a reply.
			ClearBuffer();

			// Асинхронное подключение к хосту			
			m_socket.Blocking = false;
			// The socket travels as the async state so OnConnect and OnReceive work with the
			// socket this attempt opened.
			m_socket.BeginConnect(new IPEndPoint(ip, m_port), OnConnect, m_socket);
		}

		/// <summary>
		/// Останавливает таймер ожидания отправки и закрывает соединение с Менеджером событий в случае существования соединения. 
		/// </summary>
		public void Stop()
		{
			Stop(false);
		}

		/// <summary>
		/// Останавливает таймер ожидания отправки и закрывает соединение с Менеджером событий в случае существования соединения. 
		/// </summary>
		/// <param name="restartOnTimer">Запустить таймер ожидания заново после завершения работы метода <see cref="Stop()"/>.</param>
		public void Stop(bool restartOnTimer)
		{
			// Both timers are stopped first so neither SendData nor a reconnect runs against the
			// socket being closed.
			m_timerSend.Stop();
			m_timerReconnect.Stop();

			if (m_socket != null)
			{
				// Shutdown throws if the socket never connected or is already closed; the socket is
				// still closed, and the failure is swallowed so Connected is always reset and the
				// disconnect is reported.
				try
				{
					m_socket.Shutdown(SocketShutdown.Both);
					m_socket.Close();
				}
				catch
				{
					m_socket.Close();
				}
			}

			Connected = false;

			// Reported on every Stop, even when no connection existed.
			ReportDisconnected();
			if (restartOnTimer)
			{
				m_timerReconnect.Start();
			}
		}

		#endregion

		private static DateTime ChangeTimeByEventCode(string eventCode, DateTime datetime)
		{
			// Comparison ignores case: "e470" matches as well.
			switch (eventCode.ToUpper())
			{
				case "E470":// на распсекунду раньше - важно для вкл и выкл гошки
					return datetime.AddSeconds(-1);
			}
			return datetime;
		}

		/// <summary>
		/// Same frame as the first AddEvent, except the six-digit object number follows " 18" and
		/// three-digit uppercase hex partition and zone/user come after the code. Example:
		/// partition 1 and zone 26 give "001" and "01A".
		/// </summary>
		private static string CreateEvent(uint channelNum, int channelType, uint objectNum, string eventCode, uint partNumber, uint zoneUser, DateTime dateTime)
		{
			StringBuilder message = new StringBuilder();
			message.Append("5");
			message.AppendFormat("{0:00}", channelNum);
			message.AppendFormat("{0}", channelType);
			message.Append(" 18");
			message.AppendFormat("{0:000000}", objectNum);
			// The code is used as a format string, so braces in it throw FormatException.
			message.AppendFormat(eventCode);
			message.Append(partNumber.ToString("X3"));
			message.Append(zoneUser.ToString("X3"));
			message.AppendFormat("{0:00}:{1:00}:{2:00}-{3:00}/{4:00}", dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Day, dateTime.Month);
			message.Append(Convert.ToChar(0x14));

			return message.ToString();
		}

		private void ClearBuffer()
		{
			m_buffer = new byte[1024];
		}

		/// <summary>
		/// Sends at most one frame per call. The head stays queued until an 0x06 reply removes it,
		/// so a lost reply leads to the same frame being sent again.
		/// </summary>
		private void SendData()
		{
			// обрабатываем очередь
			m_timerSend.Stop();
			try
			{
				// запускаем таймер который запустит соединение если оно еще не установлено
				// таймер остановится в случае успешного подключения
				// Проверяем инициализировано ли соединение
				if (!Connected)
				{
					// While disconnected, sending is parked and the reconnect timer takes over;
					// OnConnect calls SendData again once connected.
					m_timerReconnect.Start();
					return;
				}

				// Если нечего отсылать - перезапуск таймера
				if (m_events == null || !m_events.HasEvents())
				{
					// Empty queue: keep polling at the send interval.
					m_timerSend.Start();
					return;
				}

				lock (m_sendLock)
				{
					// отсылаем данные
					byte[] eventData;
					if (!m_events.TryGetEvent(out eventData))
					{
						return;
					}

					// Blocking is off, so Send can throw on a full buffer; that path goes through
					// Stop(true) and the event stays queued for the next connection.
					m_socket.Send(eventData, 0, eventData.Length, SocketFlags.None);
					m_sentCount++;
					if (m_headFirstSend == 0)
					{
						m_headFirstSend = m_sentCount;
					}
				}

				ReportDataSent();

				// The timer is rearmed after a send, so the head frame is sent again every
				// interval until the server acknowledges it; OnReceive matches each answer to its
				// copy.
				m_timerSend.Start();
			}
			catch (Exception ex)
			{
				ReportSendFailed();
				m_logger.Error(ex, "EvManMessanger.SendData");
				Stop(true);
			}
		}

		private void OnConnect(IAsyncResult ar)
		{
			// асинхронное ожидание подключения к хосту	
			m_timerSend.Stop();
			// The reconnect timer is stopped so no parallel attempt replaces m_socket while this
			// one completes.
			m_timerReconnect.Stop();

			Socket socket = ar.AsyncState as Socket;
			if (socket == null)
			{
				ReportNetworkException(new Exception("Не удалось установить соединение с Менеджером событий"));
				return;
			}

			try
			{
				// Полулчаем подключенный сокет			
				socket.EndConnect(ar);
				// Answers to frames sent on an earlier connection never arrive on this one.
				lock (m_sendLock)
				{
					m_sentCount = m_answerCount = m_headFirstSend = 0;
				}
				// Set before arming receive and sending, because SendData returns early while
				// Connected is false.
				Connected = true;

				// Начинаем ожидать сообщений сервера
				SetupReceiveCallback(socket);

				// репортим подключение
				ReportConnected();

				// пробуем отправить данные
				SendData();
			}
			catch (Exception ex)
			{
				m_logger.Error(ex, "EvManMessanger.OnConnect");
				ReportNetworkException(ex);
				ReportConnectionFailed();
				Stop(true);
			}
		}

		/// <summary>
		/// Only the first byte of each read is examined; any other bytes in the same read are
		/// ignored.
		/// </summary>
		private void OnReceive(IAsyncResult ar)
		{
			// удачный прием сообщения
			Socket socket = ar.AsyncState as Socket;
			if (socket == null)
			{
				return;
			}

			try
			{
				int readCount = socket.EndReceive(ar);
				if (readCount > 0)
				{
					// Copied from the shared buffer because ClearBuffer below replaces it.
					byte[] buf = new byte[readCount];
					Array.ConstrainedCopy(m_buffer, 0, buf, 0, readCount);
					switch (buf[0])
					{
						// то событие ушло
						case 0x06:
							// ACK confirms the queue head when it answers one of the head's copies;
							// dequeuing it lets the next event go out.
							lock (m_sendLock)
							{
								if (++m_answerCount < m_headFirstSend || m_headFirstSend == 0)
								{
									break;
								}

								m_headFirstSend = 0;
								m_events.RemoveLastEvent();
							}
							ReportConfirmReceive();
							SendData();
							break;
						// запрос о переотправке		
						case 0x15:
							ReportResend();
							// NAK: full reconnect. The head stays queued and is sent again after
							// the new connection is made; no receive is armed on the old socket.
							Stop();
							Start();
							return;
					}

					ClearBuffer();
					SetupReceiveCallback(socket);
				}
				else
				{
					// Zero bytes means the server closed the connection; reconnect on the timer.
					Stop(true);
				}
			}
			catch (Exception ex)
			{
				ReportNetworkException(ex);
				Stop(true);
			}
		}

		private void SetupReceiveCallback(Socket sock)
		{
			try
			{
				sock.BeginReceive(m_buffer, 0, m_buffer.Length, SocketFlags.None, OnReceive, sock);
			}
			catch (Exception ex)
			{
				ReportNetworkException(ex);
				Stop(true);
			}
		}

		#region <--- Ивенты --->

		/// <summary>
		/// Вызывается в случае получения подтверждения от Менеджера событий об успешном получении отосланного события.
		/// </summary>
		public event EvManConfirmReceiveEventHandler OnEvManConfirmReceive;
		private void ReportConfirmReceive()
		{
			var handler = OnEvManConfirmReceive;
			if (handler != null)
			{
				handler(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Вызывается после успешного установления соединения с Менеджером событий.
		/// </summary>
		public event EvManNetworkConnectedEventHandler OnEvManNetworkConnected;
		private void ReportConnected()
		{
			var handler = OnEvManNetworkConnected;
			if (handler != null)
			{
				handler(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Вызывается в случае неустановления соединения с Менеджером событий.
		/// </summary>
		public event EvManNetworkConnectionFailEventHandler OnEvManNetworkConnectionFail;
		private void ReportConnectionFailed()
		{
			var handler = OnEvManNetworkConnectionFail;
			if (handler != null)
			{
				handler(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Вызывается в случае успешной отправки очередного события на Менеджер событий.
		/// </summary>
		public event EvManDataSentEventHandler OnEvManDataSent;
		private void ReportDataSent()
		{
			var handler = OnEvManDataSent;
			if (handler != null)
			{
				handler(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Вызывается в случае потери соединения с Менеджером событий.
		/// </summary>
		public event EvManNetworkDisconnectedEventHandler OnEvManNetworkDisconnected;
		private void ReportDisconnected()
		{
			var handler = OnEvManNetworkDisconnected;
			if (handler != null)
			{
				handler(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Вызывается на любом сетевом исключении.
		/// </summary>
		public event EvManNetworkExceptionEventHandler OnEvManNetworkException;
		private void ReportNetworkException(Exception ex)
		{
			var handler = OnEvManNetworkException;
			if (handler != null)
			{
				handler(new EvManNetworkErrorEventArgs(ex));
			}
		}

		/// <summary>
		/// Вызывается в случае получения временного запрета на отправку событий на Менеджер событий.
		/// </summary>
		public event EvManResendEventHandler OnEvManResend;
		private void ReportResend()
		{
			var handler = OnEvManResend;
			if (handler != null)
			{
				handler(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Вызывается в случае возможных проблем с отправкой события на Менеджер событий.
		/// </summary>
		public event EvManSendFailEventHandler OnEvManSendFail;
		private void ReportSendFailed()
		{
			var handler = OnEvManSendFail;
			if (handler != null)
			{
				handler(EventArgs.Empty);
			}
		}
		#endregion
	}
}
