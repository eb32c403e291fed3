/*
 * Implements a TCP server for the same protocol. StartListen binds and starts an accept loop that
 * OnConnectRequest keeps re-arming. NewConnection wraps each accepted socket in a CMLDevice,
 * starts its receive loop, adds it to m_devices and sends the device's nonce. OnRecievedData
 * forwards chunks that contain the 0xFD terminator and drops a device on an empty read or an
 * error. m_devices is shared between callers and socket callbacks, so every method that touches it
 * locks on the list object itself with Monitor.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using QuariRo.CML.Network.Cryptography;
using QuariRo.Common;
using QuariRo.Common.EventSources;

namespace QuariRo.CML.Network
{
    /// <summary>
    /// Класс TCP-сервера протокола КСШ.
    /// </summary>
    public class CMLServer
    {
        /// <summary>
        /// Размер очереди начала трансляции
        /// </summary>
        private readonly int m_socketListenBackLog = 5;

        /// <summary>
        /// Вид шифрования поддерживаемый сервером
        /// </summary>
        private CMLEncryptionAlgorythm m_cryptoMethod;

        /// <summary>
        /// Ключ по умолчанию для симметричного шифрования
        /// </summary>
        private readonly byte[] m_defaultKey = new byte[]
            {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
            };

        /// <summary>
        /// Порт, по которому работает сервер
        /// </summary>
        private int m_port = 1337;

        /// <summary>
        /// The master key used by the host-based constructor, and so also by the config-based one,
        /// whenever encryption is on.
        /// </summary>
        private readonly byte[] m_realKey = new byte[]
            {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
            };

        /// <summary>
        /// Passed to every CMLDevice at creation. It stays null when the method is None.
        /// </summary>
        private byte[] m_masterKey;
        /// <summary>
        /// Listening socket. StartListen replaces it, and StopServer closes it and sets it to null.
        /// </summary>
        private Socket m_server;

        /// <summary>
        /// IP-адрес TCP-сервера КСШ
        /// </summary>
        private string m_host = string.Empty;

        /// <summary>
        /// Список подключенных к серверу устройств
        /// </summary>
        private ArrayList m_devices = new ArrayList();

        /// <summary>
        /// Конструктор класса TCP-сервера протокла КСШ по "сырым" парамтерам
        /// </summary>
        /// <param name="port">Порт</param>
        /// <param name="cryptMethod">Алгоритм шифрования</param>
        /// <param name="masterKey">Мастер-ключ</param>
        /// <param name="socketListenBackLog">Размер очереди начала трансляции</param>
        public CMLServer(int port, CMLEncryptionAlgorythm cryptMethod, string masterKey, int socketListenBackLog)
        {
            if (port < 1 || port > 65535)
            {
                throw new ArgumentOutOfRangeException("Сетевой порт", "Сетевой порт должен быть в промежутке 1..65535!");
            }

            m_port = port;

            // Backlog must be positive. The value is handed to Listen when StartListen runs.
            if (socketListenBackLog <= 0)
            {
                throw new ArgumentOutOfRangeException("Размер очереди подключений", "Размер очереди подключений должен быть больше 0!");
            }

            m_socketListenBackLog = socketListenBackLog;

            m_cryptoMethod = cryptMethod;
            if (m_cryptoMethod != CMLEncryptionAlgorythm.None)
            {
                // Trim is used only for this blank test; the untrimmed string is what gets hashed.
                if (string.IsNullOrEmpty(masterKey.Trim()))
                {
                    m_masterKey = m_defaultKey;
                }
                else
                {
                    using (var sha1 = new SHA1Managed())
                    {
                        var ascii = Encoding.ASCII;
                        var utf16 = Encoding.Unicode;
                        // The password is converted from UTF-16 to ASCII and then hashed with SHA1
                        // into a 20-byte key. Characters outside ASCII are turned into '?' by the
                        // default ASCII encoder, so they all hash the same way.
                        byte[] encodedBytes = Encoding.Convert(utf16, ascii, utf16.GetBytes(masterKey));

                        char[] asciiChars = new char[ascii.GetCharCount(encodedBytes, 0, encodedBytes.Length)];
                        ascii.GetChars(encodedBytes, 0, encodedBytes.Length, asciiChars, 0);
                        masterKey = new string(asciiChars);
                        m_masterKey = sha1.ComputeHash(encodedBytes);
                    }
                }
            }
        }

        /// <summary>
        /// Конструктор класса TCP-сервера протокла КСШ с конфигурацией События КСШ
        /// </summary>
        /// <param name="config">Конфигурация События КСШ</param>
        /// <param name="masterKey">Мастер-ключ</param>
        /// <param name="socketListenBackLog">Размер очереди начала трансляции</param>
        public CMLServer(CmlEventSourceConfig config, string masterKey, int socketListenBackLog) :
            this(config.Host, config.Port, config.CryptoMethod, masterKey, socketListenBackLog)
        {
            // Chained through the host/port constructor, so the master key comes from that
            // constructor's logic. Config is set only after it returns.
            Config = config;
        }

        /// <summary>
        /// Конструктор класса TCP-сервера протокла КСШ
        /// </summary>
        /// <param name="host">IP-адрес</param>
        /// <param name="port">Порт</param>
        /// <param name="cryptoMethod">Алгоритм шифрования</param>
        /// <param name="masterKey">Мастер-ключ</param>
        /// <param name="socketListenBackLog">Размер очереди начала трансляции</param>
        public CMLServer(string host, int port, uint cryptoMethod, string masterKey, int socketListenBackLog)
        {
            if (port < 1 || port > 65535)
            {
                throw new ArgumentOutOfRangeException("Сетевой порт", "Сетевой порт должен быть в промежутке 1..65535!");
            }
            // The host is not validated here. An empty host makes StartListen bind to all
            // addresses, and any other text must be a valid IP address for IPAddress.Parse.
            m_port = port;
            m_host = host;
            if (socketListenBackLog <= 0)
            {
                throw new ArgumentOutOfRangeException("Размер очереди подключений", "Размер очереди подключений должен быть больше 0!");
            }
            m_socketListenBackLog = socketListenBackLog;

            // The raw number is cast to the enum without a range check.
            m_cryptoMethod = (CMLEncryptionAlgorythm) cryptoMethod;
            if (m_cryptoMethod != CMLEncryptionAlgorythm.None)
            {
                m_masterKey = m_realKey;
            }
        }

        /// <summary>
        /// Конфигурация События КСШ
        /// </summary>
        public CmlEventSourceConfig Config { get; private set; }

        /// <summary>
        /// Событие регистрации записи в журнале
        /// </summary>
        public event MessageEventHandler LogMessage;

        /// <summary>
        /// Событие обработки полученных данных
        /// </summary>
        public event NetworkEventEventHandler NetworkEvent;

        /// <summary>
        /// Список подключенных к серверу устройств
        /// </summary>
        public ArrayList CMLDeviceList
        {
            // Returns the live list, not a copy. Callers that enumerate it should lock on it with
            // Monitor, as this class does, to avoid racing with the socket callbacks.
            get { return m_devices; }
        }

        /// <summary>
        /// Список подключенных к серверу устройств
        /// </summary>
        public int CMLDeviceCount
        {
            get
            {
                return m_devices.Count;
            }
        }

        /// <summary>
        /// Есть ли подключенные к серверу устройства
        /// </summary>
        public bool HasConnectedDevices
        {
            get
            {
                return m_devices != null && m_devices.Count > 0;
            }
        }

        /// <summary>
        /// порт, на котором работает сервер
        /// </summary>
        public int Port
        {
            get
            {
                return m_port;
            }
        }

        /// <summary>
        /// IP-адрес текущего компьютера, на котором запущен КСШ-сервер
        /// </summary>
        public string ServerIP
        {
            get
            {
                // When no host was given, this is filled in by StartListen after binding.
                return m_host;
            }
        }

        /// <summary>
        /// процедура проверки актуальности сокетов
        /// </summary>
        public void CheckSockets()
        {
            if (m_devices == null)
                return;
            Monitor.Enter(m_devices);
            try
            {
                int i = 0;
                // The index advances only when a device is kept, because Remove shifts later items
                // down. For example, with [A(closed), B], A is removed, i stays 0, and B is
                // checked next.
                while (i < m_devices.Count)
                {
                    try
                    {
                        var dev = (CMLDevice)m_devices[i];
                        if (!dev.Sock.Connected)
                        {
                            m_devices.Remove(dev);
                            dev = null;
                            continue;
                        }
                        i++;
                    }
                    catch (Exception ex)
                    {
                        if (LogMessage != null)
                            LogMessage(this, new MessageEventArgs(MessageType.Error, string.Format("CheckSockets(): {0}", ex.ToString())));
                    }
                }
            }
            finally
            {
                Monitor.Exit(m_devices);
            }
        }

        /// <summary>
        /// Закрытие ранее установленного соединения (по идентификатору устройства)
        /// </summary>
        /// <param name="endpoint"></param>
        public void CloseConnection(IPEndPoint endpoint)
        {
            if (m_devices == null)
                return;
            Monitor.Enter(m_devices);
            try
            {
                // Endpoints are compared with Equals rather than by reference. Monitor is
                // re-entrant, so RemoveFromDevices taking the same lock from inside here does not
                // deadlock.
                var dev = m_devices.Cast<CMLDevice>().FirstOrDefault(d => Equals((IPEndPoint)d.Sock.RemoteEndPoint, endpoint));
                if (dev != null)
                    RemoveFromDevices(dev);
            }
            finally
            {
                Monitor.Exit(m_devices);
            }
        }

        /// <summary>
        /// Проверка, существует ли в списке подключенных устройств устройство с заданным идентификатором
        /// </summary>
        /// <param name="endpoint"></param>
        /// <returns></returns>
        public bool ContainsEndPoint(IPEndPoint endpoint)
        {
            if (m_devices == null)
                return false;
            Monitor.Enter(m_devices);
            try
            {
                // Devices whose sockets are already disconnected never match.
                return m_devices.Cast<CMLDevice>().Where(dev => dev.Sock.Connected).Any(dev => Equals((IPEndPoint)dev.Sock.RemoteEndPoint, endpoint));
            }
            finally
            {
                Monitor.Exit(m_devices);
            }
        }


        /// <summary>
        /// Проверка на равенство сервера (для дополнительного поднятия серверов в событиях КСШ)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var other = obj as CMLServer;
            // Two servers are equal when their ServerIP matches case-insensitively and their ports
            // are equal.
            return other != null && string.Equals(other.ServerIP, ServerIP, StringComparison.InvariantCultureIgnoreCase) && other.Port == Port;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Отправка данных подключенному устройству. Используется при получении команд для управления БУ 
        /// </summary>
        /// <param name="ep">устройство - получатель</param>
        /// <param name="data">буфер данных</param>
        public void SendToClient(EndPoint ep, byte[] data)
        {
            if (m_devices == null)
                return;

            Monitor.Enter(m_devices);
            try
            {
                // поиск устройства по ip-адресу, на который будем высылать данные
                // (по значению: Socket.RemoteEndPoint отдаёт новый объект при каждом вызове)
                foreach (CMLDevice dev in m_devices)
                {
                    // The first connected device with a matching endpoint receives the data,
                    // encrypted through that device. The send is synchronous and happens while the
                    // list lock is held, so other list operations wait for it.
                    if (!dev.Sock.Connected || !Equals(dev.Sock.RemoteEndPoint, ep))
                        continue;
                    try
                    {
                        var output = dev.Encrypt(data);
                        dev.Sock.Send(output, output.Length, SocketFlags.None);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Removing the device while the foreach is active is only acceptable
                        // because the method returns straight after, without advancing the
                        // enumerator.
                        RemoveFromDevices(dev);
                        if (LogMessage != null)
                            LogMessage(this, new MessageEventArgs(ex, "CMLServer.SendToClient"));
                    }
                    return;
                }
            }
            finally
            {
                Monitor.Exit(m_devices);
            }
            // Reached only when no connected device matched the endpoint.
            if (LogMessage != null)
                LogMessage(this, new MessageEventArgs(MessageType.Error, string.Format("CMLServer.SendToClient: устройство {0} не найдено в списке активных подключений", ep.ToString())));
        }

        /// <summary>
        /// Запуск сервера
        /// </summary>
        public void StartListen()
        {
            // A previous listener is closed first, so calling StartListen again restarts the
            // server instead of leaving two listening sockets.
            if (m_server != null)
            {
                try
                {
                    m_server.Close();
                    m_server = null;
                }
                catch { }
            }
            try
            {
                m_server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                var tcpLinger = new LingerOption(false, 0);
                m_server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, tcpLinger);
                // ReuseAddress lets the port be bound again right after a restart.
                m_server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                if (string.IsNullOrEmpty(m_host))
                {
                    m_server.Bind(new IPEndPoint(IPAddress.Any, m_port));
                    m_host = m_server.LocalEndPoint.ToString().Remove(m_server.LocalEndPoint.ToString().IndexOf(":", StringComparison.Ordinal));
                }
                else
                {
                    m_server.Bind(new IPEndPoint(IPAddress.Parse(m_host), m_port));
                }
                m_server.Listen(m_socketListenBackLog); // начинаем прослушивание подключений
                if (NetworkEvent != null)
                    NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.ServerStarted, m_server.LocalEndPoint));
                // The listener is passed as the state so that OnConnectRequest re-arms on the same
                // socket.
                m_server.BeginAccept(OnConnectRequest, m_server); // установка асинхронного ожидания соединений
            }
            catch (Exception ex)
            {
                if (LogMessage != null)
                    LogMessage(this, new MessageEventArgs(ex));
                // Errors are logged and then rethrown, so the caller still sees a failed start.
                throw;
            }
        }

        /// <summary>
        /// Остановка сервера
        /// </summary>
        public void StopServer()
        {
            try
            {
                if (m_devices != null)
                {
                    Monitor.Enter(m_devices);
                    try
                    {
                        // Device sockets are closed under the list lock, and errors from
                        // individual closes are ignored so that every socket gets its close
                        // attempt.
                        foreach (CMLDevice dev in m_devices)
                        {
                            try
                            {
                                dev.Sock.Close();
                            }
                            catch
                            {
                            }
                        }
                        m_devices.Clear();
                    }
                    finally
                    {
                        Monitor.Exit(m_devices);
                    }
                }
                if (m_server != null)
                {
                    // ServerStopped is raised while the listener is still open, so handlers can
                    // still read LocalEndPoint.
                    if (NetworkEvent != null)
                        NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.ServerStopped, m_server.LocalEndPoint));
                    try
                    {
                        m_server.Shutdown(SocketShutdown.Both);
                    }
                    catch
                    {
                        // потому что сокет мог быть не в том состоянии, чтобы завершиться корректно
                        // игнорируем ошибку завершения и просто закрываем сокет
                    }
                    // Closing the listener makes the pending accept complete. OnConnectRequest
                    // then fails in EndAccept, raises ServerListenError, and stops re-arming.
                    m_server.Close();
                    m_server = null;
                }
                else
                {
                    if (LogMessage != null)
                        LogMessage(this, new MessageEventArgs(MessageType.Ok, "Сервер остановлен"));
                }
            }
            catch (Exception ex)
            {
                if (LogMessage != null)
                    LogMessage(this, new MessageEventArgs(ex));
            }
            finally
            {
                // Reached only when an exception occurred before m_server was set to null above.
                if (m_server != null)
                {
                    m_server.Close();
                }
            }
        }

        /// <summary>
        /// Регистрация нового подключения
        /// </summary>
        /// <param name="sockClient">Сокет подключения</param>
        private void NewConnection(Socket sockClient)
        {
            CMLDevice cmlDev = null;
            try
            {
                if (!sockClient.Connected) // ошибка подключения
                {
                    sockClient.Close();
                    return;
                }
                cmlDev = new CMLDevice(sockClient, m_cryptoMethod, m_masterKey);
                // Receiving is armed before the device is added to the list and before the nonce
                // is sent.
                SetupReceiveCallback(cmlDev);

                Monitor.Enter(m_devices);
                try
                {
                    m_devices.Add(cmlDev);
                }
                finally
                {
                    Monitor.Exit(m_devices);
                }

                // The nonce is sent synchronously and outside the list lock.
                sockClient.Send(cmlDev.GetNonce());
                if (NetworkEvent != null)
                    NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.ConnectedToDevice, cmlDev.Sock.RemoteEndPoint));
            }
            catch (Exception ex)
            {
                // The endpoint is read before Close. cmlDev may still be null if the CMLDevice
                // constructor threw, which RemoveFromDevices tolerates.
                if (NetworkEvent != null)
                    NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DeviceConnectionError, sockClient.RemoteEndPoint, ex.Message));
                sockClient.Close();
                RemoveFromDevices(cmlDev);
            }
        }

        /// <summary>
        /// Обработка запроса на подключение
        /// </summary>
        /// <param name="ar"></param>
        private void OnConnectRequest(IAsyncResult ar)
        {
            // NewConnection catches its own errors, so this catch handles failures of EndAccept
            // itself, such as a listener closed by StopServer. In that case the listener is closed
            // and the accept loop ends.
            Socket server = (Socket)ar.AsyncState;
            try
            {
                // create new connection
                NewConnection(server.EndAccept(ar));
            }
            catch
            {
                if (NetworkEvent != null)
                    NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.ServerListenError));
                server.Close();
                server = null;
            }
            try
            {
                if (server == null)
                    return;
                // Pauses about one millisecond and then waits for the next connection.
                Thread.Sleep(1);
                server.BeginAccept(OnConnectRequest, server);
            }
            catch
            {
                if (server != null)
                    server.Close();
            }
        }

        /// <summary>
        /// Обработка получения данных от устройства
        /// </summary>
        /// <param name="ar"></param>
        private void OnRecievedData(IAsyncResult ar)
        {
            CMLDevice clientDev = (CMLDevice)ar.AsyncState;

            byte[] data = clientDev.GetReceivedData(ar);
            // An empty chunk is treated as the remote side closing. The device is reported as
            // disconnected and removed; the second path in the catch repeats the same steps.
            if (data.Length < 1)  // удаленный клиент закрыл соединение
            {
                try
                {
                    if (NetworkEvent != null)
                        NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DeviceDisconnected, clientDev.RemoteEndpoint));
                    RemoveFromDevices(clientDev);
                }
                catch
                {
                    if (NetworkEvent != null)
                        NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DeviceDisconnected, clientDev.RemoteEndpoint));
                    RemoveFromDevices(clientDev);
                }
                return;
            }

            try
            {
                // A chunk is forwarded whole only if 0xFD appears at index 1 or later. For
                // example, [01 02 FD] is forwarded, while [FD] or a chunk without 0xFD is neither
                // forwarded nor kept. Unlike the client, nothing is carried over between chunks.
                int i = Array.IndexOf(data, (byte)0xFD);
                if (i > 0)
                {
                    if (NetworkEvent != null)
                        NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DataRecieved, clientDev.RemoteEndpoint, data));
                }

                // The next receive is armed only after the event handlers return, so one device's
                // callbacks never overlap.
                SetupReceiveCallback(clientDev);
            }
            catch
            {
                if (NetworkEvent != null)
                    NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DeviceDisconnected, clientDev.RemoteEndpoint));
                RemoveFromDevices(clientDev);
            }
        }

        /// <summary>
        /// Удаление устройства из списка подключенных к серверу
        /// </summary>
        /// <param name="dev"></param>
        private void RemoveFromDevices(CMLDevice dev)
        {
            // Accepts null and devices that are no longer in the list, because ArrayList.Remove
            // ignores items it does not contain. The socket is closed before removal, under the
            // same lock used by the other list operations.
            if (dev == null)
                return;
            Monitor.Enter(m_devices);
            try
            {
                dev.Sock.Close();
                m_devices.Remove(dev);
                dev = null;
            }
            finally
            {
                Monitor.Exit(m_devices);
            }
        }

        /// <summary>
        /// Установка асинхронного приема данных от устройства
        /// </summary>
        /// <param name="device"></param>
        private void SetupReceiveCallback(CMLDevice device)
        {
            try
            {
                // A socket that is no longer connected is dropped instead of being armed for
                // another receive.
                if (device.Sock.Connected)
                {
                    // Passing the device as the state gives OnRecievedData both the buffer and the
                    // socket for this connection.
                    Thread.Sleep(1);
                    // Коллбэк будет вызван при получении любых данных сокетом
                    device.Sock.BeginReceive(device.ByBuff, 0,
                      device.ByBuff.Length,
                      SocketFlags.None,
                      OnRecievedData,
                      device);
                }
                else
                {
                    RemoveFromDevices(device);
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged, and DeviceDisconnected is raised with the endpoint text
                // when it can still be read, captured before Close. The device is then removed
                // from the list.
                if (LogMessage != null)
                    LogMessage(this, new MessageEventArgs(ex));
                if (device.Sock.RemoteEndPoint != null)
                {
                    var endpoint = device.Sock.RemoteEndPoint.ToString();
                    device.Sock.Close();
                    if (NetworkEvent != null)
                        NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DeviceDisconnected, null, endpoint));
                }
                else
                {
                    if (NetworkEvent != null)
                        NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DeviceDisconnected));
                }
                RemoveFromDevices(device);
            }
        }
    }
}
