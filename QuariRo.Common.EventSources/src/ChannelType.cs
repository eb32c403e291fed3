/*
 * Defines a closed set of channel types, each an integer index paired with a display name, created
 * once as static instances and exposed through static properties. Two dictionaries keyed by index
 * group them: one holds all seven, the other only Ethernet and GPRS. GetByIndex turns a stored
 * index back into the shared instance. Equals is not overridden, so instances compare by
 * reference. Any index that is not known falls back to GPRS.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariRo.Common.EventSources
{
	/// <summary>
	/// Класс создан из-за того, что в разных источниках нужны свои типы каналов.
	/// </summary>
	public class ChannelType
	{
		#region Static readonly fields

		/// <summary>
		/// Static initializers run in the order they are written, so these instances must stay
		/// above the dictionaries. Moving them below would leave them null when the dictionaries
		/// read .Index.
		/// </summary>
		private static readonly ChannelType _system = new ChannelType(1, "System");
		private static readonly ChannelType _radio = new ChannelType(2, "Radio");
		private static readonly ChannelType _phone = new ChannelType(3, "Phone");
		private static readonly ChannelType _ethernet = new ChannelType(4, "Ethernet");
		private static readonly ChannelType _gprs = new ChannelType(5, "GPRS");
		private static readonly ChannelType _sms = new ChannelType(6, "SMS");
		private static readonly ChannelType _csd = new ChannelType(7, "CSD");

		/// <summary>
		/// Keys come from each instance's Index, so indices must stay unique. A duplicate key makes
		/// the collection initializer throw during type initialization.
		/// </summary>
		private static Dictionary<int, ChannelType> _possibleTypesCommon = new Dictionary<int, ChannelType>
        {
            {_system.Index, _system},
            {_radio.Index, _radio},
            {_phone.Index, _phone},
            {_ethernet.Index, _ethernet},
            {_gprs.Index, _gprs},
            {_sms.Index, _sms},
            {_csd.Index, _csd}
        };

		/// <summary>
		/// This holds only Ethernet (4) and GPRS (5). The properties return these dictionaries
		/// themselves, so a change made by any caller is seen by all.
		/// </summary>
		private static Dictionary<int, ChannelType> _possibleTypesCML = new Dictionary<int, ChannelType>
        {
            {_ethernet.Index, _ethernet},
            {_gprs.Index, _gprs},
        };

		#endregion

		#region Properties

		public static ChannelType System
		{
			get { return _system; }
		}

		public static ChannelType Radio
		{
			get { return _radio; }
		}

		public static ChannelType Phone
		{
			get { return _phone; }
		}

		public static ChannelType Ethernet
		{
			get { return _ethernet; }
		}

		public static ChannelType GPRS
		{
			get { return _gprs; }
		}

		public static ChannelType SMS
		{
			get { return _sms; }
		}

		public static ChannelType CSD
		{
			get { return _csd; }
		}

		/// <summary>
		/// Default is the same instance that GetByIndex returns for an unknown index.
		/// </summary>
		public static ChannelType Default
		{
			get { return GPRS; }
		}

		public int Index { get; private set; }

		public string Name { get; private set; }

		#endregion

		#region Static fields

		/// <summary>
		/// Получение списка доступных типов каналов.
		/// </summary>
		public static Dictionary<int, ChannelType> PossibleTypesCommon
		{
			get { return _possibleTypesCommon; }
		}

		public static Dictionary<int, ChannelType> PossibleTypesCML
		{
			get { return _possibleTypesCML; }
		} 

		#endregion

		#region Constructors

		/// <summary>
		/// Создание экземпляра типа канала.
		/// </summary>
		/// <param name="name">Имя</param>
		private ChannelType(int index, string name)
		{
			Index = index;
			Name = name;
		}

		#endregion

		#region Methods

		public static ChannelType GetByIndex(int index)
		{
			// Example: GetByIndex(4) returns Ethernet, while GetByIndex(0) or GetByIndex(99)
			// returns GPRS rather than throwing.
			return !PossibleTypesCommon.ContainsKey(index) ? GPRS : PossibleTypesCommon[index];
		}

		public override string ToString()
		{
			return Name;
		}

		#endregion
	}
}
