/*
 * Implements the client side of a TCP message protocol. Connect resolves the host and starts an
 * asynchronous connect, OnConnect completes it and starts the receive loop through
 * SetupRecieveCallback, and OnRecievedData re-arms that loop after each chunk. When an encryption
 * method is selected, the caller sends the client nonce with SendNonce. The first reply of at
 * least 21 bytes then carries the server nonce, and CreateSessionKey turns both nonces into a SHA1
 * session key for the encrypter and decrypter. After that, m_cryptSet switches sending and
 * receiving to the crypters. Decoded bytes collect in m_received and are cut into messages ending
 * with 0xFD, each raised through NetworkEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using QuariRo.CML.Network.Cryptography;
using QuariRo.Common;
using QuariRo.Common.EventSources;

namespace QuariRo.CML.Network
{
    /// <summary>
    /// Клиент протокола передачи сообщений ЦАС УРМ
    /// </summary>
    public class CMLClientDevice : IDisposable
    {
        /// <summary>
        /// Размер буфера приемника
        /// </summary>
        private const int BUFFER_SIZE = 256;

        /// <summary>
        /// Ключ по умолчанию для симметричного шифрования
        /// </summary>
        private readonly byte[] m_defaultKey = new byte[]
            {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
            };

        /// <summary>
        /// Алгоритм шифрования данных
        /// </summary>
        private CMLEncryptionAlgorythm m_cryptoMethod;

        /// <summary>
        /// Receive buffer of BUFFER_SIZE bytes that BeginReceive fills. Connect allocates a new one
        /// for each attempt, and Disconnect sets it to null, so a receive can be armed again only
        /// after a new Connect.
        /// </summary>
        private byte[] m_byBuff;

        /// <summary>
        /// Порт TCP-сервера КСШ
        /// </summary>
        private int m_port = 1337;

        /// <summary>
        /// Сообщения сервеа КСШ
        /// </summary>
        private List<byte> m_received;

        /// <summary>
        /// "Одноразовое случайное число" (nonce) сервера КСШ
        /// </summary>
        private byte[] m_serverNonce;

        /// <summary>
        /// IP-адрес TCP-сервера КСШ
        /// </summary>
        private string m_host = string.Empty;

        /// <summary>
        /// "Одноразовое случайное число" (nonce) клиента
        /// </summary>
        private byte[] m_nonce;

        /// <summary>
        /// Assigned to m_masterKey by the constructor whenever an encryption method is chosen.
        /// CreateSessionKey reads exactly its first 20 bytes.
        /// </summary>
        private readonly byte[] m_realKey = new byte[]
            {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
            };

        /// <summary>
        /// Null when the method is None. When encryption is used it must hold at least 20 bytes,
        /// because CreateSessionKey indexes positions 0..19.
        /// </summary>
        private byte[] m_masterKey;

        /// <summary>
        /// Ключ клиента
        /// </summary>
        private string m_sessionKeyString = string.Empty;

        /// <summary>
        /// True only while SendToServer is inside its synchronous Send call. It is reset on both
        /// the success path and the failure path.
        /// </summary>
        private volatile bool m_isSending;

        /// <summary>
        /// Является ли сессия установленной
        /// </summary>
        private volatile bool m_connected;

        /// <summary>
        /// Идет ли в данный момент установка соединения с КСШ
        /// </summary>
        private volatile bool m_connecting;

        /// <summary>
        /// Сокет соединения с КСШ
        /// </summary>
        private Socket m_sock;

        /// <summary>
        /// Флаг установки шифрования
        /// </summary>
        private volatile bool m_cryptSet;

        /// <summary>
        /// Holds a single byte until CreateSessionKey stores the 20-byte SHA1 digest. If either
        /// nonce is missing, the crypters are initialised with whatever value this field currently
        /// holds.
        /// </summary>
        private byte[] m_sessionKey = new byte[] { 0x00 };

        /// <summary>
        /// Алгоритм шифрования данных
        /// </summary>
        private ICMLCrypter m_encrypter = new CMLCryptoNone();

        /// <summary>
        /// Алгоритм дешифрования данных
        /// </summary>
        private ICMLCrypter m_decrypter = new CMLCryptoNone();

        /// <summary>
        /// Конструктор класса CMLClientDevice (по дефолтному, неизмененному ключу шифрования данных)
        /// </summary>
        /// <param name="host">IP-адрес сервера</param>
        /// <param name="port">порт сервера</param>
        /// <param name="cryptMethod">алгоритм шифрования</param>
        /// <param name="masterKey">мастер-ключ для алгоритма шифрования</param>
        public CMLClientDevice(string host, int port, CMLEncryptionAlgorythm cryptMethod, string masterKey)
        {
            // Port is checked before the host, so a call with both values invalid reports only the
            // port.
            if (port < 1 || port > 65535)
            {
                throw new ArgumentOutOfRangeException("Сетевой порт", "Сетевой порт должен быть в промежутке 1..65535!");
            }

            m_port = port;
            if (string.IsNullOrEmpty(host))
            {
                throw new ArgumentOutOfRangeException("Хост сервера", "Необходимо указать хост сервера!");
            }

            m_host = host;

            // Separate encrypter and decrypter instances are created, one for each direction. Any
            // method other than RC4 gets no-op crypters, but m_cryptoMethod still records it, so
            // the nonce handshake still runs for it.
            if (cryptMethod == CMLEncryptionAlgorythm.RC4)
            {
                m_encrypter = new CMLCryptoRC4();
                m_decrypter = new CMLCryptoRC4();
            }
            else
            {
                m_encrypter = new CMLCryptoNone();
                m_decrypter = new CMLCryptoNone();
            }

            m_cryptoMethod = cryptMethod;
            if (m_cryptoMethod != CMLEncryptionAlgorythm.None)
            {
                m_masterKey = m_realKey;
            }

            // Cоздаем TCP/IP-сокет
            m_sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        /// <summary>
        /// Событие регистрации записи в журнале
        /// </summary>
        public event MessageEventHandler LogMessage;

        /// <summary>
        /// Событие обработки полученных данных
        /// </summary>
        public event NetworkEventEventHandler NetworkEvent;

        /// <summary>
        /// Является ли сессия установленной 
        /// </summary>
        public bool Connected
        {
            get
            {
                return m_connected;
            }
        }

        /// <summary>
        /// Идет ли в данный момент установка соединения с КСШ
        /// </summary>
        public bool Connecting
        {
            get
            {
                return m_connecting;
            }
        }

        /// <summary>
        /// Флаг - выполняется ли в данный момент отправка данных
        /// </summary>
        public bool IsSending
        {
            get { return m_isSending; }
        }

        /// <summary>
        /// Используется ли шифрование трафика
        /// </summary>
        public bool UsesEncryption
        {
            // Counts any enum value with a numeric value above zero as encrypted.
            get { return (((uint)m_cryptoMethod) > 0); }
        }

        /// <summary>
        /// Установка асинхронного соединения с сервером
        /// </summary>
        public void Connect()
        {
            // DNS resolution is synchronous and blocks the caller. Only the first IPv4 address is
            // tried. If none is returned, the method ends without raising any event and
            // m_connecting stays false.
            IPHostEntry IPHost = Dns.GetHostEntry(m_host);
            foreach (IPAddress A in IPHost.AddressList)
            {
                if (A.AddressFamily == AddressFamily.InterNetwork
                && !A.IsIPv6LinkLocal
                && !A.IsIPv6Multicast
                && !A.IsIPv6SiteLocal)
                {
                    // A fresh buffer and accumulator are created per attempt, so bytes left over
                    // from an earlier session never prefix messages from the new one.
                    m_byBuff = new byte[BUFFER_SIZE];
                    m_received = new List<byte>();
                    IPEndPoint remoteEndPoint = new IPEndPoint(A, m_port);

                    // закрытый сокет (Disconnect, неудачное подключение) снова не подключить: каждый раз новый
                    if (m_sock != null)
                        m_sock.Close();
                    m_sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    // Регистрация асинхронного подключения
                    m_sock.Blocking = false;
                    // The new socket is passed as the callback state, so OnConnect finishes the
                    // attempt it belongs to even if m_sock has been replaced since.
                    m_sock.BeginConnect(remoteEndPoint, OnConnect, m_sock);
                    m_connecting = true;
                    // Resetting this makes the next received chunk be treated as the server nonce
                    // instead of as message data.
                    m_cryptSet = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Отключение от сервера
        /// </summary>
        public void Disconnect()
        {
            // Closing the socket makes any pending receive complete with an exception.
            // OnRecievedData catches it and raises DisonnectedFromServer.
            if (m_sock != null)
            {
                if (m_sock.Connected)
                {
                    m_sock.Close();
                    m_byBuff = null;
                    m_cryptSet = false;
                }
            }
            // шифраторы остаются для следующего подключения: ключ сессии инициализирует их заново
            if (m_encrypter != null)
            {
                m_encrypter.Deinit();
            }
            if (m_decrypter != null)
            {
                m_decrypter.Deinit();
            }
            // Cleared even when the socket was already closed or never connected.
            m_connected = false;
        }

        /// <summary>
        /// Отправка первого сообщения - запроса установки соединения с сервером (одноразовое случайное число - nonce)
        /// </summary>
        public void SendNonce()
        {
            // Packet layout: byte 0 is 0x02, bytes 1..16 hold the 16-byte nonce, and bytes 17..20
            // stay zero, giving 21 bytes in total. It goes out before m_cryptSet is set, so
            // SendToServer sends it unencrypted.
            if (m_cryptoMethod != CMLEncryptionAlgorythm.None)
            {
                m_nonce = CreateNonce();

                byte[] buff = new byte[21];
                buff[0] = 0x02;
                Array.ConstrainedCopy(m_nonce, 0, buff, 1, m_nonce.Length);

                SendToServer(buff);
                buff = null;
            }
        }

        /// <summary>
        /// Отправка данных серверу
        /// </summary>
        /// <param name="data"></param>
        public void SendToServer(byte[] data)
        {
            // When there is no connected socket, this falls through to DeviceConnectionError with
            // no endpoint.
            if (m_sock != null)
            {
                if (m_sock.Connected)
                {
                    try
                    {
                        m_isSending = true;
                        /* Синхронная отправка данных. 
                      * Если функция вернула управление - значит все отправлено*/
                        if (!m_cryptSet)
                        {
                            m_sock.Send(data, data.Length, SocketFlags.None);
                        }
                        else
                        {
                            var output = m_encrypter.Encode(data);
                            m_sock.Send(output, output.Length, SocketFlags.None);
                        }

                        m_isSending = false;
                        // Raised synchronously on the caller's thread once Send has returned.
                        if (NetworkEvent != null)
                            NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DataSent, m_sock.RemoteEndPoint));

                    }
                    catch (Exception ex)
                    {
                        // A failed send is logged and reported as DeviceConnectionError, but the
                        // socket is not closed here.
                        if (LogMessage != null)
                            LogMessage(this, new MessageEventArgs(ex));
                        m_isSending = false;
                        if (NetworkEvent != null)
                            NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DeviceConnectionError, m_sock.RemoteEndPoint));
                    }
                    // Prevents the generic "not connected" event below from also being raised
                    // after a send attempt.
                    return;
                }
            }

            if (NetworkEvent != null)
                NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DeviceConnectionError));
        }

        /// <summary>
        /// Создание одноразового случайного числа
        /// </summary>
        /// <returns></returns>
        private byte[] CreateNonce()
        {
            // Returns 16 bytes from the cryptographic random generator, or null if encryption is
            // off or the generator throws. Setting byRandom to null in finally does not affect the
            // returned array, because the return value is evaluated before finally runs.
            if (m_cryptoMethod == CMLEncryptionAlgorythm.None)
            {
                return null;
            }

            byte[] byRandom = new byte[16];
            try
            {
                using (var random = new RNGCryptoServiceProvider())
                {
                    random.GetBytes(byRandom);
                }

                return byRandom;
            }
            catch
            {
                return null;
            }
            finally
            {
                byRandom = null;
            }
        }

        /// <summary>
        /// Создает сессионный ключ
        /// </summary>
        private void CreateSessionKey()
        {
            // Hash input is the server nonce (16 bytes), then the client nonce (16), then 20
            // master-key bytes, 52 bytes in total. SHA1 reduces this to the 20-byte session key.
            // If either nonce is missing, only the crypter initialisation below runs.
            if (m_serverNonce != null)
            {
                if (m_serverNonce.Length > 0 && m_nonce != null)
                {
                    ArrayList key = new ArrayList();
                    key.AddRange(m_serverNonce);

                    // m_sessionKeyString serves as a scratch buffer for the two hex log lines
                    // before it receives the final key text. For example, byte 0x0A appends "0A ".
                    m_sessionKeyString = "Союз-nonce: ";
                    key.AddRange(m_nonce);
                    foreach (byte b in m_nonce)
                    {
                        m_sessionKeyString = string.Format("{0}{1:X2} ",
                            m_sessionKeyString, b).ToUpper();
                    }

                    if (LogMessage != null)
                        LogMessage(this, new MessageEventArgs(MessageType.Ok, m_sessionKeyString));

                    m_sessionKeyString = "Сервер-nonce: ";
                    foreach (byte b in m_serverNonce)
                    {
                        m_sessionKeyString = string.Format("{0}{1:X2} ",
                            m_sessionKeyString, b).ToUpper();
                    }

                    if (LogMessage != null)
                        LogMessage(this, new MessageEventArgs(MessageType.Ok, m_sessionKeyString));

                    for (int key_index = 0; key_index < 20; key_index++)
                    {
                        key.Add(m_masterKey[key_index]);
                    }

                    // Вычисляем ключ сессии с помощью алгоритма SHA1
                    using (SHA1 sha1 = new SHA1Managed())
                    {
                        // The return value of ComputeHash is not used; the Hash property read on
                        // the next line holds the same digest.
                        sha1.Initialize();
                        sha1.ComputeHash((byte[])key.ToArray(typeof(byte)));
                        m_sessionKey = sha1.Hash;

                        // The final value is the session key as 40 hex characters with no
                        // separators.
                        m_sessionKeyString = string.Empty;
                        foreach (byte b in m_sessionKey)
                        {
                            m_sessionKeyString = string.Format("{0}{1:X2}",
                                m_sessionKeyString, b).ToUpper();
                        }
                    }
                }
            }
            // Both crypters are initialised with the same key, and this happens even if no new key
            // was derived above.
            if (m_encrypter != null)
            {
                m_encrypter.Init(m_sessionKey);
            }
            if (m_decrypter != null)
            {
                m_decrypter.Init(m_sessionKey);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. m_connecting is cleared first so that every outcome resets
        /// it. EndConnect throws when the connect failed, which leads to the catch block; there the
        /// socket is closed and DeviceConnectionError is raised with a message.
        /// </summary>
        private void OnConnect(IAsyncResult ar)
        {
            Socket sock = (Socket) ar.AsyncState;
            m_connecting = false;
            try
            {
                sock.EndConnect(ar);
                if (sock.Connected)
                {
                    m_connected = true;
                    // ConnectedToServer is raised before the receive loop is armed. A handler can
                    // therefore call SendNonce here, and the server's reply is picked up once
                    // BeginReceive runs.
                    if (NetworkEvent != null)
                        NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.ConnectedToServer, sock.RemoteEndPoint));
                    SetupRecieveCallback(sock);
                }
                else
                {
                    if (NetworkEvent != null)
                        NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DeviceConnectionError, null, "Не удалось установить соединение с сервером"));
                }
            }
            catch (Exception ex)
            {
                sock.Close();
                if (LogMessage != null)
                    LogMessage(this, new MessageEventArgs(ex));
                if (NetworkEvent != null)
                    NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DeviceConnectionError, null, "Не удалось установить соединение с сервером"));
            }
        }


        /// <summary>
        /// Метод, обрабатывающий результат получения данных от сервера
        /// </summary>
        /// <param name="ar"></param>
        private void OnRecievedData(IAsyncResult ar)
        {
            var sock = (Socket)ar.AsyncState;
            if (sock != null)
            {
                try
                {
                    int nReadBytes = sock.EndReceive(ar);
                    if (nReadBytes > 0)
                    {
                        // Handshake branch: the first chunk after connecting while encryption is
                        // on. A chunk shorter than 21 bytes is dropped and the client keeps
                        // waiting. Otherwise bytes 1..16 become the server nonce, matching the
                        // layout used by SendNonce, and any other bytes in that chunk are not
                        // kept.
                        if (((int)m_cryptoMethod) > 0 && !m_cryptSet)
                        {
                            if (nReadBytes >= 21)
                            {
                                m_serverNonce = new byte[16];
                                Array.ConstrainedCopy(m_byBuff, 1, m_serverNonce, 0, 16);

                                CreateSessionKey();

                                m_cryptSet = true;
                            }
                        }
                        else
                        {
                            // Each chunk is decoded and appended to m_received, then complete
                            // messages are split off at every 0xFD. For example, a buffer of [01
                            // 02 FD 03] raises [01 02 FD] and leaves [03] waiting for the next
                            // chunk.
                            byte[] recieved_data = new byte[nReadBytes];
                            Array.ConstrainedCopy(m_byBuff, 0, recieved_data, 0, nReadBytes);
                            m_received.AddRange(m_decrypter.Decode(recieved_data));
                            while (m_received.IndexOf(0xFD) >= 0)
                            {
                                byte[] buff = new byte[m_received.IndexOf(0xFD) + 1];
                                Array.Copy(m_received.ToArray(), buff, buff.Length);
                                if (NetworkEvent != null)
                                    NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DataRecievedFromServer, sock.RemoteEndPoint, buff));
                                m_received.RemoveRange(0, buff.Length); // байты следующего сообщения остаются
                            }
                            recieved_data = null;
                        }
                        // The next receive is armed only after this chunk has been processed, so
                        // callbacks for one socket never overlap.
                        SetupRecieveCallback(sock);
                    }
                    else
                    {
                        // сессия закрыта, если это текущий сокет (не закрытый Disconnect/Connect)
                        if (sock == m_sock)
                            m_connected = false;
                        // A zero-byte read means the server closed the connection. The endpoint
                        // text is captured before Close, because it cannot be read from a closed
                        // socket.
                        if (sock.RemoteEndPoint != null)
                        {
                            var endpoint = sock.RemoteEndPoint.ToString();
                            sock.Disconnect(true);
                            sock.Close();
                            if (NetworkEvent != null)
                                NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DisonnectedFromServer, null, endpoint)); //ссылка, которая больше не существует!!!
                            return;
                        }
                        if (NetworkEvent != null)
                            NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DeviceConnectionError));
                    }
                }
                catch
                {
                    // Any failure, including the exception raised by a socket closed through
                    // Disconnect or Connect, is reported as DisonnectedFromServer. m_connected is
                    // cleared only when the failing socket is still the current one.
                    if (sock == m_sock)
                        m_connected = false;
                    sock.Close();
                    if (NetworkEvent != null)
                        NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DisonnectedFromServer));
                }
            }
            else
            {
                if (NetworkEvent != null)
                    NetworkEvent(this, new NetworkEventEventArgs(NetworkEventType.DisonnectedFromServer));
            }
        }

        /// <summary>
        /// Устновка асинхронного приема сообщений от сервера
        /// </summary>
        /// <param name="sock"></param>
        private void SetupRecieveCallback(Socket sock)
        {
            try
            {
                // Uses the shared m_byBuff. After Disconnect has set it to null this throws, and
                // the socket is closed with only a log entry and no NetworkEvent.
                sock.BeginReceive(m_byBuff, 0, m_byBuff.Length, SocketFlags.None, OnRecievedData, sock);
            }
            catch (Exception ex)
            {
                sock.Disconnect(true);
                sock.Close();
                if (LogMessage != null)
                    LogMessage(this, new MessageEventArgs(ex));
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public void Dispose()
        {
            // Disconnect runs first and the handlers are cleared afterwards. Callbacks that
            // complete later therefore find no subscribers and raise nothing.
            Disconnect();
            LogMessage = null;
            NetworkEvent = null;
            // Connect replaces a null socket with a new one, so the object can still connect after
            // Dispose.
            m_sock = null;
        }

        #endregion
    }
}
