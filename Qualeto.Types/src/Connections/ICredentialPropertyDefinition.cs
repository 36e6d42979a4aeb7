using System.Net;

namespace Qualeto.Types.Connections
{
    /// <summary>
    /// User name, password and domain setting.
    /// </summary>
    public interface ICredentialPropertyDefinition : IPropertyDefinition<NetworkCredential>
    {
    }
}
