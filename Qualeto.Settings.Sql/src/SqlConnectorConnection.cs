/*
 * Maps one connector connection to the "ConnectorConnections" table through ServiceStack
 * attributes. Most scalar values live in the tracked store of TrackableObject and are read and
 * written by name through Get and Set. Property and property-description lists are kept in memory
 * and created on first use. Each change to these lists records a change under the single
 * "Properties" key rather than one key per list. Renaming raises PropertyChanged with the old and
 * new names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Qualeto.CSCommon.Types;
using Qualeto.Settings.Interfaces;
using Qualeto.Types;
using Qualeto.Types.Connections;
using ServiceStack.DataAnnotations;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// SQL connector connection.
    /// </summary>
    [Alias("ConnectorConnections")]
    public class SqlConnectorConnection : TrackableObject, IConnectorConnection
    {
        #region Events

        /// <summary>
        /// Raised only from the Name setter, and only when Set reports that the stored value really
        /// changed.
        /// </summary>
        internal event EventHandler<SqlPropertyChangedEventArgs<string>> PropertyChanged;

        /// <summary>
        /// Watched with PropertyChanged by the connections' name tracking; nothing in this part raises it.
        /// </summary>
        internal event EventHandler<SqlPropertyChangedEventArgs<string>> Updated;

        #endregion
        #region Fields
        
        /// <summary>
        /// Both lists stay null until first read through their properties, which create them empty.
        /// </summary>
        List<SqlConnectionPropertyDescription> _propertyDescriptions;
        List<SqlConnectionProperty> _properties;
        private long _connectorConnectionId;

        #endregion

        #region C.tors

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlConnectorConnection"/> class.
        /// </summary>
        public SqlConnectorConnection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlConnectorConnection"/> class.
        /// </summary>
        /// <param name="connectorId">Connector identifier.</param>
        public SqlConnectorConnection(Guid connectorId)
        {
            // An empty Guid is rejected here. The parameterless constructor sets no ConnectorId at
            // all.
            if (connectorId == Guid.Empty) {
                throw new ArgumentNullException("connectorId");
            } else {
                ConnectorId = connectorId;
            }
        }

        #endregion
        #region Properties (Discrete connections)

        /// <summary>
        /// Connection identifier.
        /// </summary>
        [PrimaryKey]
		[AutoIncrement]
        public long ConnectorConnectionId
        {
            // Kept in a plain field, so changing it records nothing in the tracked store. With
            // AutoIncrement, the database supplies the value.
            get { return _connectorConnectionId; }
            set { _connectorConnectionId = value; }
        }

        /// <summary>
        /// Connector identifier.
        /// </summary>
        [Index]
		[Required]
        public Guid ConnectorId
        {
            get { return Get<Guid>("ConnectorId"); }
            set { Set<Guid>(value, false, "ConnectorId"); }
        }

        public string Description
        {
            get { return Get<string>("Description"); }
            set { Set<string>(value, false, "Description"); }
        }
        
        /// <summary>
        /// String key.
        /// </summary>
        [Unique]
		[Required]
		[StringLength(255)]
        public string Id
        {
            get
            {
                // On the first read with no key yet, a new Guid is generated and written through
                // the setter, so a plain read can change tracked state. The "D" form is 36
                // characters, such as 8-4-4-4-12 hex groups, and fits the 255-character limit.
                string id = Get<string>("Id");
                if (id == null)
                {
                    Id = id = Guid.NewGuid().ToString("D");
                }
                return id;
            }
            set { Set<string>(value, false, "Id"); }
        }

        /// <inheritdoc />
        public int MaxConnections
        {
            get { return Get<int>("MaxConnections"); }
            set { Set<int>(value, false, "MaxConnections"); }
        }
        
        /// <inheritdoc />
        [Index]
		[Required]
		[StringLength(255)]
        public string Name
        {
            get { return Get<string>("Name"); }
            set
            {
                // The old name is read before Set replaces it so that the event can carry both
                // values.
                string oldName = Get<string>("Name");
                var changed = Set<string>(value, false, "Name");
                if (changed)
                {
                    PropertyChanged?.Invoke(this,
                        new SqlPropertyChangedEventArgs<string>(oldName, value, "Name"));
                }
            }
        }
        
        /// <summary>
        /// Ignored by the mapper, so properties are not stored as a column of this table.
        /// </summary>
        [Ignore]
        internal List<SqlConnectionProperty> Properties
        {
            get { return _properties ?? (_properties = new List<SqlConnectionProperty>()); }
        }

        public List<SqlConnectionPropertyDescription> PropertyDescriptions
        {
            get { return _propertyDescriptions ?? (_propertyDescriptions = new List<SqlConnectionPropertyDescription>()); }
            set { _propertyDescriptions = value; }
        }

        /// <inheritdoc />
        [Ignore]
        ReadOnlyCollection<IConnectionPropertyDescription> IConnectorConnection.PropertyDescriptions
            => new ReadOnlyCollection<IConnectionPropertyDescription>(
                PropertyDescriptions.Cast<IConnectionPropertyDescription>().ToList());

        /// <inheritdoc />
        public bool? Status
        {
            get { return Get<bool?>("Status"); }
            set { Set<bool?>(value, false, "Status"); }
        }

        /// <summary>
        /// The connection identifier as a Guid: the string key <see cref="Id"/>.
        /// </summary>
        [Ignore]
        public Guid ConnectionId
        {
            // A key that is not in Guid form, for example one assigned directly through Id, yields
            // Guid.Empty. The setter always writes the "D" form, so it round-trips.
            get { return Guid.TryParse(Id, out var id) ? id : Guid.Empty; }
            set { Id = value.ToString("D"); }
        }

        /// <inheritdoc />
        [Ignore]
        public string ConnectionState { get; set; }

        /// <inheritdoc />
        [Ignore]
        public string ErrorMessage { get; set; }

        /// <inheritdoc />
        [Ignore]
        public bool? WillRemove { get; set; }
        #endregion
        #region Methods (Discrete connections)

        /// <summary>
        /// A null argument returns null. A non-null argument that is not a SqlConnectionProperty
        /// throws InvalidCastException at either cast.
        /// </summary>
        internal IConnectionProperty AddProperty(IConnectionProperty property)
        {
            if (property == null) {
                return null;
            }

            // An existing entry is matched by PropertyId; SingleOrDefault throws if
            // more than one entry matches.
            SqlConnectionProperty cp = (SqlConnectionProperty)Properties
                .SingleOrDefault(x => x.PropertyId == property.PropertyId);
            
            // On a match, only ConnectorId and Value are copied onto the existing entry. The
            // caller's object is not stored, and the existing one is returned.
            if (cp != null) {
                cp.ConnectorId = property.ConnectorId;
                cp.Value = property.Value;
                this.Set(true, true, "Properties");
                return cp;
            }
            
            Properties.Add((SqlConnectionProperty)property);
            this.Set(true, true, "Properties");
            return property;
        }
        
        /// <summary>
        /// Adds the property description.
        /// </summary>
        /// <returns>The property description.</returns>
        /// <param name="propertyDescription">Property description.</param>
        public IConnectionPropertyDescription AddPropertyDescription(
            IConnectionPropertyDescription propertyDescription)
        {
            if (propertyDescription == null) {
                return null;
            }

            // Unlike AddProperty, an update to an existing description copies only Description and
            // Name and records no change under "Properties".
            var pd = PropertyDescriptions.SingleOrDefault(x => x.PropertyId == propertyDescription.PropertyId);
            if (pd != null) {
                pd.Description = propertyDescription.Description;
                pd.Name = propertyDescription.Name;
                return pd;
            }

            PropertyDescriptions.Add((SqlConnectionPropertyDescription)propertyDescription);
            this.Set(true, true, "Properties");
            return propertyDescription;
        }

        /// <inheritdoc />
        public static IConnectorConnection Create(
            IConnectorConnection source)
        {
            // Creation is delegated to the shared ConnectorConnection factory, which is given this
            // type to build.
            return Classes.ConnectorConnection.Create(typeof(SqlConnectorConnection), source);
        }

        /// <summary>
        /// Drops the properties kept in memory once they are saved.
        /// </summary>
        internal void ResetConnectionProperties()
        {
            // Clears the list without recording a change, unlike RemoveAllProperties below, which
            // marks "Properties" after clearing.
            Properties.Clear();
        }

        internal void RemoveAllProperties()
        {
            Properties.Clear();
            this.Set(true, true, "Properties");
        }
        
        /// <summary>
        /// Removes all property descriptions.
        /// </summary>
        public void RemoveAllPropertyDescriptions()
        {
            PropertyDescriptions.Clear();
            this.Set(true, true, "Properties");
        }

        /// <summary>
        /// Removes the property description.
        /// </summary>
        public bool RemovePropertyDescription(IConnectionPropertyDescription propertyDescription)
        {
            // A description of another type becomes null here, so Remove finds nothing and the
            // method returns false without recording a change.
            var pd = propertyDescription as SqlConnectionPropertyDescription;
            if (PropertyDescriptions.Remove(pd)) {
                this.Set(true, true, "Properties");
                return true;
            }
            return false;
        }

        #endregion
    }
}
