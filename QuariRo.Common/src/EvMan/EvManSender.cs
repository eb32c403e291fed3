using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Timers;
using QuariRo.Common.EventSources;
using QuariRo.Common.Logging;

namespace QuariRo.Common.EvMan
{
  /// <summary>
  /// Keeps a TCP connection to the event manager and sends queued events one at a time. The head of
  /// the queue is removed only after the manager acknowledges it.
  /// </summary>
  public sealed class EvManSender
  {
    public delegate void EvManExceptionEventHandler(Exception ex);
    public delegate void EvManSimpleEventHandler(EventArgs e);

    public event EvManSimpleEventHandler OnEvManConfirmReceive;
    public event EvManSimpleEventHandler OnEvManDataSent;
    public event EvManSimpleEventHandler OnEvManNetworkConnected;
    public event EvManSimpleEventHandler OnEvManConnectionFail;
    public event EvManSimpleEventHandler OnEvManNetworkDisconnected;
    public event EvManExceptionEventHandler OnEvManNetworkException;
    public event EvManSimpleEventHandler OnEvManResend;
    public event EvManSimpleEventHandler OnEvManSendFail;

    /// <summary>
    /// Both intervals are in milliseconds and are used when the short constructor is called.
    /// </summary>
    private const int DefaultReconnectInterval = 10000; // ms
    private const int DefaultSendInterval = 5000; // ms

    private readonly EvManEvents m_events;
    private readonly string m_host;
    private readonly AndromedaLogger m_logger;
    private readonly int m_port;
    private readonly Timer m_timerReconnect;
    private readonly Timer m_timerSend;
    /// <summary>
    /// Receive buffer of 1024 bytes; only its first byte is inspected as the reply code.
    /// </summary>
    private byte[] m_buffer = new byte[1024];

    private Socket m_socket;

    /// <summary>
    /// Frames sent and answers received on this connection, and the number of the first send of the
    /// queue head (0 until it goes out). The manager answers every frame in order, so an answer
    /// numbered below that belongs to a repeated copy of an earlier event and removes nothing.
    /// Guarded by m_sendLock, which also keeps the timer and the receive callback from sending at
    /// once.
    /// </summary>
    private readonly object m_sendLock = new object();
    private int m_sentCount;
    private int m_answerCount;
    private int m_headFirstSend;

    public bool Connected { get; private set; }

    public EvManSender(string host, int port, AndromedaLogger logger, int reconectInterval, int sendInterval)
    {
      if (!string.IsNullOrEmpty(host))
      {
        m_host = host;
      }
      else
      {
        throw new ArgumentNullException("host");
      }

      // Port 0 passes this check.
      if (port >= 0 && port <= 65535)
      {
        m_port = port;
      }
      else
      {
        throw new ArgumentOutOfRangeException("port");
      }

      m_logger = logger;

      if (m_logger == null)
      {
        throw new ArgumentNullException("logger");
      }

      Connected = false;
      m_events = new EvManEvents();
      // Both timers are one-shot, so each tick must restart its timer itself. The reconnect timer
      // is started only after a failure.
      m_timerReconnect = Utils.CreateTimer(reconectInterval, StartTimer, false, false);
      m_timerSend = Utils.CreateTimer(sendInterval, SendTimer, false, false);

      // Connecting begins in the constructor. Resolving a host name here can throw out of the
      // constructor.
      Start();
    }

    public EvManSender(string host, int port, AndromedaLogger logger)
      : this(host, port, logger, DefaultReconnectInterval, DefaultSendInterval)
    {}

    private void StartTimer(object sender, ElapsedEventArgs e)
    {
      try
      {
        Start();
      }
      catch (Exception ex)
      {
        // The host name did not resolve: the attempt failed, and the timer is armed again.
        m_logger.Error(ex, "EvManMessanger.Start");
        ConnectFailed();
      }
    }

    private void SendTimer(object sender, ElapsedEventArgs e)
    {
      SendData();
    }

    /// <summary>
    /// Closes the socket and raises the disconnected event even when no socket was open. With
    /// restartOnTimer set, Start is tried again after the reconnect interval.
    /// </summary>
    public void Stop(bool restartOnTimer = false)
    {
      m_timerSend.Stop();
      m_timerReconnect.Stop();

      if (m_socket != null)
      {
        // Shutdown throws on a socket that never connected; it is closed all the same.
        try
        {
          m_socket.Shutdown(SocketShutdown.Both);
          m_socket.Close();
          m_socket = null;
        }
        catch { m_socket?.Close(); }
      }

      Connected = false;
      OnEvManNetworkDisconnected?.Invoke(EventArgs.Empty);

      if (restartOnTimer)
      {
        m_timerReconnect.Start();
      }
    }

