/*
 * Keeps the same kind of name-to-class registry as for event sources, but for transport
 * configurations such as COM and TCP, and picks the class from the Transport key. A direct
 * subclass without ProtocolName, or two sharing one name, makes the type initializer throw when
 * Protocols is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuariRo.Common.EventSources.Configurations.TransportProtocol
{
	/// <summary>
	/// Базовая конфигурация транспортного протокола.
	/// </summary>
	public abstract class BaseTransportProtocolConfiguration : BaseProtocolConfiguration
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		protected BaseTransportProtocolConfiguration()
		{
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="parameters">Параметры протокола.</param>
		protected BaseTransportProtocolConfiguration(string parameters) : base(parameters)
		{
		}

		/// <summary>
		/// Протоколы.
		/// </summary>
		public static Dictionary<string, Type> Protocols =
			typeof(BaseTransportProtocolConfiguration).Assembly.GetTypes()
				.Where(a => a.BaseType == typeof(BaseTransportProtocolConfiguration))
				.ToDictionary(
					a => ((Attributes.ProtocolNameAttribute)a.GetCustomAttributes(typeof(Attributes.ProtocolNameAttribute), false).First()).Name,
					a => a);

		/// <summary>
		/// Возвращает экземпляр по параметрам.
		/// </summary>
		/// <param name="parameters">Параметры.</param>
		public static BaseTransportProtocolConfiguration GetInstance(string parameters)
		{
			// For "Protocol=LLR8000;Transport=TCP;Port=5000" the upper-cased key TRANSPORT yields
			// "TCP".
			string name =
			parameters.Split(';')
			.Select(a => a.Split('='))
			.Select(a => new KeyValuePair<string, string>(a[0].ToUpper(), a[1]))
				.FirstOrDefault(a => a.Key == "Transport".ToUpper()).Value;
			// The TCP configuration then gets the full string, including Port; without a Transport
			// key the name is null and the lookup throws.
			return Activator.CreateInstance(Protocols[name], new object[] { parameters }) as BaseTransportProtocolConfiguration;
		}
	}
}
