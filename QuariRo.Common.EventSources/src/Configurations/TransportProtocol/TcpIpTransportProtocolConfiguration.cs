using QuariRo.Common.EventSources.Attributes;

namespace QuariRo.Common.EventSources.Configurations.TransportProtocol
{
	/// <summary>
	/// Конфигурация транспортного протокола TCP/IP.
	/// </summary>
	[ProtocolName("TCP", "WSC_LBL_SOURCE_INPUT_CHANNEL_TCP")]
	public class TcpIpTransportProtocolConfiguration : BaseTransportProtocolConfiguration
	{
		/// <summary>
		/// Prefix for this configuration's settings, distinct from "Com" and "Es".
		/// </summary>
		protected override string Preffix => "Tcp";

		/// <summary>
		/// IP-адрес.
		/// </summary>
		[Alias("Host")]
		public string Host { get; set; } = "0.0.0.0";

		/// <summary>
		/// Конструктор.
		/// </summary>
		public TcpIpTransportProtocolConfiguration()
		{
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="parameters">Параметры протокола.</param>
		public TcpIpTransportProtocolConfiguration(string parameters) : base(parameters)
		{
		}

		/// <summary>
		/// Порт.
		/// </summary>
		[Alias("Port")]
		public int Port { get; set; }
	}
}