    private void Start()
    {
      m_socket = new Socket(
        AddressFamily.InterNetwork,
        SocketType.Stream,
        ProtocolType.Tcp);

      var ip = default(IPAddress);

      if (IPAddress.TryParse(m_host, out ip) == false)
      {
        // Only IPv4 addresses are accepted; if the name resolves to none, Start throws (from the
        // reconnect timer, StartTimer counts that as a failed attempt).
        ip = Dns.GetHostEntry(m_host).AddressList
          .FirstOrDefault(dnsIp =>
            dnsIp.AddressFamily == AddressFamily.InterNetwork &&
            dnsIp.IsIPv6LinkLocal == false &&
            dnsIp.IsIPv6Multicast == false &&
            dnsIp.IsIPv6SiteLocal == false);
      }

      if (ip == null)
        throw new Exception("Failed to resolve EvMan host");

      m_socket.Blocking = false;
      m_socket.BeginConnect(new IPEndPoint(ip, m_port), OnConnect, m_socket);
    }

    private void OnConnect(IAsyncResult ar)
    {
      // A connect result, good or bad, cancels any pending reconnect, so two connects cannot run
      // at once.
      m_timerReconnect.Stop();

      var sock = ar.AsyncState as Socket;

      if (sock == null)
      {
        ConnectFailed();
        return;
      }

      try
      {
        sock.EndConnect(ar);
        // Answers to frames sent on an earlier connection never arrive on this one.
        lock (m_sendLock)
        {
          m_sentCount = m_answerCount = m_headFirstSend = 0;
        }

        // SetupReceiveCallback already calls Stop(true) when it fails, so returning here leaves
        // the reconnect to that call.
        if (!SetupReceiveCallback(sock))
        {
          return;
        }

        Connected = true;
        OnEvManNetworkConnected?.Invoke(EventArgs.Empty);
        m_timerSend.Start();
      }
      catch
      {
        ConnectFailed();
      }
    }

    private void OnReceive(IAsyncResult ar)
    {
      var sock = ar.AsyncState as Socket;
      if (sock == null)
      {
        return;
      }

      var read = 0;

      try
      {
        read = sock.EndReceive(ar);
      }
      catch
      {
        Stop(true);
        return;
      }

      // Zero bytes read means the peer closed the connection, so the connection is torn down and
      // retried.
      if (read == 0)
      {
        Stop(true);
        return;
      }

      try
      {
        var data = new byte[read];
        Array.ConstrainedCopy(m_buffer, 0, data, 0, read);

        // Only the first byte counts. 0x06 removes the event just sent and sends the next one,
        // unless it answers a repeated copy of an earlier event. 0x15 leaves the event queued so
        // the same one is sent again; any other byte is ignored.
        switch (data[0])
        {
          // EvMan подтвердил получение последнего события
          case 0x06:
            lock (m_sendLock)
            {
              if (++m_answerCount < m_headFirstSend || m_headFirstSend == 0)
              {
                break;
              }

              m_headFirstSend = 0;
              m_events.RemoveLastEvent();
            }
            m_logger.Info("Ack received");
            OnEvManConfirmReceive?.Invoke(EventArgs.Empty);
            SendData();
            break;

          // EvMan не распознал посланное ему событие - отправляем его повторно
          case 0x15:
            lock (m_sendLock)
            {
              m_answerCount++;
            }
            m_logger.Error("Resent data to EvMan");
            OnEvManResend?.Invoke(EventArgs.Empty);
            SendData();
            break;
        }

        SetupReceiveCallback(sock);
      }
      catch (Exception ex)
      {
        m_logger.Error(ex, "EvManMessanger.OnReceive");
        OnEvManNetworkException?.Invoke(ex);
        Stop(true);
      }
    }

    private bool SetupReceiveCallback(Socket sock)
    {
      try
      {
        sock.BeginReceive(m_buffer, 0, m_buffer.Length, SocketFlags.None, OnReceive, sock);
        return true;
      }
      catch (Exception ex)
      {
        m_logger.Error(ex, "EvManMessanger.SetupReceiveCallback");
        OnEvManNetworkException?.Invoke(ex);
        Stop(true);
      }
      return false;
    }

