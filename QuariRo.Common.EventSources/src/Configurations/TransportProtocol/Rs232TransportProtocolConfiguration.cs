using QuariRo.Common.EventSources.Attributes;

namespace QuariRo.Common.EventSources.Configurations.TransportProtocol
{
	/// <summary>
	/// Registered under the name "COM", which is the Transport value GetInstance looks up; the
	/// second argument is the screen label key.
	/// </summary>
	[ProtocolName("COM", "WSC_LBL_SOURCE_INPUT_CHANNEL_COM")]
	public class Rs232TransportProtocolConfiguration : BaseTransportProtocolConfiguration
	{
		/// <summary>
		/// Prefix for this configuration's settings, distinct from "Tcp" and "Es".
		/// </summary>
		protected override string Preffix => "Com";

		/// <summary>
		/// Конструктор.
		/// </summary>
		public Rs232TransportProtocolConfiguration()
		{
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="parameters">Параметры протокола.</param>
		public Rs232TransportProtocolConfiguration(string parameters) : base(parameters)
		{
		}

		/// <summary>
		/// Номер COM-порта.
		/// </summary>
		[Alias("PortNumber")]
		public string PortNumber { get; set; }

		/// <summary>
		/// Скорость порта.
		/// </summary>
		[Alias("BaudRate")]
		public int BaudRate { get; set; }
	}
}
