using System.Globalization;
using System.Resources;

namespace ZallaLor.LicensePortal.Portal.Resources
{
    /// <summary>
    /// The licence manager window's resources (PortalResources.resx).
    /// </summary>
    internal static class PortalResources
    {
        private static ResourceManager _resourceManager;

        /// <summary>
        /// Built on first use; a wrong base name throws MissingManifestResourceException only at
        /// the first lookup.
        /// </summary>
        internal static ResourceManager ResourceManager => _resourceManager ??= new ResourceManager("ZallaLor.LicensePortal.Portal.Resources.PortalResources", typeof(PortalResources).Assembly);

        /// <summary>
        /// Null means lookups use the thread's current UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string BtnClose => ResourceManager.GetString("BtnClose", Culture);
    }
}