    /// <summary>
    /// Sends the head of the queue without removing it. The send timer is restarted on every call,
    /// so the same event is sent again every interval until an acknowledgement removes it.
    /// </summary>
    private void SendData()
    {
      try
      {
        // When not connected, this schedules a reconnect instead of sending.
        if (!Connected)
        {
          m_timerReconnect.Start();
          return;
        }

        m_timerSend.Start();

        if (m_events == null || !m_events.HasEvents())
        {
          return;
        }

        byte[] outData;

        lock (m_sendLock)
        {
          if (m_events.TryGetEvent(out outData))
          {
            m_socket.Send(outData, 0, outData.Length, SocketFlags.None);
            m_sentCount++;
            if (m_headFirstSend == 0)
            {
              m_headFirstSend = m_sentCount;
            }
            m_logger.Debug("Sent data to EvMan");
            OnEvManDataSent?.Invoke(EventArgs.Empty);
          }
        }
      }
      catch (Exception ex)
      {
        OnEvManSendFail?.Invoke(EventArgs.Empty);
        m_logger.Error(ex, "EvManMessanger.SendData");
        Stop(true);
      }
    }

    private void ConnectFailed()
    {
      m_logger.Error("Failed to connect to EvMan ({0}:{1})", m_host, m_port);
      OnEvManConnectionFail?.Invoke(EventArgs.Empty);
      Stop(true);
    }

    /// <summary>
    /// Создание контрольного сообщения для EvMan
    /// </summary>
    /// <param name="channelNum"></param>
    /// <param name="channelType"></param>
    /// <param name="objectNum"></param>
    /// <param name="eventCode"></param>
    /// <param name="partNumber"></param>
    /// <param name="zoneUser"></param>
    /// <param name="dateTime"></param>
    /// <returns></returns>
    private static string CreateEvent(uint channelNum, int channelType, uint objectNum, string eventCode,
      uint partNumber, uint zoneUser, DateTime dateTime)
    {
      // Example: channel 0, type 1, object 42, code ZZWF, partition 0, zone 0, at 14:05:09 on 3
      // March gives "501 18000042ZZWF00000014:05:09-03/03" followed by the 0x14 terminator.
      var message = new StringBuilder();

      message.Append("5"); // event message format, "5" – SIA DC-03-1990
      message.AppendFormat("{0:00}", channelNum); // group number, a value between 01 and 99
      message.AppendFormat("{0}", channelType); // event source type
      message.Append(" 18"); // EkbModemID:  SIA ID
      // The object number is padded to at least six digits, and a larger number is not cut off, so
      // the field length can vary.
      message.AppendFormat("{0:000000}", objectNum); // monitored devicenumber
      // The code is used as a format string, so a brace in eventCode would throw a
      // FormatException.
      message.AppendFormat(eventCode); // event code
      message.Append(partNumber.ToString("X3")); // number of partition in hexadecimal (00F = 15)
      message.Append(zoneUser.ToString("X3")); // number of zone or user in hexadecimal (00F = 15)
      message.AppendFormat("{0:00}:{1:00}:{2:00}-{3:00}/{4:00}", dateTime.Hour, dateTime.Minute, dateTime.Second,
        dateTime.Day, dateTime.Month);
      message.Append((char) 0x14);

      return message.ToString();
    }

    /// <summary>
    /// Создание контрольного сообщения А для EvMan
    /// </summary>
    /// <param name="channelNum"></param>
    /// <param name="channelType"></param>
    /// <param name="eventCode"></param>
    /// <param name="objectNum">номер контролируемого устройства</param>
    /// <param name="partNumber"></param>
    /// <param name="zoneUser"></param>
    /// <param name="dateTime"></param>
    /// <returns></returns>
    private static string CreateEventExA(uint channelNum, int channelType, string eventCode, uint objectNum,
      uint partNumber, uint zoneUser, DateTime dateTime)
    {
      // Extended form with '#'-separated fields. Example: object 42, ZZWF, partition 10, zone 0
      // gives "A01 18#42#ZZWF#A#0#2024-...". The date is written as yyyy-MM-dd HH:mm:ss.
      var message = new StringBuilder();

      message.Append("A"); // event message format, "A" – SIA DC-03-2007 Extended Format A
      message.AppendFormat("{0:00}", channelNum); // group number, a value between 01 and 99
      message.AppendFormat("{0}", channelType); // event source type
      message.Append(" 18"); // EkbModemID:  SIA ID
      message.AppendFormat("#{0}", objectNum); // monitored devicenumber
      message.AppendFormat("#{0}", eventCode); // event code
      message.AppendFormat("#{0:X}", partNumber); // number of partition in hexadecimal (00F = 15)
      message.AppendFormat("#{0:X}", zoneUser); // number of zone or user in hexadecimal (00F = 15)
      message.AppendFormat("#{0:yyyy-MM-dd HH:mm:ss}", dateTime); // date and time
      message.Append((char) 0x14);

      return message.ToString();
    }

