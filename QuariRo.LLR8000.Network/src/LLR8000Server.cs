using QuariRo.Common.EvMan;
using QuariRo.Common.EventSources;
using QuariRo.Common.EventSources.Configurations.TransportProtocol;
using QuariRo.Common.Logging;
using QuariRo.LLR8000.Common;
using System;
using System.Net;
using System.Net.Sockets;

namespace QuariRo.LLR8000.Network
{
    public class LLR8000Server : IDisposable
    {
        #region Private properties
        /// <summary>
        /// Variabile locale rappresentante il ricevitore di connessioni tcp
        /// </summary>
        private TcpListener Listener { get; set; }

        /// <summary>
        /// Logger interno alla classe
        /// </summary>
        private AndromedaLogger Logger { get; set; }

        /// <summary>
        /// Processor di eventi per il protocollo LLR8000
        /// </summary>
        private LLR8000EventProcessor Processor { get; set; }

        /// <summary>
        /// This lock serializes Start, the accept callback and Dispose, so the callback never uses
        /// a listener that Dispose has stopped and cleared.
        /// </summary>
        private readonly object LockListener = new object();

        #endregion
        #region Class Lifecycle
        public LLR8000Server(CommonEventSourceConfig config, EvManSender EvMan)
        {
            // The config must hold TCP/IP settings, because any other transport type leaves
            // parameters null.
            TcpIpTransportProtocolConfiguration parameters = config.TransportProtocol as TcpIpTransportProtocolConfiguration;

            Logger = new AndromedaLogger($"LLR8000Server-{parameters.Host}#{parameters.Port}");

            //Diagnostica
            if (!IPAddress.TryParse(parameters.Host, out IPAddress dAddress))
                throw new ArgumentNullException($"Failed to parse IP address {parameters.Host}");
            
            // Port 0 passes this check.
            if (parameters.Port < 0 || parameters.Port > 65535)
                throw new Exception($"Invalid parameter Port {parameters.Port}");

            // One processor is shared by every client this server accepts.
            Processor = new LLR8000EventProcessor(config, EvMan, Logger);

            Start(dAddress, parameters.Port);

            Logger.Debug($"Server started on {parameters.Host}:{parameters.Port}");
        }

        private void Start(IPAddress address, int port)
        {
            lock (LockListener)
            {
                Listener = new TcpListener(address, port);
                // Diamo avvio al listener dandogli in carico l’attesa dei client
                Listener.Start();
                Listener.BeginAcceptTcpClient(OnClientConnected, Listener);
            }
        }

        /// <summary>
        /// Evento invocato quando un client effettua una connessione.
        /// </summary>
        /// <param name="ar"></param>
        private void OnClientConnected(IAsyncResult ar)
        {
            // Stopping the listener completes the pending accept, and finding Listener null ends
            // the accept loop without starting another accept.
            lock (LockListener)
            {
                // In caso di shut-down non deve più tenere in caricio i client ma lasciare lavorare i thread
                if (Listener == null) return;

                LLR8000Client myClient = null;
                TcpClient newClient = null;
                try
                {
                    //Conferma la connessione del client
                    newClient = Listener.EndAcceptTcpClient(ar);
                    // The client starts reading in its own constructor and is not kept by the
                    // server.
                    myClient = new LLR8000Client(newClient, Logger, Processor);
                    Logger.Debug($"Client {newClient.Client.RemoteEndPoint} connected.");

                    // Ri-aggancio un listener per ciascun nuovo client
                }
                catch (Exception e)
                {
                    Logger.Error("OnClientConnected: " + e.Message);
                    //Dispongo il client in caso di errresponse
                    if (myClient != null)
                    {
                        myClient?.Dispose();
                        myClient = null;
                    }
                    // A client whose wrapper failed is closed here, as nothing else holds it.
                    newClient?.Close();
                }
                finally
                {
                    // Another accept is started in every case, so a failed accept or client setup
                    // does not stop new connections.
                    Listener.BeginAcceptTcpClient(OnClientConnected, Listener);
                }
            }
        }
        /// <summary>
        /// Distruttore
        /// </summary>
        ~LLR8000Server()
        {
            // Passing false releases nothing; the listener is stopped only through Dispose().
            Dispose(false);
        }
        #endregion

        #region IDisposable Support

        /// <summary>
        /// Metodo rinvocabile che disassocia tutte le risorse di sistema dall'istanza del server
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls skip the stop because Listener is cleared, and connected clients are not
        /// closed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (LockListener)
                {
                    if (Listener != null)
                    {
                        Listener.Stop();
                        Listener = null;
                    }
                }

                if (Processor != null)
                    Processor = null;

                Logger?.Debug($"Server stopped.");
                if (Logger != null)
                    Logger = null;
            }
        }
        #endregion
    }
}
