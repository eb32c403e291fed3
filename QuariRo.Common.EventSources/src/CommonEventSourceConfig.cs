/*
 * Holds the settings of the universal event source type: the base settings plus a transport
 * protocol configuration and an event-source protocol configuration. The parameterless constructor
 * fills fixed defaults. The row constructors let the base class read the row, then build both
 * protocol objects from that row's Params string. ToString appends both protocols to the base
 * string. EventSourceDBWorker saves that text as Params, so a saved config that is reloaded
 * depends on GetInstance reading back what ToString writes.
 */
using QuariRo.Common.EventSources.DB;
using QuariRo.Common.EventSources.DB.DSEventSourceTableAdapters;
using QuariRo.Common.EventSources.Configurations.TransportProtocol;
using QuariRo.Common.EventSources.Configurations.EventSource;

namespace QuariRo.Common.EventSources
{
	/// <summary>
	/// Универсальный источник событий
	/// </summary>
	public class CommonEventSourceConfig : BaseEventSourceConfig
	{
		#region Constants

		public const string WindowsServiceName = "C.Nord Multi Event Source";
		public const string WindowsServiceTitle = "C.Nord Multi Event Source";
		public const string WindowsServiceDescription = "Security Center Multi event source";

		#endregion

		#region Constructors

		public CommonEventSourceConfig()
		{
			EventSourceId = -1;
			Name = EventSourceType.CommonEventSourceType.Name;
			Description = EventSourceType.CommonEventSourceType.Description;
			EventSourceType = EventSourceType.CommonEventSourceType;
			ServiceRestartRequired = false;
			ChannelType = ChannelType.Ethernet;
			InternalNumber = 9001;
			ObjectNumberShift = 0;
			ChannelNum = 1;

			// A new config starts with TCP/IP transport and the LLR8000 protocol until a caller
			// replaces them.
			TransportProtocol = new TcpIpTransportProtocolConfiguration();
			EventSourceProtocol = new LLR8000EventSourceProtocolConfiguration();
		}

		public CommonEventSourceConfig(EventSource row) : base(row)
		{
			// This is set after base(row) has run, so the type is always the universal one,
			// whatever the base constructor assigned.
			EventSourceType = EventSourceType.CommonEventSourceType;
			// Both protocols are parsed from the same Params text, the one that ToString below
			// produced when the config was saved.
			TransportProtocol = BaseTransportProtocolConfiguration.GetInstance(row.Params);
			EventSourceProtocol = BaseEventSourceProtocolConfiguration.GetInstance(row.Params);
		}

		public CommonEventSourceConfig(DSEventSource.EventSourceRow row) : base(row)
		{
			EventSourceType = EventSourceType.CommonEventSourceType;
			TransportProtocol = BaseTransportProtocolConfiguration.GetInstance(row.Params);
			EventSourceProtocol = BaseEventSourceProtocolConfiguration.GetInstance(row.Params);
		}

		#endregion

		#region Properties

		public BaseTransportProtocolConfiguration TransportProtocol { get; set; }
		public BaseEventSourceProtocolConfiguration EventSourceProtocol { get; set; }

		#endregion

		#region Methods

		public override string ToString()
		{
			string paramsStr = base.ToString();

			// A null protocol leaves its segment out of the text.
			if (TransportProtocol != null)
			{
				// Example: a base string "X" becomes "X;Transport=<name><text>". No separator is
				// added between the name and the protocol's own ToString text.
				paramsStr += string.Format(";Transport={0}{1}", TransportProtocol.ProtocolName, TransportProtocol);
			}

			if (EventSourceProtocol != null)
			{
				paramsStr += string.Format(";Protocol={0}{1}", EventSourceProtocol.ProtocolName, EventSourceProtocol);
			}

			return paramsStr;
		}

		#endregion    
	}
}
