using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace Qualeto.Connectors
{
    /// <summary>
    /// The icons a connector assembly embeds: its *.ico manifest resources, the one named "Disabled" being the
    /// disabled icon. They are read when first asked for.
    /// </summary>
    public class QualetoResource : IQualetoResource
    {
        private readonly Assembly _assembly;
        private BitmapSource _activeIcon;
        private BitmapSource _disabledIcon;

        public QualetoResource(Assembly assembly, string language, string country)
        {
            _assembly = assembly;
            Language = language;
            Country = country;
        }

        /// <summary>
        /// The locale the connector was set to when its icons were taken.
        /// </summary>
        public string Language { get; }

        public string Country { get; }

        public BitmapSource ActiveIcon => _activeIcon ?? (_activeIcon = LoadIcon(false));

        public BitmapSource DisabledIcon => _disabledIcon ?? (_disabledIcon = LoadIcon(true));

        private BitmapSource LoadIcon(bool disabled)
        {
            var name = _assembly.GetManifestResourceNames().FirstOrDefault(n =>
                n.EndsWith(".ico", StringComparison.OrdinalIgnoreCase) &&
                n.IndexOf("Disabled", StringComparison.OrdinalIgnoreCase) >= 0 == disabled);
            return name == null ? null : ConnectionServices.LoadBitmapFromStream(_assembly.GetManifestResourceStream(name), true);
        }
    }
}
