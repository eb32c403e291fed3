/*
 * Hands subscribers the IP endpoint of a removed device; the endpoint is set once in the
 * constructor and cannot change afterwards.
 */
using System;
using System.Net;

namespace QuariRo.Common
{
  public delegate void DeviceRemovedEventHandler(DeviceRemovedEventArgs e);

  public class DeviceRemovedEventArgs : EventArgs
  {
    private readonly IPEndPoint m_endpoint;

    public DeviceRemovedEventArgs(IPEndPoint endpoint)
    {
      m_endpoint = endpoint;
    }

    public IPEndPoint Endpoint
    {
      get { return m_endpoint; }
    }
  }
}
