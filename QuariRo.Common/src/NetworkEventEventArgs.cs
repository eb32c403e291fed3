/*
 * Defines the kinds of network event and the arguments that carry one: the event type, an optional
 * endpoint, a device object, raw bytes and a message. Every public constructor except the
 * type-only one chains into the five-argument constructor with an empty message by default. The
 * type-only constructor passes a null message. Many enum names are aliases that share the value of
 * a base member.
 */
using System;
using System.Net;

namespace QuariRo.Common
{
  /// <summary>
  /// The base members number 0 to 14 in order. An alias equals its target, so a switch cannot have
  /// case labels for both.
  /// </summary>
  public enum NetworkEventType
  {
    None,
    ServerStart,
    ServerStop,
    Connected,
    Disconnected,
    DataSentToClient,
    ReceivedData,
    DataSentToServer,
    DataReceivedFromServer,
    ConnectedToServer,
    DisconnectedFromServer,
    SocketError,
    AcceptError,
    NonceReceivedFromServer,
    NonceSentToServer,

    // Names the servers raise and the services handle; each is one of the events above.
    ServerStarted = ServerStart,
    Started = ServerStart,
    ServerStopped = ServerStop,
    Stoped = ServerStop,
    ClientConnected = Connected,
    ConnectedToDevice = Connected,
    ClientDisconnected = Disconnected,
    DeviceDisconnected = Disconnected,
    Closed = Disconnected,
    DataReceived = ReceivedData,
    DataRecieved = ReceivedData,
    Received = ReceivedData,
    MessageReceived = ReceivedData,
    DataSent = DataSentToServer,
    DataRecievedFromServer = DataReceivedFromServer,
    DisonnectedFromServer = DisconnectedFromServer,
    NetworkError = SocketError,
    Error = SocketError,
    CommandSendingError = SocketError,
    DeviceConnectionError = SocketError,
    ServerListenError = AcceptError,
    Exception = AcceptError
  };

  public delegate void NetworkEventEventHandler(object sender, NetworkEventEventArgs e);

  public class NetworkEventEventArgs : EventArgs
  {
    /// <summary>
    /// An argument statically typed EndPoint picks the EndPoint overload, because it is more
    /// specific than object; only other types end up in Device.
    /// </summary>
    public NetworkEventEventArgs(NetworkEventType eventType, object device) :
      this(eventType, null, device, null, string.Empty)
    {
    }

    public NetworkEventEventArgs(NetworkEventType eventType, object device, byte[] byteData) :
      this(eventType, null, device, byteData, string.Empty)
    {
    }

    public NetworkEventEventArgs(NetworkEventType eventType, EndPoint endPoint, string message) :
      this(eventType, endPoint, null, null, message)
    {
    }

    public NetworkEventEventArgs(NetworkEventType eventType, EndPoint endPoint, object device, byte[] byteData, string message)
    {
      EventType = eventType;
      EndPoint = endPoint;
      Device = device;
      Message = message;
      ByteData = byteData;
    }

    public NetworkEventEventArgs(NetworkEventType eventType, EndPoint endPoint) :
      this(eventType, endPoint, null, null, string.Empty)
    { }

    public NetworkEventEventArgs(NetworkEventType eventType, EndPoint endPoint, byte[] byteData) :
      this(eventType, endPoint, null, byteData, string.Empty)
    { }

    /// <summary>
    /// Unlike the other public constructors, this one leaves Message null rather than empty.
    /// </summary>
    public NetworkEventEventArgs(NetworkEventType eventType) :
      this(eventType, null, null, null, null)
    { }

    /// <summary>
    /// The null binds as the EndPoint, so this goes through the endpoint-and-message constructor
    /// with no endpoint.
    /// </summary>
    public NetworkEventEventArgs(NetworkEventType eventType, string message) :
      this(eventType, null, message)
    { }

    /// <summary>
    /// Protected, so only derived classes can use it; it gives type None with every field null.
    /// </summary>
    protected NetworkEventEventArgs()
    {
      EventType = NetworkEventType.None;
      EndPoint = null;
      Device = null;
      Message = null;
      ByteData = null;
    }

    public byte[] ByteData { get; private set; }
    public EndPoint EndPoint { get; private set; }
    public NetworkEventType EventType { get; private set; }
    public object Device { get; private set; }
    /// <summary>
    /// True for any non-null array, including an empty one.
    /// </summary>
    public bool HasByteData { get { return ByteData != null; } }
    public string Message { get; private set; }
  }
}
