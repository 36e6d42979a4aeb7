/*
 * Deserializes a JSON array directly into a list of ClassEntry items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    [JsonArray]
    public class RepositoryEntriesList : List<ClassEntry>
    {
    }
}
