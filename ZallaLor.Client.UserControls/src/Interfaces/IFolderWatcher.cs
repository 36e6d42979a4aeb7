/*
 * Disposable folder watcher for files matching a filter; one overload also takes a user name,
 * domain and password.
 */
using System;

namespace ZallaLor.Client.UserControls.Interfaces
{
    public interface IFolderWatcher : IDisposable
    {
        void StartWatching(string folder, string filter, bool loadExisting);
        void StartWatching(string folder, string filter, string userName, string domain, string password, bool loadExisting);
        void StopWatching();
    }
}
