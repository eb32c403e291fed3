/*
 * Carries the device whose connection was closed to ConnectedDeviceClosed handlers.
 */
namespace QuariRo.CML.WindowsService
{
    public class ConnectedDeviceEventArgs : System.EventArgs
    {
        public ConnectedDevice Device { get; set; }

        public ConnectedDeviceEventArgs()
            : base()
        {
        }
    }
}
