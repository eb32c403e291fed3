/*
 * Hand-built typed DataSet with one table, EventSource, whose rows expose each column as a typed
 * property. The table overrides GetRowType and NewRowFromBuilder so that NewRow, and so
 * NewEventSourceRow, builds EventSourceRow objects; a caller creates a row that way, fills its
 * properties, then adds it with AddEventSourceRow.
 */
using System;
using System.Data;

namespace QuariRo.Common.EventSources.DB
{
    /// <summary>
    /// Typed DataSet of the event sources that the config tool lists in its grid.
    /// </summary>
    public class DSEventSource : DataSet
    {
        public DSEventSource()
        {
            DataSetName = "DSEventSource";
            EventSource = new EventSourceDataTable();
            Tables.Add(EventSource);
        }

        public EventSourceDataTable EventSource { get; }

        public class EventSourceDataTable : DataTable
        {
            public EventSourceDataTable() : base("EventSource")
            {
                // These names are the keys the row properties index by; renaming a column without
                // its property makes that getter throw ArgumentException.
                Columns.Add("EventSourceId", typeof(int));
                Columns.Add("Title", typeof(string));
                Columns.Add("Description", typeof(string));
                Columns.Add("Enabled", typeof(bool));
                Columns.Add("Params", typeof(string));
                Columns.Add("EventSourceTypeGuid", typeof(Guid));
                Columns.Add("EventSourceTypeName", typeof(string));
            }

            /// <summary>
            /// The cast holds only because NewRowFromBuilder below returns an EventSourceRow.
            /// </summary>
            public EventSourceRow NewEventSourceRow() => (EventSourceRow)NewRow();

            public void AddEventSourceRow(EventSourceRow row) => Rows.Add(row);

            protected override Type GetRowType() => typeof(EventSourceRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new EventSourceRow(builder);
        }

        public class EventSourceRow : DataRow
        {
            internal EventSourceRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Getters unbox directly, so DBNull in this or any other non-nullable column throws
            /// InvalidCastException; only Description reads DBNull as null, and only EventSourceId
            /// has a null check, IsEventSourceIdNull.
            /// </summary>
            public int EventSourceId { get => (int)this["EventSourceId"]; set => this["EventSourceId"] = value; }
            public string Title { get => (string)this["Title"]; set => this["Title"] = value; }
            public string Description { get => this["Description"] as string; set => this["Description"] = value; }
            public bool Enabled { get => (bool)this["Enabled"]; set => this["Enabled"] = value; }
            public string Params { get => (string)this["Params"]; set => this["Params"] = value; }
            public Guid EventSourceTypeGuid { get => (Guid)this["EventSourceTypeGuid"]; set => this["EventSourceTypeGuid"] = value; }
            public string EventSourceTypeName { get => (string)this["EventSourceTypeName"]; set => this["EventSourceTypeName"] = value; }

            public bool IsEventSourceIdNull() => IsNull("EventSourceId");
        }
    }
}

namespace QuariRo.Common.EventSources.DB.DSEventSourceTableAdapters
{
}
