/*
 * Severity levels AndromedaLogger maps one-to-one onto NLog calls; other values throw.
 */
namespace QuariRo.Common.Logging
{
	public enum LogLevel
	{
		Debug,
		Info,
		Warning,
		Error
	}
}
