/*
 * Keeps the list of connected devices and lets callers find, replace, remove or update a device by
 * its remote address and port. Each lookup holds SyncRoot while it scans. Two IPEndPoint objects
 * match when their addresses print the same text and their ports are equal, even if they are
 * different instances. Removal by endpoint raises DeviceRemoved before the item leaves the list,
 * so a subscriber still sees the device's endpoint.
 */
using System.Collections.Generic;
using System.Net;
using QuariRo.Common;

namespace QuariRo.CML.WindowsService
{
    /// <summary>
    /// Коллекция устройств, подключенных к серверу
    /// </summary>
    public class CMLDevicesList : SynchronizedCollection<ConnectedDevice>
    {
        /// <summary>
        /// Raised by Remove(IPEndPoint) while SyncRoot is held, so handlers run inside the list
        /// lock. Removals through the base Remove(ConnectedDevice), RemoveAt or Clear do not raise
        /// it.
        /// </summary>
        public event DeviceRemovedEventHandler DeviceRemoved;

        public ConnectedDevice this[IPEndPoint ep]
        {
            get
            {
                lock (SyncRoot)
                {
                    for (int i = 0; i < Count; i++)
                    {
                        // Compares the address text and the port rather than IPEndPoint
                        // references, so an endpoint rebuilt from the same address and port still
                        // finds the device.
                        if ((this[i].Endpoint.Address.ToString() == ep.Address.ToString()) &&
                            (this[i].Endpoint.Port == ep.Port))
                        {
                            return this[i];
                        }
                    }
                }

                // Thrown after the lock is released when no device has this address and port.
                throw new DeviceNotFoundException();
            }
            set
            {
                lock (SyncRoot)
                {
                    for (int i = 0; i < Count; i++)
                    {
                        if ((this[i].Endpoint.Address.ToString() == ep.Address.ToString()) &&
                            (this[i].Endpoint.Port == ep.Port))
                        {
                            // Replaces the element at the matching index, keeping its position in
                            // the list.
                            this[i] = value;
                            return;
                        }
                    }
                }

                throw new DeviceNotFoundException();
            }
        }

        public bool Contains(IPEndPoint ep)
        {
            lock (SyncRoot)
            {
                for (int i = 0; i < Count; i++)
                {
                    if ((this[i].Endpoint.Address.ToString() == ep.Address.ToString()) &&
                        (this[i].Endpoint.Port == ep.Port))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool Remove(IPEndPoint ep)
        {
            lock (SyncRoot)
            {
                for (int i = 0; i < Count; i++)
                {
                    if ((this[i].Endpoint.Address.ToString() == ep.Address.ToString()) &&
                        (this[i].Endpoint.Port == ep.Port))
                    {
                        // If a DeviceRemoved handler throws, RemoveAt is skipped, the device stays
                        // in the list and the method returns false.
                        try
                        {
                            if (DeviceRemoved != null)
                            {
                                DeviceRemoved(new DeviceRemovedEventArgs(this[i].Endpoint));
                            }
                            RemoveAt(i);

                            return true;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }
            }

            return false;
        }

        public bool SetBufSize(IPEndPoint ep, uint bufSize)
        {
            lock (SyncRoot)
            {
                for (int i = 0; i < Count; i++)
                {
                    if ((this[i].Endpoint.Address.ToString() == ep.Address.ToString()) &&
                        (this[i].Endpoint.Port == ep.Port))
                    {
                        ConnectedDevice device = this[i];

                        // ConnectedDevice is a class, so this change is seen by every holder of
                        // this device object. The next line stores the same object back at the
                        // same index.
                        device.BUFSIZE = bufSize;

                        this[i] = device;
                        
                        return true;
                    }
                }

                // Returns false when no device matches; the buffer size is then not recorded
                // anywhere.
                return false;
            }
        }
    }
}
