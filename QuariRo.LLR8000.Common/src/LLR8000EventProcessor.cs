/*
 * Parses one fixed-layout text message into an event for EvMan, and reports system events to both
 * EvMan and the log. The site number is shifted by the configured amount, and the event code is
 * mapped to a role through the shared code table. Failures are thrown rather than reported,
 * leaving the caller to report them.
 */
using QuariRo.Common.EvMan;
using QuariRo.Common.EventSources;
using QuariRo.Common.Logging;
using System;
using System.Linq;

namespace QuariRo.LLR8000.Common
{
	public class LLR8000EventProcessor
	{
		#region fields and properties
		private CodeTable CodeTable { get; } = CodeTable.GetInstance();

		/// <summary>
		/// EvMan sender
		/// </summary>
		private EvManSender EvMan { get; }

		/// <summary>
		/// Logger
		/// </summary>
		private AndromedaLogger Logger { get; }

		/// <summary>
		/// Configuration
		/// </summary>
		private CommonEventSourceConfig Config { get; }
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="config">Configuration</param>
		public LLR8000EventProcessor(CommonEventSourceConfig config, EvManSender evMan, AndromedaLogger logger)
		{
			Config = config;
			EvMan = evMan;
			Logger = logger;
		}

		/// <summary>
		/// Message processing
		/// </summary>
		/// <param name="message">Message</param>
		public void ProcessMessage(String message)
		{
			// Characters 0–3 are the site number, 4–6 the event code and 7–9 the signal level;
			// e.g. "0123005…" gives site 123 and code "005", which ZoneNumber turns into zone 5.
			var model = new LLR8000Model();
			uint parseResult = default(uint);
			// A non-numeric site throws a plain Exception, unlike the unknown-code case below,
			// which carries a system event kind and a code.
			if (!uint.TryParse(new String(message.Take(4).ToArray()), out parseResult))
				throw new Exception($@"Failed to recognize site number {new String(message.Take(4).ToArray())}");

			model.ObjectNumber = parseResult + Config.ObjectNumberShift;
			model.EventCode = new String(message.Skip(4).Take(3).ToArray());
			model.SignalLevel = new String(message.Skip(7).Take(3).ToArray());
			var dateTime = DateTime.Now;
			String role = null;

			//Finding the event type type
			if ((role = CodeTable[model.EventCode]) == null)
				throw new LLR8000Exception(SystemEventEnum.ZZYX, $@"Event code matching {model.EventCode} not found", uint.TryParse(model.EventCode, out parseResult) ? parseResult : 0);

			// Without an EvMan the event is dropped; the signal level is parsed but never sent.
			EvMan?.AddEvent(Config, role, model.ObjectNumber, 0, model.ZoneNumber, dateTime);
		}

		public void SendSystemEvent(SystemEventEnum se, String message)
		{
			EvMan?.AddEvent(se.ToString(), Config.InternalNumber, DateTime.Now, 0, 0);

			Logger.Warning($"System({se}): " + message);
		}

		/// <summary>
		/// Sending a system event to EvMan
		/// </summary>
		/// <param name="se">The emergency</param>
		internal void SendSystemEvent(LLR8000Exception se)
		{
			EvMan?.AddEvent(se.SystemEventEnum.ToString(), Config.InternalNumber, DateTime.Now, 0, se.EventCode);

			Logger.Warning($"System({se.SystemEventEnum}): " + se.Message);
		}
	}
}
