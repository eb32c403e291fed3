/*
 * Reads and writes event-source records in the EventSource table and turns each record into the
 * config class for its type. Most readers go through GetEventSources, which runs a stored
 * procedure filtered by type GUID and copies each row into a DbEventSource. Each type's
 * CreateFromDB then parses the Params string. The universal type instead queries through the LINQ
 * to SQL A28DataContext and builds configs from entity objects. Writes go through
 * ModifyEventSource with the config's ToString as Params, so each config's ToString and its parser
 * must read and write the same format.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QuariRo.Common.DB;
using QuariRo.Common.EventSources.DB;

namespace QuariRo.Common.EventSources
{
	/// <summary>
	/// Класс для работы с параметрами источника из Param столбца в таблице EventSource.
	/// </summary>
	public static class EventSourceDBWorker
	{
		#region Internal struct

		/// <summary>
		/// A detached copy of one result row, so the values are still available after the DataTable
		/// is disposed.
		/// </summary>
		private struct DbEventSource 
		{
			public DbEventSource(int eventSourceId, string name, string description, bool enabled, string paramString)
				: this()
			{
				EventSourceId = eventSourceId;
				Description = description;
				Name = name;
				IsEnabled = enabled;
				Params = paramString;
			}

			public string Description { get; private set; }

			public int EventSourceId { get; private set; }

			public bool IsEnabled { get; private set; }

			public string Name { get; private set; }

			public string Params { get; private set; }
			
		}

		#endregion

		#region Public Methods

		public static List<CmlEventSourceConfig> GetCMLEventSourceConfigs()
		{
			return (GetEventSources(EventSourceType.CmlEventSourceType.Id).Select(es => CmlEventSourceConfig.CreateFromDB(
				es.EventSourceId, 
				es.Name, 
				es.Description, 
				es.IsEnabled, 
				es.Params, 
				EventSourceType.CmlEventSourceType))).ToList();
		}

		/// <summary>
		/// Jupiter sources reuse the CML config class and parser. They differ only in the GUID
		/// queried and the type each config is tagged with.
		/// </summary>
		public static List<CmlEventSourceConfig> GetJupiterEventSourceConfigs()
		{
			return (GetEventSources(EventSourceType.JupiterEventSourceType.Id).Select(es => CmlEventSourceConfig.CreateFromDB(
				es.EventSourceId,
				es.Name,
				es.Description,
				es.IsEnabled,
				es.Params,
				EventSourceType.JupiterEventSourceType))).ToList();
		}

		public static List<NemanEventSourceConfig> GetNemanEventSourceConfigs()
		{
			return (GetEventSources(EventSourceType.NemanEventSourceType.Id).Select(es => NemanEventSourceConfig.CreateFromDB(
				es.EventSourceId,
				es.Name,
				es.Description,
				es.IsEnabled,
				es.Params,
				EventSourceType.NemanEventSourceType))).ToList();
		}

		public static List<CommonEventSourceConfig> GetCommonEventSourceConfigs()
		{
			// ToList runs inside the using block, so the query executes before the context is
			// disposed. A deferred query returned from here would run against a disposed context.
			using (var db = new A28DataContext(QuariRo.Common.AndromedaConfig.AndromedaIniFile.Instance.GetDBConnectionString()))
				return (from a in db.EventSource where a.EventSourceGUID == EventSourceType.CommonEventSourceType.Id select new CommonEventSourceConfig(a)).ToList();
		}

        /// <summary>
        /// LINQ to SQL translates the caller's expression to SQL, so it may use only translatable
        /// members. The expression is not limited to the universal type GUID. The method returns
        /// null when no row matches.
        /// </summary>
        public static CommonEventSourceConfig GetCommonEventSourceConfig(System.Linq.Expressions.Expression<Func<EventSource,bool>> expression)
        {
            using (var db = new A28DataContext(QuariRo.Common.AndromedaConfig.AndromedaIniFile.Instance.GetDBConnectionString()))
                return (from a in db.EventSource.Where(expression) select new CommonEventSourceConfig(a)).FirstOrDefault();
        }

		/// <summary>
		/// Only the first Barrier source is kept, so the list has zero or one element. If
		/// CreateFromDB returns null for it, the list is empty.
		/// </summary>
		public static List<BarrierEventSourceConfig> GetBarrierEventSourceConfigs()
		{
			var configs = new List<BarrierEventSourceConfig>();

			var sources = GetEventSources(EventSourceType.BarrierEventSourceType.Id)
				.Select(es => BarrierEventSourceConfig.CreateFromDB(
					es.EventSourceId,
					es.Name,
					es.Description,
					es.IsEnabled,
					es.Params,
					EventSourceType.BarrierEventSourceType)).ToList();

			if (sources.Count > 0)
			{
				var cfg = sources[0];
				if (cfg != null)
				{
					configs.Add(cfg);
				}
			}
			return configs;
		}

		/// <summary>
		/// Добавляет, обновляет или удаляет источник событий в таблице EventSource в соответствии с значением operation.
		/// </summary>
		/// <param name="config"> параметры источника событий. </param>
		/// <param name="operation"> Вид операции. </param>
		public static void ModifyEventSourceConfig(BaseEventSourceConfig config, DbOperation operation, EventSourceType eventSourceType)
		{
			// The GUID written comes from the eventSourceType argument, not from
			// config.EventSourceType. Params is the config's own ToString text.
			DBHelper.ExecuteNonQuery("[dbo].[ModifyEventSource]",
				new Dictionary<string, object> 
                { 
                    { "EventSourceID", config.EventSourceId }, 
                    { "EventSourceGUID", eventSourceType.Id }, 
                    { "OpType", operation}, 
                    { "Title", config.Name }, 
                    { "Description", config.Description }, 
                    { "Enabled", config.Enabled }, 
                    { "Params", config.ToString() } 
                }, 60);
		}

		#endregion

		#region Private Methods

		private static IEnumerable<DbEventSource> GetEventSources(Guid sourseId)
		{
			var eventSources = new List<DbEventSource>();
			var parameters = new Dictionary<string, object> { { "EventSourceGUID", sourseId } };
			// A DB null in Description becomes an empty string. The casts of EventSourceID and
			// Enabled have no such check and throw on DBNull.
			using (var data = DBHelper.GetDataTable("[dbo].[GetEventSources]", parameters, 60))
			{
				eventSources.AddRange(
					data.Rows.OfType<DataRow>()
					.Select(
						row =>
						new DbEventSource(
							(int)row["EventSourceID"],
							row["Name"].ToString(),
							row.IsNull("Description") ? string.Empty : row["Description"].ToString(),
							(bool)row["Enabled"], row["Params"].ToString())));
			}
			return eventSources;
		}

		#endregion
	}
}
