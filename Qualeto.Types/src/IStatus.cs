namespace Qualeto.Types
{
    /// <summary>
    /// An object that can be switched on or off; null means the status is not set.
    /// </summary>
    public interface IStatus
    {
        bool? Status { get; set; }
    }
}
