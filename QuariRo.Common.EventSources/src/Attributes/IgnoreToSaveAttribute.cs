using System;

namespace QuariRo.Common.EventSources.Attributes
{
	/// <summary>
	/// Игнорировать при генерации конфигурации.
	/// </summary>
	public class IgnoreToSaveAttribute : Attribute
	{
	}
}
