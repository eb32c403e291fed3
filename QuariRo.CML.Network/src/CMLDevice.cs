/*
 * Wraps one accepted socket as a link that is either plain or RC4-encrypted. With encryption on,
 * the caller first sends the 21-byte frame from GetNonce. The first reply of at least 21 bytes
 * carries the peer's nonce, and CreateSessionKey turns both nonces and the master key into a SHA-1
 * session key for separate encrypt and decrypt ciphers. After that, Encrypt codes outgoing bytes
 * and each receive completion passed to GetReceivedData is decoded in arrival order. The receive
 * buffer ByBuff is owned here and reused for every asynchronous receive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using QuariRo.CML.Network.Cryptography;

namespace QuariRo.CML.Network
{
    public class CMLDevice
    {
        /// <summary>
        /// GetReceivedData reads received bytes back from this array, so each asynchronous receive
        /// must be started into ByBuff.
        /// </summary>
        private byte[] m_byBuff = new byte[BUFFER_SIZE];
        private const int BUFFER_SIZE = 256;

        private byte[] m_sessionKey = new byte[1];
        /// <summary>
        /// The peer's 16-byte nonce, taken from bytes 1..16 of its handshake frame.
        /// </summary>
        private byte[] m_soyuzNonce;
        private byte[] m_masterKey;
        /// <summary>
        /// Our own 16-byte nonce, replaced on every GetNonce call. It must be the one the peer saw
        /// before it replied, because the session key is derived from it.
        /// </summary>
        private byte[] m_nonce;
        private readonly CMLEncryptionAlgorythm m_cryptoMethod;
        private ICMLCrypter m_encrypter = new CMLCryptoNone();
        private ICMLCrypter m_decrypter = new CMLCryptoNone();

        /// <summary>
        /// Set once the session key is derived. Until then, received data is treated as the peer's
        /// handshake reply.
        /// </summary>
        private bool m_cryptSet;
        private readonly IPEndPoint m_remoteEndpoint;

        /// <summary>
        /// When encryption is used, masterKey must hold at least 20 bytes, because CreateSessionKey
        /// reads its first 20.
        /// </summary>
        public CMLDevice(Socket sock, CMLEncryptionAlgorythm cryptMethod, byte[] masterKey)
        {
            Sock = sock;
            Address = sock.RemoteEndPoint.ToString();
            // запоминаем адрес при подключении: после сброса соединения (RST) Socket.RemoteEndPoint бросает исключение
            m_remoteEndpoint = (IPEndPoint)sock.RemoteEndPoint;

            // Two separate cipher objects are keyed identically later. Sending and receiving
            // therefore each advance their own keystream, so outgoing traffic never shifts the
            // decoding of incoming bytes.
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
            m_masterKey = masterKey;
        }

        /// <summary>
        /// Returns null when unencrypted. Otherwise it returns a 21-byte frame: marker 0x2, then
        /// the fresh 16-byte nonce at offsets 1..16, then four zero bytes.
        /// </summary>
        public byte[] GetNonce()
        {
            if (m_cryptoMethod == CMLEncryptionAlgorythm.None) return null;

            m_nonce = CreateNonce();

            byte[] output = new byte[21];

            output[0] = (byte)0x2;
            Array.ConstrainedCopy(m_nonce, 0, output, 1, m_nonce.Length);

            return output;
        }

        public string Address { get; private set; }
        public byte[] ByBuff { get { return m_byBuff; } }
        public Socket Sock { get; private set; }

        /// <summary>
        /// Yields the endpoint cached at connect time, but only while the socket still reports
        /// Connected.
        /// </summary>
        public IPEndPoint RemoteEndpoint
        {
            get
            {
                if (Sock == null) return null;
                if (!Sock.Connected) return null;
                return m_remoteEndpoint;
            }
        }

        public void ClearBuffers()
        {
            Array.Clear(m_byBuff, 0, BUFFER_SIZE);
        }

        public byte[] Encrypt(byte[] input)
        {
            return m_encrypter.Encode(input);
        }

        /// <summary>
        /// Completes one receive and returns the plaintext it produced. An empty array means a
        /// failed or zero-length receive, or a handshake reply shorter than 21 bytes; in that last
        /// case m_cryptSet stays false, so the next receive is tried as the handshake again. A
        /// completed handshake returns the single byte 0xFD instead of data.
        /// </summary>
        public byte[] GetReceivedData(IAsyncResult ar)
        {
            int iRx = 0;

            try
            {
                // If EndReceive throws, the socket is closed and iRx stays 0, so an empty array is
                // returned.
                iRx = Sock.EndReceive(ar);
            }
            catch
            {
                Sock.Close();
                ClearBuffers();
            }

            List<byte> notProcessed = new List<byte>();

            if (0 < iRx)
            {
                // This relies on None being 0, so any other enum value counts as encrypted.
                if ((m_cryptoMethod > CMLEncryptionAlgorythm.None) && !m_cryptSet)
                {
                    if (iRx >= 21)
                    {
                        m_soyuzNonce = new byte[16];

                        // The peer frame mirrors ours: byte 0 is skipped and the 16 nonce bytes
                        // follow it.
                        Array.ConstrainedCopy(m_byBuff, 1, m_soyuzNonce, 0, 16);

                        CreateSessionKey();

                        m_cryptSet = true;

                        // 0xFD tells the caller the handshake finished. It is not received data.
                        notProcessed.Add((byte)0xFD);

                        ClearBuffers();
                    }
                }
                else
                {
                    try
                    {
                        // Only the iRx bytes actually received are decoded. Older bytes further
                        // along the buffer are ignored.
                        byte[] toDecrypt = new byte[iRx];
                        Array.ConstrainedCopy(m_byBuff, 0, toDecrypt, 0, iRx);
                        notProcessed.AddRange(m_decrypter.Decode(toDecrypt));

                        if ((Sock != null) && (Sock.Connected))
                        {
                            int available = Sock.Available;

                            // Bytes beyond the buffer are read synchronously and decoded right
                            // after the first chunk, so the RC4 decrypter sees the stream in
                            // order.
                            if (available > 0)
                            {
                                // остаток, не вошедший в буфер, - продолжение тех же данных
                                var buffer = new byte[available];
                                notProcessed.AddRange(m_decrypter.Decode(buffer.Take(Sock.Receive(buffer)).ToArray()));
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return notProcessed.ToArray();
        }

        /// <summary>
        /// Returns 16 bytes from the platform's cryptographic random generator. It returns null
        /// when unencrypted or if generation throws.
        /// </summary>
        private byte[] CreateNonce()
        {
            if (m_cryptoMethod == CMLEncryptionAlgorythm.None) 
                return null;

            byte[] result = new byte[16];

            try
            {
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(result);
                }

                return result;
            }
            catch
            {
                return null;
            }
            finally
            {
                result = null;
            }
        }

        /// <summary>
        /// The key is SHA-1 over 52 bytes: our nonce (16), the peer nonce (16) and the first 20
        /// master-key bytes, giving a 20-byte key. If either nonce is missing, hashing is skipped
        /// and both ciphers are initialized with whatever m_sessionKey already holds.
        /// </summary>
        private void CreateSessionKey()
        {
            if ((m_soyuzNonce == null) || (m_soyuzNonce.Length == 0) || (m_nonce == null))
            {
            }
            else
            {
                ArrayList concated = new ArrayList();

                concated.AddRange(m_nonce);
                concated.AddRange(m_soyuzNonce);

                for (int n = 0; n < 20; n++)
                {
                    concated.Add(m_masterKey[n]);
                }

                using (SHA1 sha1 = new SHA1Managed())
                {
                    sha1.Initialize();
                    sha1.ComputeHash((byte[])concated.ToArray(typeof(byte)));
                    m_sessionKey = sha1.Hash;
                }
            }

            // Both ciphers get the same key, so their keystreams start from the same state.
            if (m_encrypter != null)
                m_encrypter.Init(m_sessionKey);
            if (m_decrypter != null)
                m_decrypter.Init(m_sessionKey);
        }

    }
}
