/*
 * System event kinds; the member name is sent to EvMan as text.
 */
namespace QuariRo.LLR8000.Common
{
	public enum SystemEventEnum
	{
		ZZWK,
		ZZYX,
		ZZYA,
		ZZYB,
		ZZYC,
		EventSourceStarted,
		EventSourceStoped,
		ConnectionRestored,
		Error,
	}
}
