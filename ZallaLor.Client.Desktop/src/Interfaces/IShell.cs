using Caliburn.Micro;

namespace ZallaLor.Client.Desktop.Interfaces
{
    /// <summary>
    /// The main window's conductor; the bootstrapper shows the view of whatever is registered as IShell.
    /// </summary>
    public interface IShell : IScreen
    {
    }
}
