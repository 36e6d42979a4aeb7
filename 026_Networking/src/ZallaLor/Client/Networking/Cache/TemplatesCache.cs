using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZallaLor.Client.Networking.Interfaces;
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
        private readonly IMutex _mutex;

        public TemplatesCache(IWebService webService, IDirectory directory,
            IFile file, IFileStreamFactory fileStreamFactory)
            : this(Constants.SubDir, webService, directory, file, fileStreamFactory, new Mutex(false, "ZallaLor.Client.S3.Caching.TemplatesCache.Mutex"))
        {
        }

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
        
        public void Load()
        {
            _mutex.WaitOne();
            try
            {
                Items.Clear();

                var files = _directory.GetFiles(_cacheDirectory, "*.json", SearchOption.TopDirectoryOnly);
                foreach (var file in files)
                {
                    using (var stream = _fileStreamFactory.CreateStream(GetCacheFileName(file), FileMode.Open, FileAccess.Read, FileShare.None))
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

        public void Clear()
        {
            _mutex.WaitOne();
            try
            {
                Items.Clear();

                var files = _directory.GetFiles(_cacheDirectory, "*.bmp", SearchOption.TopDirectoryOnly);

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

        private void SaveItem(JsonTemplate template)
        {
            _mutex.WaitOne();
            try
            {
                using (var stream = _fileStreamFactory.CreateStream(GetCacheFileName($"{template.Id}.json"), FileMode.Create, FileAccess.ReadWrite, FileShare.None))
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

        private async Task UpdateTemplate(JsonTemplateInfo templateInfo)
        {
            var existing = Items.SingleOrDefault(t => t.Id.Equals(templateInfo.Id, StringComparison.OrdinalIgnoreCase));

            if (existing != null)
            {
                if (existing.UpdatedOn == templateInfo.UpdatedOn && existing.UpdatedBy == templateInfo.UpdatedBy)
                    return;
            }

            var newTemplateResponse = await _webService.GetTemplate(templateInfo.Id);

            if (existing != null)
                Items.Remove(existing);

            Items.Add(newTemplateResponse.Template);
            SaveItem(newTemplateResponse.Template);
        }

        public async Task UpdateAsync()
        {
            var infos = await _webService.GetTemplates();

            if (infos.TemplateInfos != null && infos.TemplateInfos.Any())
            {
                foreach (var template in Items.Where(v => infos.TemplateInfos.All(t => !t.Id.Equals(v.Id, StringComparison.OrdinalIgnoreCase))).ToList())
                {
                    _file.Delete(GetCacheFileName($"{template.Id}.json"));

                    var oldTemplate = Items.SingleOrDefault(t => t.Id.Equals(template.Id, StringComparison.OrdinalIgnoreCase));
                    if (oldTemplate != null)
                        Items.Remove(oldTemplate);
                }

                foreach (var info in infos.TemplateInfos)
                {
                    await UpdateTemplate(info);
                }
            }
        }
        
        public ObservableCollection<JsonTemplate> Items { get; }
    }
}
