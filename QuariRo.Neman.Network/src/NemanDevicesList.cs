/*
 * A synchronized list of NemanDevice that is looked up by remote endpoint. Removing by endpoint
 * raises DeviceRemoved, which NemanEventSource uses to close the matching server connection.
 * Removing a device object through the base Remove does not raise it.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Linq;

namespace QuariRo.Neman.Network
{
    using QuariRo.Common;

    public class NemanDevicesList : System.Collections.Generic.SynchronizedCollection<NemanDevice>
    {
        public event DeviceRemovedEventHandler DeviceRemoved;

        /// <summary>
        /// Получение или задание устройства по его конечной точке
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        public NemanDevice this[IPEndPoint ep]
        {
            // Matches the address text case-insensitively plus the port and returns null when
            // nothing matches, while the setter and Contains use IPEndPoint.Equals.
            get
            {
                return this.FirstOrDefault(d => string.Equals(d.Endpoint.Address.ToString(), ep.Address.ToString(), StringComparison.InvariantCultureIgnoreCase)
                                                && d.Endpoint.Port == ep.Port);
            }
            // Replaces every element whose endpoint equals ep; with no match nothing is added.
            set
            {
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Endpoint.Equals(ep))
                    {
                        this[i] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Проверяет наличие устройства по его конечной точке
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        public bool Contains(IPEndPoint ep)
        {
            return this.Any(d => d.Endpoint.Equals(ep));
        }

        /// <summary>
        /// Only the first match is removed, and the event fires after removal; with no match it
        /// returns false and raises nothing.
        /// </summary>
        public bool Remove(IPEndPoint ep)
        {
            var dev = this.FirstOrDefault(d => d.Endpoint.Equals(ep));

            if (dev == null)
            {
                return false;
            }

            base.Remove(dev);
            
            this.OnDeviceRemoved(ep);

            return true;
        }

        protected virtual void OnDeviceRemoved(IPEndPoint ep)
        {
            if (ep == null)
            {
                return;
            }
            var handler = this.DeviceRemoved;
            if (handler != null)
            {
                handler(new DeviceRemovedEventArgs(ep));
            }
        }
    }
}
