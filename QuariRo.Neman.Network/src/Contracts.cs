/*
 * Handler signature for events that report a closed device, used by
 * NemanEventSource.ConnectedDeviceClosed.
 */
namespace QuariRo.Neman.Network
{
    public delegate void NemanDeviceClosedEventHandler(object sender, NemanDeviceEventArgs args);
}
