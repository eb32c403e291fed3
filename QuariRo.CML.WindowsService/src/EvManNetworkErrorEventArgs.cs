/*
 * Carries the exception behind a network failure to OnEvManNetworkException handlers.
 */
using System;

namespace QuariRo.CML.WindowsService
{
    public class EvManNetworkErrorEventArgs : EventArgs
    {
        public EvManNetworkErrorEventArgs(Exception receivedException)
        {
            ReceivedException = receivedException;
        }

        public Exception ReceivedException { get; private set; }
    }
}
