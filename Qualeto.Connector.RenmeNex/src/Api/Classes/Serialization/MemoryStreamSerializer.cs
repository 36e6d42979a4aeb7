using System;
using System.IO;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Serialization
{
    /// <summary>
    /// Checks an input stream before handing it on for serialization.
    /// </summary>
    internal sealed class MemoryStreamSerializer
    {
        internal static Stream Serialize(Stream s)
        {
            if (s == null)
                throw new InvalidOperationException("Attempting to serialize converted Message MemoryStream with null [null] or is already and must be serialized as a Base64Stream object instead!");

            return fj.avk(s);
        }
    }
}
