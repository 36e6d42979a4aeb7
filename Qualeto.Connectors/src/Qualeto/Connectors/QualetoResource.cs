using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace Qualeto.Connectors
{
    /// <summary>
    /// The icons a connector assembly embeds: its *.ico manifest resources, the one named "Disabled" being the
    /// disabled icon. <see cref="Icons"/> reads them when asked, so a host without WPF can load connectors.
    /// </summary>
    public class QualetoResource
    {
        private readonly Assembly _assembly;

        public QualetoResource(Assembly assembly, string language, string country)
        {
            _assembly = assembly;
            Language = language;
            Country = country;
        }

        /// <summary>
        /// The locale the connector was set to when it was loaded.
        /// </summary>
        public string Language { get; }

        public string Country { get; }

        public IQualetoResource Icons => new ResourceIcons(this);

        private BitmapSource LoadIcon(bool disabled)
        {
            var name = _assembly.GetManifestResourceNames().FirstOrDefault(n =>
                n.EndsWith(".ico", StringComparison.OrdinalIgnoreCase) &&
                n.IndexOf("Disabled", StringComparison.OrdinalIgnoreCase) >= 0 == disabled);
            return name == null ? null : ConnectionServices.LoadBitmapFromStream(_assembly.GetManifestResourceStream(name), true);
        }

        private sealed class ResourceIcons : IQualetoResource
        {
            private readonly QualetoResource _resource;

            public ResourceIcons(QualetoResource resource)
            {
                _resource = resource;
            }

            public BitmapSource ActiveIcon => _resource.LoadIcon(false);

            public BitmapSource DisabledIcon => _resource.LoadIcon(true);
        }
    }
}
