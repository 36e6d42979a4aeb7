using System;
using System.Runtime.Serialization;
using Qualeto.CSCommon.Types;
using Qualeto.Settings.Interfaces;
using Qualeto.Types.Connections;
using Qualeto.Types;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Keeps a description text for one connection property, matched to that property by
    /// PropertyId.
    /// </summary>
    public class SqlConnectionPropertyDescription : TrackableObject, IConnectionPropertyDescription
    {
        private string _name;
        private Guid _propertyId;
        private PropertyType _propertyType;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SqlConnectionPropertyDescription"/> class.
        /// </summary>
        public SqlConnectionPropertyDescription()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SqlConnectionPropertyDescription"/> class.
        /// </summary>
        public SqlConnectionPropertyDescription(Guid propertyId, string description)
        {
            Description = description;
            PropertyId = propertyId;
        }
        
        /// <summary>
        /// Description.
        /// </summary>
        public string Description
        {
            // Description is read and written through the tracked store, unlike the other members,
            // which live in plain fields.
            get { return this.Get<string>("Description"); }
            set { this.Set<string>(value, false, "Description"); }
        }

        /// <inheritdoc />
        [IgnoreDataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <inheritdoc />
        public Guid PropertyId
        {
            get { return _propertyId; }
            set { _propertyId = value; }
        }

        /// <inheritdoc />
        [IgnoreDataMember]
        public Guid DefinitionId => PropertyId;

        /// <summary>
        /// The type the property's definition declares.
        /// </summary>
        [IgnoreDataMember]
        public PropertyType DataType { get; set; }

        /// <inheritdoc />
        [IgnoreDataMember]
        public PropertyType PropertyType
        {
            get { return _propertyType; }
            set { _propertyType = value; }
        }
    }
}
