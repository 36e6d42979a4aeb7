/*
 * Two priority levels for requests: High has the value 0 and Normal 1.
 */
namespace ZallaLor.Ui.Common.Virtualization.Providers.Interfaces
{
    public enum RequestPriority
    {
        High,
        Normal
    }
}
