/*
 * Registers the LLR8000 event-source protocol under the name GetInstance looks up.
 */
using QuariRo.Common.EventSources.Attributes;


namespace QuariRo.Common.EventSources.Configurations.EventSource
{
	[ProtocolName("LLR8000", "WSC_EVENT_SOURCE_NAME_LLR8000")]
	public class LLR8000EventSourceProtocolConfiguration : BaseEventSourceProtocolConfiguration
	{
		public LLR8000EventSourceProtocolConfiguration()
		{
		}

		/// <summary>
		/// Reflection in GetInstance calls this overload with the whole parameter string.
		/// </summary>
		public LLR8000EventSourceProtocolConfiguration(string parameters) : base(parameters)
		{
		}
	}
}
