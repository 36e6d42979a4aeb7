/*
 * Returns an accent color chosen from a theme name read through RegKeyHelpers, and caches it in
 * static state so the lookup runs only on the first call. Three known theme names map to their own
 * colors; any other name, and any failure during the lookup, fall back to one default color.
 */
using System;
using System.Windows.Media;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// The client theme picker
    /// </summary>
    public class QualetoTheme
    {
        public static bool isLoaded = false;
        private static Color ThemeColors { get; set; }
        /// <summary>
        /// Gets the color of the theme.
        /// </summary>
        public static Color GetColor()
        {
            // After the first call the cached color is returned without reading the theme name
            // again.
            if (isLoaded)
                return ThemeColors;

            // The flag is set before the lookup, so even if it throws, later calls return the
            // fallback set in the catch block.
            isLoaded = true;
            try
            {
                var themeName = RegKeyHelpers.GetRegCurrentUserKey();
                themeName = RegKeyHelpers.RemoveBackSlash(themeName);

                // Matching is exact and case-sensitive, so "climate" falls through to the default
                // color.
                if (themeName == "Climate")
                    ThemeColors = (Color)ColorConverter.ConvertFromString("#FF37474F");
                else if (themeName == "Crystal")
                    ThemeColors = (Color)ColorConverter.ConvertFromString("#FF6a2699");
                else if (themeName == "Cyclone")
                    ThemeColors = (Color)ColorConverter.ConvertFromString("#FF004c97");
                else
                    ThemeColors = (Color)ColorConverter.ConvertFromString("#FF009bc7");
            }
            catch (Exception)//if theme color is not set
            {
                // Uses the same default color as an unknown theme name.
                ThemeColors = (Color)ColorConverter.ConvertFromString("#FF009bc7");
            }

            return ThemeColors;
        }
    }
}
