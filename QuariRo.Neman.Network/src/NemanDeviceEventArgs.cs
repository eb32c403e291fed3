/*
 * Event data carrying the device that a closed-connection event is about.
 */
using System;

namespace QuariRo.Neman.Network
{
    public class NemanDeviceEventArgs : EventArgs
    {
        public NemanDevice Device { get; set; }
    }
}
