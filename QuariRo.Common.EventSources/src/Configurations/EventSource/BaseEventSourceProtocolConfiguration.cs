/*
 * Maps protocol names to event-source configuration classes and builds one from a
 * semicolon-separated Key=Value string. Protocols is filled once by reflection from the direct
 * subclasses in this assembly. GetInstance reads the Protocol key and invokes the matching class's
 * string constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariRo.Common.EventSources.Configurations.EventSource
{
	/// <summary>
	/// Базовая конфигурация протокола источника событий.
	/// </summary>
	public abstract class BaseEventSourceProtocolConfiguration : BaseProtocolConfiguration
	{
		/// <summary>
		/// Every event-source subclass inherits this value unless it overrides it.
		/// </summary>
		protected override string Preffix => "Es";

		/// <summary>
		/// Конструктор.
		/// </summary>
		protected BaseEventSourceProtocolConfiguration()
		{

		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="parameters">Параметры протокола.</param>
		protected BaseEventSourceProtocolConfiguration(string parameters) : base(parameters)
		{
		}

		/// <summary>
		/// Протоколы.
		/// </summary>
		public static Dictionary<string, Type> Protocols =
			typeof(BaseEventSourceProtocolConfiguration).Assembly.GetTypes()
				.Where(a => a.BaseType == typeof(BaseEventSourceProtocolConfiguration))
				.ToDictionary(
					a => ((Attributes.ProtocolNameAttribute)a.GetCustomAttributes(typeof(Attributes.ProtocolNameAttribute), false).First()).Name,
					a => a);

		/// <summary>
		/// Возвращает экземпляр по параметрам.
		/// </summary>
		/// <param name="parameters">Параметры.</param>
		public static BaseEventSourceProtocolConfiguration GetInstance(string parameters)
		{
			// Keys are upper-cased but values are not, so "protocol=LLR8000" matches while the
			// name must equal a ProtocolName exactly; a segment without '=' throws.
			string name =
			parameters.Split(';')
			.Select(a => a.Split('='))
			.Select(a => new KeyValuePair<string, string>(a[0].ToUpper(), a[1]))
				.FirstOrDefault(a => a.Key == "Protocol".ToUpper()).Value;
			// The whole string, not only the Protocol pair, reaches the constructor; a missing or
			// unknown name makes the lookup throw.
			return Activator.CreateInstance(Protocols[name], new object[] { parameters }) as BaseEventSourceProtocolConfiguration;
		}

	}
}
