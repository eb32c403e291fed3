/*
 * Defines the fixed set of event-source types. Each type has a GUID, which is the value stored as
 * EventSourceGUID in the EventSource table, plus a display name and a description. The name and
 * description are read through AndlocaleIniFile.ReadValue with a key and a built-in text when the
 * class is first used. The protected constructor limits instances to these five static ones and to
 * subclasses. ExistsEventSourceTypes maps each GUID back to its instance.
 */
using System;
using System.Collections.Generic;
using QuariRo.Common.AndromedaConfig;

namespace QuariRo.Common.EventSources
{
	public class EventSourceType
	{
		#region Static readonly field

		/// <summary>
		/// Only this type sets CryptoMethodType, to 1. The others keep the null set by the
		/// constructor, because the object initializer runs after the constructor. The ReadValue
		/// calls run during static initialization, so a failure in any of them makes the whole type
		/// unusable.
		/// </summary>
		private static readonly EventSourceType _cmlEventSourceType = new EventSourceType
																			{
																				Id = new Guid("C814715A-A83B-4AB4-B181-8E517DA02F7C"),
																				Name = AndlocaleIniFile.Instance.ReadValue("WSC_EVENT_SOURCE_NAME_CML", "TalteFen GSM (CML)"),
																				Description = AndlocaleIniFile.Instance.ReadValue("WSC_EVENT_SOURCE_DESC_CML", "Источник событий для приборов \"Норд GSM\", \"Сержант GSM\", \"Союз GSM\" и передатчиков \"ТР-100 GSM III\", использующих для передачи протокол CML"),
																				CryptoMethodType = 1		//По умолчанию
																			};

		private static readonly EventSourceType _jupiterEventSourceType = new EventSourceType
																				{
																					Id = new Guid("650D092E-23A1-4D27-A3EC-E8835BD0943A"),
																					Name = AndlocaleIniFile.Instance.ReadValue("WSC_EVENT_SOURCE_NAME_JUPITER", "Юпитер"),
																					Description = AndlocaleIniFile.Instance.ReadValue("WSC_EVENT_SOURCE_DESC_JUPITER", "Источник событий для приборов системы \"Юпитер\", использующих для передачи протокол ПК-04")
																				};

		private static readonly EventSourceType _nemanEventSourceType = new EventSourceType
                                                                           {
																			   Id = new Guid("FA294D47-41DE-4B91-A2D0-4DC270F0A703"),
                                                                               Name = AndlocaleIniFile.Instance.ReadValue("WSC_EVENT_SOURCE_NAME_NEMAN", "Неман"),
                                                                               Description = AndlocaleIniFile.Instance.ReadValue("WSC_EVENT_SOURCE_DESC_NEMAN", "Источник событий для приборов \"Неман\"")
                                                                           };
		
		private static readonly EventSourceType _barrierEventSourceType = new EventSourceType
																			   {
																				   Id = new Guid("B17FDCF3-3FEA-4315-B81F-016FBDBB4441"),
																				   Name = AndlocaleIniFile.Instance.ReadValue("WSC_EVENT_SOURCE_NAME_BARRIER", "Барьер"),
																				   Description = AndlocaleIniFile.Instance.ReadValue("WSC_EVENT_SOURCE_DESC_BARRIER", "Источник событий для приборов \"Барьер\"")
																			   };

        private static readonly EventSourceType _commonEventSourceType = new EventSourceType
                                                                           {
                                                                               Id = new Guid("52F2C098-605E-4A63-97FD-9D5F4F83D297"),
                                                                               Name = AndlocaleIniFile.Instance.ReadValue("WSC_EVENT_SOURCE_NAME_COMMON", "Универсальный"),
                                                                               Description = AndlocaleIniFile.Instance.ReadValue("WSC_EVENT_SOURCE_DESC_COMMON", "Универсальный источник событий")
                                                                           };		

		#endregion

		#region Properties

		public static EventSourceType CmlEventSourceType
		{
			get { return _cmlEventSourceType; }
		}

		private static Dictionary<Guid, EventSourceType> _existsEventSourceTypes;
		/// <summary>
		/// The first read builds and caches the map, and later reads return the same instance.
		/// Example: ExistsEventSourceTypes[CommonEventSourceType.Id] returns CommonEventSourceType,
		/// while a GUID that is not listed makes the indexer throw KeyNotFoundException.
		/// </summary>
		public static Dictionary<Guid, EventSourceType> ExistsEventSourceTypes
		{
			get
			{
				if (_existsEventSourceTypes != null)
				{
					return _existsEventSourceTypes;
				}
				return _existsEventSourceTypes = new Dictionary<Guid, EventSourceType>
				{
					{ CmlEventSourceType.Id, CmlEventSourceType },
					{ JupiterEventSourceType.Id, JupiterEventSourceType },
					{ NemanEventSourceType.Id, NemanEventSourceType },
					{ BarrierEventSourceType.Id, BarrierEventSourceType },
					{ CommonEventSourceType.Id, CommonEventSourceType }
				};
			}
		}

		public static EventSourceType JupiterEventSourceType
		{
			get { return _jupiterEventSourceType; }
		}

		public static EventSourceType NemanEventSourceType
		{
			get { return _nemanEventSourceType; }
		}

		public static EventSourceType BarrierEventSourceType
		{
			get { return _barrierEventSourceType; }
		}

		public static EventSourceType CommonEventSourceType
		{
			get { return _commonEventSourceType; }
		}

		/// <summary>
		/// Способ шифрования (для источника событий в формате CML).
		/// </summary>
		public int? CryptoMethodType { get; private set; }

		/// <summary>
		/// Описание типа источника событий.
		/// </summary>
		public string Description { get; private set; }

		/// <summary>
		/// GUID типа источника событий
		/// </summary>
		public Guid Id { get; private set; }

		/// <summary>
		/// Наименование типа источника событий.
		/// </summary>
		public string Name { get; private set; }

		#endregion

		#region Constructors

		/// <summary>
		/// The constructor is protected, so only this class and subclasses can create types. The
		/// static fields can still set the private setters through object initializers because they
		/// are inside the class.
		/// </summary>
		protected EventSourceType()
		{
			CryptoMethodType = null;
		}

		#endregion

		#region Methods

		public override string ToString()
		{
			// Returns the localized name, not the GUID.
			return Name;
		}

		#endregion
	}
}
