// Stand-in for Saraff.Twain.Twain32 (the TWAIN data-source manager; no scanner here): offers one source,
// keeps the capabilities it is set, and on Acquire raises EndXfer once per page with a generated image
// (one page, two when duplex is enabled) sized from the resolution set, until a handler sets Cancel.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Saraff.Twain
{
    public partial class Twain32 : IDisposable
    {
        private const string SourceName = "Stand-in Scanner";
        private readonly Dictionary<TwCap, object> _caps = new Dictionary<TwCap, object>();
        private bool _dsmOpen;
        private bool _sourceOpen;

        public event EventHandler<EndXferEventArgs> EndXfer;

        public bool ShowUI { get; set; }
        public int SourcesCount => _dsmOpen ? 1 : 0;
        public int SourceIndex { get; set; }
        public int DefaultSourceIndex => 0;

        public void OpenDSM()
        {
            _dsmOpen = true;
        }

        /// <summary>
        /// No dialog is shown here, unlike the real class: it takes the single source and opens it.
        /// </summary>
        public bool SelectSource()
        {
            if (!_dsmOpen)
                throw new InvalidOperationException("The data source manager is not open.");
            SourceIndex = 0;
            return OpenDataSource();
        }

        public bool OpenDataSource()
        {
            if (!_dsmOpen)
                throw new InvalidOperationException("The data source manager is not open.");
            _sourceOpen = true;
            return true;
        }

        public bool OpenDataSource(string productName)
        {
            if (productName != SourceName)
                throw new InvalidOperationException($"No source named '{productName}'.");
            return OpenDataSource();
        }

        public void CloseDataSource()
        {
            _sourceOpen = false;
        }

        public string GetSourceProductName(int index) => SourceName;
        public string GetSourceProductFamily(int index) => "Stand-in";
        public string GetSourceManufacturer(int index) => "Stand-in";

        public void SetCap(TwCap capability, object value)
        {
            if (!_sourceOpen)
                throw new InvalidOperationException("No data source is open.");
            _caps[capability] = value;
        }

        /// <summary>
        /// Gives back only what SetCap stored, or null when unset, rather than querying the source.
        /// </summary>
        public object GetCap(TwCap capability) => _caps.TryGetValue(capability, out var value) ? value : null;

        public void Acquire()
        {
            if (!_sourceOpen)
                throw new InvalidOperationException("No data source is open.");
            // Draws a generated A4 page. An XResolution set as a double above 0 gives the dpi,
            // else 100, so the page is 827 by 1169 pixels. ShowUI is ignored.
            var dpi = GetCap(TwCap.XResolution) is double d && d > 0 ? d : 100.0;
            var pages = GetCap(TwCap.DuplexEnabled) is bool duplex && duplex ? 2 : 1;
            for (var page = 1; page <= pages; page++)
            {
                var image = new Bitmap((int)(8.27 * dpi), (int)(11.69 * dpi));
                using (var g = Graphics.FromImage(image))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, image.Width / 10, image.Height / 10 * page, image.Width / 2, image.Height / 20);
                }
                var args = new EndXferEventArgs(image);
                EndXfer?.Invoke(this, args);
                if (args.Cancel)
                    break;
            }
        }

        public void Dispose()
        {
            CloseDataSource();
            _dsmOpen = false;
        }

        public class EndXferEventArgs : EventArgs
        {
            public EndXferEventArgs(Image image)
            {
                Image = image;
            }

            public Image Image { get; }
            public bool Cancel { get; set; }
        }

        /// <summary>The values a capability offers, with the current and default positions.</summary>
        public class Enumeration
        {
            private readonly object[] _items;

            public Enumeration(object[] items, int currentIndex, int defaultIndex)
            {
                _items = items;
                CurrentIndex = currentIndex;
                DefaultIndex = defaultIndex;
            }

            public int Count => _items.Length;
            public int CurrentIndex { get; }
            public int DefaultIndex { get; }
            public object this[int index] => _items[index];
        }
    }
}
