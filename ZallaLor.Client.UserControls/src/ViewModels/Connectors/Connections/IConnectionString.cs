/*
 * Exposes one connection string that callers can both read and replace.
 */
namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
    public interface IConnectionString
    {
        string ConnectionString { get; set; }
    }
}
