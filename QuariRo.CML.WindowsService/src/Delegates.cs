/*
 * Declares the delegate types for device and EvMan events: the connected-device handler takes a
 * sender and ConnectedDeviceEventArgs, while each EvMan handler takes a single event-args object.
 */
using QuariRo.CML.WindowsService.Controllers;

namespace QuariRo.CML.WindowsService
{
    /// <summary>
    /// Handler of event when connected device object was modified.
    /// </summary>
    /// <param name="sender">Controller was modified.</param>
    /// <param name="args">Event's arguments.</param>
    public delegate void ConnectedDeviceEventHandler(object sender, ConnectedDeviceEventArgs args);
    public delegate void EvManSendFailEventHandler(System.EventArgs e);
    public delegate void EvManResendEventHandler(System.EventArgs e);
    public delegate void EvManDataSentEventHandler(System.EventArgs e);
    public delegate void EvManNetworkConnectedEventHandler(System.EventArgs e);
    public delegate void EvManNetworkDisconnectedEventHandler(System.EventArgs e);
    public delegate void EvManNetworkConnectionFailEventHandler(System.EventArgs e);
    /// <summary>
    /// Unlike the other EvMan handlers, this one receives EvManNetworkErrorEventArgs directly
    /// instead of a base EventArgs.
    /// </summary>
    public delegate void EvManNetworkExceptionEventHandler(EvManNetworkErrorEventArgs e);
    public delegate void EvManConfirmReceiveEventHandler(System.EventArgs e);
}
