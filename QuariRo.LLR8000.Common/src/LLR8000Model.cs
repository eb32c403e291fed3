/*
 * Holds the fields of one parsed message; ZoneNumber maps codes 1–8 to zones 1–8 and 17–24 to 1–8
 * (19 gives 3), and anything else to 0.
 */
namespace QuariRo.LLR8000.Common
{
	public class LLR8000Model
	{
		public uint ObjectNumber { get; set; }
		public string EventCode { get; set; }
		public string SignalLevel { get; set; }
		public uint ZoneNumber
		{
			get
			{
				uint code;
				if (uint.TryParse(EventCode, out code))
				{
					if (code >= 1 && code <= 8) return code;
					if (code >= 17 && code <= 24) return code-16;
				}
				return 0;
			}
		}
	}
}
