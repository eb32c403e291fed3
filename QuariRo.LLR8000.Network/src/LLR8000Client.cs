using QuariRo.Common.Logging;
using QuariRo.LLR8000.Common;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace QuariRo.LLR8000.Network
{
    public class LLR8000Client : BaseLLR8000Stream, IDisposable
    {
        #region Private Properties

        private TcpClient Client { get; set; }

        private EndPoint ClientEndPoint { get; }

        private volatile NetworkStream NStream;

        /// <summary>
        /// Each read asks for at most 28 bytes, the size of one event message, but a read may
        /// return fewer.
        /// </summary>
        private volatile byte[] ReceivedData = new byte[MESSAGE_LENGTH];

        #endregion Private Properties

        #region Class lifecycle
        public LLR8000Client(TcpClient client, AndromedaLogger logger, LLR8000EventProcessor processor) :
            base(processor, logger)
        {
            Client = client;
            // The endpoint is kept separately so log lines can still name the peer after Client
            // has been closed.
            ClientEndPoint = client.Client.RemoteEndPoint;
            NStream = client.GetStream();
            // The first read starts here, and each completion starts the next one, so only one
            // read is pending at a time.
            NStream.BeginRead(ReceivedData, 0, ReceivedData.Length, OnRead, null);
        }

        /// <summary>
        /// Evento invocato quando riceviamo nuovi dati su un client valido
        /// </summary>
        /// <param name="ar"></param>
        private void OnRead(IAsyncResult ar)
        {
            // A zero-byte read means the peer closed the connection, and an exception means the
            // stream failed or was already disposed; either way reading stops.
            try
            {
                // Connessione chiusa dal client
                if (NStream.EndRead(ar) == 0)
                {
                    Dispose();
                    return;
                }
            }
            catch
            {
                Dispose();
                return;
            }
            
            // The finally block starts the next read even if processing throws.
            try
            {
                // Processiamo i dati ricevuti
                ProcessData(Encoding.ASCII.GetString(ReceivedData).Replace("\0", string.Empty));
            }
            finally
            {
                // A fresh zeroed buffer is needed because the whole buffer is decoded and only NUL
                // bytes are stripped, so reusing it after a short read would carry bytes from the
                // previous message.
                try
                {
                    // Alloca nuovamente il buffer per i nuovi dati
                    ReceivedData = new byte[MESSAGE_LENGTH];
                    // Mi rimetto in ascolto per nuovi dati
                    NStream.BeginRead(ReceivedData, 0, ReceivedData.Length, OnRead, null);
                }
                catch (Exception ex)
                {
                    // Starting the next read fails once the stream has been disposed, and the
                    // client then shuts down.
                    Logger.Error($"Client.OnRead {ClientEndPoint}: " + ex.Message);
                    Dispose();
                }
            }
        }

        ~LLR8000Client()
        {
            // Passing false releases nothing; the stream and socket are released only through
            // Dispose().
            Dispose(false);
        }
        #endregion
        #region Class BaseLLR8000Stream implementations

        /// <summary>
        /// Metodo invocato prima di svuotare il buffer lo scopo è quello di dettagliare la richiesta prima che venga
        /// processata
        /// </summary>
        /// <param name="bufferData">Dati presenti nel buffer di input</param>
        /// <param name="error">Errore al processamento delle ultime istruzioni</param>
        protected override void BeforeFlushBuffer(string bufferData, string error)
        {
            // Buffer contents about to be discarded are logged at error level, while extracted
            // messages go to info.
            Logger.Error($"{ClientEndPoint} RECV: '{bufferData}'");
        }

        /// <summary>
        /// Metodo chiamato ogni qual volta un messaggio è stato estratto dal buffer
        /// </summary>
        /// <param name="message"></param>
        protected override void OnProcessedMessage(string message)
        {
            Logger.Info($"{ClientEndPoint} RECV: '{message}'");
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Metodo rinvocabile che disassocia tutte le risorse di sistema dall'istanza del client
        /// </summary>
        public void Dispose()
        {
            Logger.Debug($"Client {ClientEndPoint} disconnected.");

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Fields are cleared after release, so later calls do nothing more.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (NStream != null)
                {
                    NStream.Dispose();
                    NStream = null;
                }

                if (Client != null)
                {
                    Client.Close();
                    Client = null;
                }
            }
        }

        #endregion
    }
}