    /// <summary>
    /// Выставлять одну секунду в обратную сторону только для определенного события
    /// </summary>
    /// <param name="eventCode"></param>
    /// <param name="datetime"></param>
    /// <returns></returns>
    [Obsolete(@"Убрать костыль, вынести из библиотеки отправки событий!!")]
    private static DateTime ChangeTimeByEventCode(string eventCode, DateTime datetime)
    {
      // ToUpper throws when eventCode is null.
      var code = eventCode.ToUpper();

      // Временно уменьшаем дату для определенного кода
      if (code == "E470")
        return datetime.AddSeconds(-1);

      // Для других кодов возвращаем дату без изменений
      return datetime;
    }

    /// <summary>
    /// Добавление сообщения в очередь для отправки Evman
    /// </summary>
    /// <param name="config"></param>
    /// <param name="eventCode"></param>
    /// <param name="objectNumber"></param>
    /// <param name="partNumber"></param>
    /// <param name="zoneUser"></param>
    /// <param name="dateTime"></param>
    public void AddEvent(BaseEventSourceConfig config, string eventCode, uint objectNumber, uint partNumber, uint zoneUser,
      DateTime dateTime)
    {
      // Only this overload shifts the time for code E470; the other AddEvent overloads send the
      // time unchanged.
      dateTime = ChangeTimeByEventCode(eventCode, dateTime);
      var evmanMessage = CreateEvent(config.ChannelNum, config.ChannelType.Index, objectNumber, eventCode, partNumber, zoneUser, dateTime);
      m_events.AddEvent(Encoding.UTF8.GetBytes(evmanMessage));
      m_logger.Info("Ready: {0} ({1})", evmanMessage, m_events.Count);
    }

    /// <summary>
    /// Добавление сообщения в очередь для отправки Evman
    /// </summary>
    /// <param name="eventCode"></param>
    /// <param name="objectNumber"></param>
    /// <param name="dateTime"></param>
    /// <param name="partNumber"></param>
    /// <param name="zoneUser"></param>
    public void AddEvent(string eventCode, uint objectNumber, DateTime dateTime, uint partNumber = 0, uint zoneUser = 0)
    {
      // Channel 0 and source type 1 are the fixed values used by callers that have no source
      // config.
      var evmanMessage = CreateEvent(0, 1, objectNumber, eventCode, partNumber, zoneUser, dateTime);
      m_events.AddEvent(Encoding.UTF8.GetBytes(evmanMessage));
      m_logger.Info("Ready: {0} ({1})", evmanMessage, m_events.Count);
    }

    /// <summary>
    /// Добавление сообщения в очередь для отправки Evman
    /// </summary>
    /// <param name="channelNum"></param>
    /// <param name="channelType"></param>
    /// <param name="objectNum"></param>
    /// <param name="eventCode"></param>
    /// <param name="partNumber"></param>
    /// <param name="zoneNumber"></param>
    /// <param name="dateTime"></param>
    public void AddEvent(uint channelNum, int channelType, uint objectNum, string eventCode,
      uint partNumber, uint zoneNumber, DateTime dateTime)
    {
      var evmanMessage = CreateEvent(channelNum, channelType, objectNum, eventCode, partNumber, zoneNumber, dateTime);
      m_events.AddEvent(Encoding.UTF8.GetBytes(evmanMessage));
      m_logger.Info("Ready: {0} ({1})", evmanMessage, m_events.Count);
    }

    /// <summary>
    /// Добавление расширенного сообщения в очередь для отправки Evman
    /// </summary>
    /// <param name="channelNum"></param>
    /// <param name="channelType"></param>
    /// <param name="eventCode"></param>
    /// <param name="objectNumber"></param>
    /// <param name="partNumber"></param>
    /// <param name="zoneUser"></param>
    /// <param name="dateTime"></param>
    public void AddEventExA(uint channelNum, int channelType, string eventCode, uint objectNumber,
      DateTime dateTime, uint partNumber = 0, uint zoneUser = 0)
    {
      var evmanMessage = CreateEventExA(channelNum, channelType, eventCode, objectNumber, partNumber, zoneUser,
        dateTime);
      m_events.AddEvent(Encoding.UTF8.GetBytes(evmanMessage));
      m_logger.Info("Ready: {0} ({1})", evmanMessage, m_events.Count);
    }


    /// <summary>
    /// Добавление расширенного сообщения в очередь для отправки Evman
    /// </summary>
    /// <param name="eventCode"></param>
    /// <param name="objectNumber"></param>
    /// <param name="dateTime"></param>
    /// <param name="partNumber"></param>
    /// <param name="zoneUser"></param>
    public void AddEventExA(string eventCode, uint objectNumber, DateTime dateTime, uint partNumber = 0, uint zoneUser = 0)
    {
      AddEventExA(0, 1, eventCode, objectNumber, dateTime, partNumber, zoneUser);
    }

  }
}
