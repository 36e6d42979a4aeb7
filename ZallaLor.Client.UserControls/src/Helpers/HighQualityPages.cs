using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// A document page written as image files for its thumbnails; Clean deletes the files once they are read.
    /// </summary>
    public class HighQualityPages
    {
        public HighQualityPages(IEnumerable<string> thumbnails)
        {
            Thumbnails = thumbnails.ToList();
        }

        public IReadOnlyList<string> Thumbnails { get; }

        public Task Clean(Document document)
        {
            return Task.Run(() =>
            {
                foreach (var path in Thumbnails.Where(File.Exists))
                {
                    File.Delete(path);
                }
            });
        }
    }
}
