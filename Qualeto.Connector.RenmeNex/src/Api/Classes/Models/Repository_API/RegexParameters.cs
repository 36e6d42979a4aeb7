using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    public class RegexParameters
    {
        /// <summary>
        /// Gets a value indicating whether or not a string parameter
        /// must match the regular expression as a value of this property.
        /// </summary>
        [JsonProperty("requiresMatch")]
        public bool RequiresMatch { get; set; }
        
        /// <summary>
        /// Gets the regular expression that must match at least a segment
        /// of a string value supplied to this property.  Although this 
        /// is a plain text string, the expression uses C# compatible 
        /// regex grammar.  Read more here: 
        /// https://msdn.microsoft.com/en-us/library/az24scfc.aspx
        /// </summary>
        [JsonProperty("expression")]
        public string Expression { get; set; }
    }
}
