/*
 * Thread-safe list of byte-array events waiting for EvMan to acknowledge them.
 */
using System.Collections.Generic;
using System.Linq;

using QuariRo.CML.Common;

namespace QuariRo.CML.WindowsService
{
    internal class PendingEvManEvents : System.Collections.Generic.SynchronizedCollection<byte[]>
    {

        // Removes last sent event from queue (ACK received)
        public bool RemoveLastSentEvent()
        {
            lock(SyncRoot)
            {
                try
                {
                    if ((Items != null) && (Items.Count > 0))
                    {
                        // Index 0 is the earliest added item, so this assumes events are
                        // acknowledged in the order they were queued. An empty list returns false.
                        Items.RemoveAt(0);
                        return true;
                    }
                }
                catch
                {
                    return false;
                }

                return false;
            }
        }

        ~PendingEvManEvents()
        {
            lock (SyncRoot)
            {
                if (Items != null)
                    Items.Clear();
            }
        }
    }
}
