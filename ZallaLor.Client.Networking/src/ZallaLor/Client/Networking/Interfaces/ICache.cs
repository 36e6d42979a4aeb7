using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ZallaLor.Client.Networking.Interfaces
{
    /// <summary>
    /// Items kept on disk and brought up to date from the server
    /// </summary>
    public interface ICache<T>
    {
        ObservableCollection<T> Items { get; }
        void Load();
        void Clear();
        Task UpdateAsync();
    }
}
