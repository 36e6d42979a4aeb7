/*
 * Keeps a local disk cache of JSON templates, one file per template named after its Guid, mirrored
 * in the observable Items collection. Load rebuilds Items from the cache folder. UpdateAsync asks
 * the web service for template infos, drops local templates the server no longer lists, and
 * downloads only templates that are new or whose template or icon modification date differs. The
 * shared mutex guards Load, Clear and each file write, and the constructor makes sure the cache
 * folder exists before any of them run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Common;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Interfaces;
using ZallaLor.WebService.Json.Dto;
using ServiceStack;
using ServiceStack.Text;

namespace ZallaLor.Client.Networking.Cache
{
    public class TemplatesCache : ITemplatesCache, ICache<JsonTemplate>
    {
        private readonly string _cacheDirectory;
        private readonly IWebService _webService;
        private readonly IDirectory _directory;
        private readonly IFile _file;
        private readonly IFileStreamFactory _fileStreamFactory;
        /// <summary>
        /// Taken around Load, Clear and every save; the shorter constructor supplies one built with
        /// a fixed name.
        /// </summary>
        private readonly IMutex _mutex;

        public TemplatesCache(IWebService webService, IDirectory directory,
            IFile file, IFileStreamFactory fileStreamFactory)
            : this(Constants.TemplateCacheFolder, webService, directory, file, fileStreamFactory, new ZallaLor.Common.SvMutex(false, "ZallaLor.Client.S3.Caching.TemplatesCache.Mutex"))
        {
        }

        /// <summary>
        /// Creates the cache folder when it is missing, so later GetFiles and file writes have a
        /// directory to work in.
        /// </summary>
        public TemplatesCache(string cacheDirectory, IWebService webService, IDirectory directory,
            IFile file, IFileStreamFactory fileStreamFactory, IMutex mutex)
        {
            _cacheDirectory = cacheDirectory;
            _webService = webService;
            _directory = directory;
            _file = file;
            _fileStreamFactory = fileStreamFactory;
            _mutex = mutex;
            Items = new ObservableCollection<JsonTemplate>();

            if (!_directory.Exists(_cacheDirectory))
                _directory.CreateDirectory(_cacheDirectory);
        }
        
        private string GetCacheFileName(string file)
        {
            return Path.Combine(_cacheDirectory, file);
        }
        
        /// <summary>
        /// Clearing Items first makes repeated calls replace the list rather than append to it;
        /// releasing in finally frees the mutex even when a file fails to deserialize.
        /// </summary>
        public void Load()
        {
            _mutex.WaitOne();
            try
            {
                Items.Clear();

                var files = _directory.GetFiles(_cacheDirectory, "*.json", SearchOption.TopDirectoryOnly);
                foreach (var file in files)
                {
                    using (var stream = _fileStreamFactory.GetFileStream(GetCacheFileName(file), FileMode.Open))
                    {
                        var template = JsonSerializer.DeserializeFromStream<JsonTemplate>(stream);
                        Items.Add(template);
                    }
                }
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Only top-level files ending in .json are deleted; subfolders and other files stay on
        /// disk.
        /// </summary>
        public void Clear()
        {
            _mutex.WaitOne();
            try
            {
                Items.Clear();

                var files = _directory.GetFiles(_cacheDirectory, "*.json", SearchOption.TopDirectoryOnly);

                foreach (var file in files)
                {
                    _file.Delete(file);
                }
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// The file name "&lt;Guid&gt;.json" matches the one UpdateAsync deletes, so each Guid maps
        /// to a single file that is overwritten on every save.
        /// </summary>
        private void SaveItem(JsonTemplate template)
        {
            _mutex.WaitOne();
            try
            {
                using (var stream = _fileStreamFactory.GetFileStream(GetCacheFileName($"{template.Guid}.json"), FileMode.Create))
                {
                    stream.SetLength(0);
                    JsonSerializer.SerializeToStream(template, stream);
                }
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// SingleOrDefault throws if Items holds two templates with the same Guid, compared
        /// ignoring case. A download is skipped only when both dates match; for example, an equal
        /// template date but a newer icon date still triggers a fetch.
        /// </summary>
        private async Task UpdateTemplate(JsonTemplateInfo templateInfo)
        {
            var existing = Items.SingleOrDefault(t => t.Guid.Equals(templateInfo.Guid, StringComparison.OrdinalIgnoreCase));

            if (existing != null)
            {
                if (existing.TemplateModificationDate == templateInfo.TemplateModificationDate && existing.IconModificationDate == templateInfo.IconModificationDate)
                    return;
            }

            var newTemplateResponse = await _webService.GetTemplateAsync(templateInfo.Guid);

            // The old entry is removed only after the download returns, so a failed request leaves
            // the cached copy in Items.
            if (existing != null)
                Items.Remove(existing);

            Items.Add(newTemplateResponse.Template);
            SaveItem(newTemplateResponse.Template);
        }

        /// <summary>
        /// A null or empty info list changes nothing, so a server that lists no templates never
        /// wipes the cache.
        /// </summary>
        public async Task UpdateAsync()
        {
            var infos = await _webService.GetTemplateInfosAsync();

            if (infos.TemplateInfos != null && infos.TemplateInfos.Any())
            {
                // ToList takes a snapshot of the stale templates first, because removing from
                // Items while enumerating it would throw.
                foreach (var template in Items.Where(v => infos.TemplateInfos.All(t => !t.Guid.Equals(v.Guid, StringComparison.OrdinalIgnoreCase))).ToList())
                {
                    _file.Delete(GetCacheFileName($"{template.Guid}.json"));

                    var oldTemplate = Items.SingleOrDefault(t => t.Guid.Equals(template.Guid, StringComparison.OrdinalIgnoreCase));
                    if (oldTemplate != null)
                        Items.Remove(oldTemplate);
                }

                foreach (var info in infos.TemplateInfos)
                {
                    // Templates are fetched one at a time, in the order the server lists them.
                    await UpdateTemplate(info);
                }
            }
        }
        
        public ObservableCollection<JsonTemplate> Items { get; }
    }
}
