/*
 * Wraps a string in its own type with implicit conversions both ways, so strings and these names
 * pass for each other; a default instance converts to null.
 */
namespace Qualeto.CSCommon
{
    public readonly struct EmbeddedResourceName
    {
        private readonly string _name;

        private EmbeddedResourceName(string name)
        {
            _name = name;
        }

        public static implicit operator string(EmbeddedResourceName embeddedResourceName)
        {
            return embeddedResourceName._name;
        }

        public static implicit operator EmbeddedResourceName(string value)
        {
            return new EmbeddedResourceName(value);
        }
    }
}
