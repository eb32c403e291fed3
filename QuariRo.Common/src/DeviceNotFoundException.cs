/*
 * Exception for a device that cannot be found, raised with or without a message.
 */
using System;

namespace QuariRo.Common
{
	public class DeviceNotFoundException : Exception
	{
		public DeviceNotFoundException(String message) :
			base(message)
		{
		}

		public DeviceNotFoundException()
		{
		}
	}
}
