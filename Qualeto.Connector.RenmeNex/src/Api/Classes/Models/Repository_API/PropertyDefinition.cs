using System.Collections.Generic;
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    public class PropertyDefinition : UrlBase
    {
        /// <summary>
        /// Gets the system name of this property for this class.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets the translated human readable title or name
        /// for this property.
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets the translated human readable description for this
        /// property.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets the name of the data-type used for this property.
        /// </summary>
        [JsonProperty("dataType")]
        public string DataType { get; set; }

        /// <summary>
        /// Gets the default value for this property.
        /// </summary>
        [JsonProperty("defaultValue")]
        public string DefaultValue { get; set; }

        /// <summary>
        /// Gets true if this property supports multiple values.
        /// </summary>
        [JsonProperty("multiValued")]
        public bool IsMultiValued { get; set; }

        /// <summary>
        /// Gets true if this property is mandatory and must
        /// be set.
        /// </summary>
        [JsonProperty("mandatory")]
        public bool IsMandatory { get; set; }

        /// <summary>
        /// Gets true if the values for this property are restricted
        /// to those specified by choice lists.  False indicates
        /// these are merely suggestions that the user may or 
        /// may not use.  
        /// </summary>
        [JsonProperty("enforced")]
        public bool IsEnforced { get; set; }

        /// <summary>
        /// Gets true if this property cannot be modified by users.
        /// </summary>
        [JsonProperty("protected")]
        public bool IsProtected { get; set; }

        /// <summary>
        /// Gets true if this property is indexible within the
        /// document storage.
        /// </summary>
        [JsonProperty("indexed")]
        public bool IsIndexed { get; set; }

        /// <summary>
        /// Gets true if this property is indexed atomically
        /// within a database transaction (or low level document
        /// transaction).  This means that the index is updated
        /// or reverted as part of the change operation for this
        /// document.
        /// </summary>
        [JsonProperty("indexedAtomically")]
        public bool IndexedAtomically { get; set; }

        /// <summary>
        /// Gets the collection of constraints used to enforce
        /// the choice list values for this property.
        /// </summary>
        [JsonProperty("constraints")]
        public List<Constraint> Constraints { get; set; }
    }
}
