#pragma warning disable 1591

namespace QuariRo.Common.EventSources.DB
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="A28")]
	public partial class A28DataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    #endregion
		
		public A28DataContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public A28DataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public A28DataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public A28DataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public System.Data.Linq.Table<EventSource> EventSource
		{
			get
			{
				return this.GetTable<EventSource>();
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.EventSource")]
	public partial class EventSource : INotifyPropertyChanging, INotifyPropertyChanged
	{
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _EventSourceID;
		
		private System.Nullable<System.Guid> _EventSourceGUID;
		
		private string _Name;
		
		private string _Description;
		
		private System.Nullable<bool> _Enabled;
		
		private string _Params;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnEventSourceIDChanging(int value);
    partial void OnEventSourceIDChanged();
    partial void OnEventSourceGUIDChanging(System.Nullable<System.Guid> value);
    partial void OnEventSourceGUIDChanged();
    partial void OnNameChanging(string value);
    partial void OnNameChanged();
    partial void OnDescriptionChanging(string value);
    partial void OnDescriptionChanged();
    partial void OnEnabledChanging(System.Nullable<bool> value);
    partial void OnEnabledChanged();
    partial void OnParamsChanging(string value);
    partial void OnParamsChanged();
    #endregion
		
		public EventSource()
		{
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EventSourceID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int EventSourceID
		{
			get
			{
				return this._EventSourceID;
			}
			set
			{
				if ((this._EventSourceID != value))
				{
					this.OnEventSourceIDChanging(value);
                    this.SendPropertyChanging();
					this._EventSourceID = value;
                    this.SendPropertyChanged("EventSourceID");
					this.OnEventSourceIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EventSourceGUID", DbType="UniqueIdentifier")]
		public System.Nullable<System.Guid> EventSourceGUID
		{
			get
			{
				return this._EventSourceGUID;
			}
			set
			{
				if ((this._EventSourceGUID != value))
				{
					this.OnEventSourceGUIDChanging(value);
                    this.SendPropertyChanging();
					this._EventSourceGUID = value;
                    this.SendPropertyChanged("EventSourceGUID");
					this.OnEventSourceGUIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(128)")]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.OnNameChanging(value);
                    this.SendPropertyChanging();
					this._Name = value;
                    this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(255)")]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this.OnDescriptionChanging(value);
                    this.SendPropertyChanging();
					this._Description = value;
                    this.SendPropertyChanged("Description");
					this.OnDescriptionChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Enabled", DbType="Bit")]
		public System.Nullable<bool> Enabled
		{
			get
			{
				return this._Enabled;
			}
			set
			{
				if ((this._Enabled != value))
				{
					this.OnEnabledChanging(value);
                    this.SendPropertyChanging();
					this._Enabled = value;
                    this.SendPropertyChanged("Enabled");
					this.OnEnabledChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Params", DbType="NVarChar(4000)")]
		public string Params
		{
			get
			{
				return this._Params;
			}
			set
			{
				if ((this._Params != value))
				{
					this.OnParamsChanging(value);
                    this.SendPropertyChanging();
					this._Params = value;
                    this.SendPropertyChanged("Params");
					this.OnParamsChanged();
				}
			}
		}
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
#pragma warning restore 1591
