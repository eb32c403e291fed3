using System;

namespace QuariRo.Common.EventSources.Attributes
{	
	/// <summary>
	/// Имя протокола.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class ProtocolNameAttribute : Attribute
	{
		/// <summary>
		/// Имя.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Локализация.
		/// </summary>
		public string Localize { get; }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="name">Имя.</param>
		/// <param name="localize">Локализация.</param>
		public ProtocolNameAttribute(string name, string localize)
		{
			// Used as the registry key, so two direct subclasses with the same Name make the
			// registry's ToDictionary throw.
			Name = name;
			// Key of the screen label, not the label text itself.
			Localize = localize;
		}
	}
}
