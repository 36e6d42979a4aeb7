/*
 * Declares a disposable connector plugin with descriptive properties, a settings string, locale
 * selection, upload members, folder browsing and a log event. Folder retrieval is asynchronous,
 * and the subfolder walk accepts a cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Qualeto.Connector
{
    public interface IQualetoConnector : IDisposable
    {
        string Version { get; }

        string Description { get; }

        string SettingsDescription { get; }

        string Settings { get; set; }

        string ActiveIconName { get; }
        
        string DisabledIconName { get; }

        void SetLocale(string locale);

        /// <summary>
        /// The language and country of the locale set last; the host loads the connector's resources for them.
        /// </summary>
        string Language { get; }

        string Country { get; }

        void Setup();

        /// <summary>
        /// Both this and InstanceAdded identify an instance by an integer.
        /// </summary>
        void StartUpload(int instance);

        void Upload(string documentName);

        void EndUpload();

        void InstanceAdded(int instance);

        event LogMessageEventHandler LogMessageEvent;

        object GetTypes();

        /// <summary>
        /// The result is an untyped object inside a task, so callers await it and cast it.
        /// </summary>
        Task<object> GetFolders(string folder, string folderSource);
        
        Task GetSubFoldersExAsync(object parentFolder, CancellationToken token);

        void UploadExternal(string file, Dictionary<string, string> dvMetadataValues, string name, string folder);
    }
}
