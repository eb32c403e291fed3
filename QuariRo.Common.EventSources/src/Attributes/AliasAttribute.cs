using System;

namespace QuariRo.Common.EventSources.Attributes
{
	/// <summary>
	/// Синонимы для протокола.
	/// </summary>
	public class AliasAttribute : Attribute
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="alias">Синонимы.</param>
		public AliasAttribute(params string[] alias)
		{
			// The names are kept as passed; with no arguments this is an empty array, not null.
			this.Alias = alias;			
		}

		/// <summary>
		/// Синонимы.
		/// </summary>
		public string[] Alias { get; }
	}
}
