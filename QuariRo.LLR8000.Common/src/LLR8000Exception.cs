/*
 * Carries the system event kind and a numeric event code (0 if none), which
 * SendSystemEvent(LLR8000Exception) passes to EvMan along with the message.
 */
using System;

namespace QuariRo.LLR8000.Common
{
	internal class LLR8000Exception : Exception
	{
		public SystemEventEnum SystemEventEnum { get; }
		public uint EventCode { get; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="systemEventEnum"></param>
		/// <param name="message"></param>
		public LLR8000Exception(SystemEventEnum systemEventEnum, String message, uint eventCode = 0) : base(message)
		{
			SystemEventEnum = systemEventEnum;
			EventCode = eventCode;
		}
	}
}
