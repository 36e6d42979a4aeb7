using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// The application's colour theme. Every setter takes the theme's key first (App.SetTheme passes the same key
    /// to all, as to SetVisual) and the value for its role; each colour role keeps its colour by the role's name.
    /// </summary>
    public static class Theming
    {
        /// <summary>
        /// The colour of each role set so far, by role name.
        /// </summary>
        public static readonly Dictionary<string, Color> Colors = new Dictionary<string, Color>();

        /// <summary>
        /// The first, second and third accent colours, by their order (0, 1, 2).
        /// </summary>
        public static readonly Dictionary<int, Color> OrderedColors = new Dictionary<int, Color>();

        public static bool ShowColorPreview { get; set; }

        /// <summary>
        /// The resource key the visual style starts from.
        /// </summary>
        public static string Visual { get; private set; }

        public static Brush NormalBrush { get; private set; }

        public static FontFamily FontFamily { get; private set; }

        public static double? FontSize { get; private set; }

        public static void SetVisual(string key) => Visual = key;

        public static void SetNormalBrush(string key) => NormalBrush = new SolidColorBrush(ResourceColor(key));

        /// <summary>
        /// Taken from the resource under the key when it holds a font family (or a font size); else left as it was.
        /// </summary>
        public static void SetFontFamily(string key) => FontFamily = Resource(key) as FontFamily ?? FontFamily;

        public static void SetFontSize(string key) => FontSize = Resource(key) as double? ?? FontSize;

        public static void SetSurface(string key, Color color) => SetColor("Surface", color);

        public static void SetDataBackground(string key, Color color) => SetColor("DataBackground", color);

        public static void SetControlBackground(string key, Color color) => SetColor("ControlBackground", color);

        public static void SetControlOuterBackground(string key, Color color) => SetColor("ControlOuterBackground", color);

        public static void SetItemText(string key, Color color) => SetColor("ItemText", color);

        public static void SetErrorText(string key, Color color) => SetColor("ErrorText", color);

        public static void SetPressedText(string key, Color color) => SetColor("PressedText", color);

        public static void SetBackground(string key, Color color) => SetColor("Background", color);

        public static void SetBackgroundControl(string key, Color color) => SetColor("BackgroundControl", color);

        public static void SetInputBackground(string key, Color color) => SetColor("InputBackground", color);

        public static void SetFocusBackground(string key, Color color) => SetColor("FocusBackground", color);

        public static void SetErrorBackground(string key, Color color) => SetColor("ErrorBackground", color);

        public static void SetPressedBackground(string key, Color color) => SetColor("PressedBackground", color);

        public static void SetPrimaryBackground(string key, Color color) => SetColor("PrimaryBackground", color);

        public static void SetSelected(string key, Color color) => SetColor("Selected", color);

        public static void SetDisabled(string key, Color color) => SetColor("Disabled", color);

        public static void SetInactiveSelection(string key, Color color) => SetColor("InactiveSelection", color);

        public static void SetLine(string key, Color color) => SetColor("Line", color);

        public static void SetLight(string key, Color color) => SetColor("Light", color);

        public static void SetMediumDark(string key, Color color) => SetColor("MediumDark", color);

        public static void SetMedium(string key, Color color) => SetColor("Medium", color);

        public static void SetGrayLight(string key, Color color) => SetColor("GrayLight", color);

        public static void SetGray(string key, Color color) => SetColor("Gray", color);

        public static void SetMediumLight(string key, Color color) => SetColor("MediumLight", color);

        public static void SetGrayDark(string key, Color color) => SetColor("GrayDark", color);

        public static void SetDark(string key, Color color) => SetColor("Dark", color);

        public static void SetDarkest(string key, Color color) => SetColor("Darkest", color);

        public static void SetBackgroundBrush(string key, Color color) => SetColor("BackgroundBrush", color);
        public static void SetFirstColor(string key, int order) => OrderedColors[order] = ResourceColor(key);

        public static void SetSecondColor(string key, int order) => OrderedColors[order] = ResourceColor(key);

        public static void SetThirdColor(string key, int order) => OrderedColors[order] = ResourceColor(key);

        private static void SetColor(string role, Color color) => Colors[role] = color;

        private static object Resource(string key) => Application.Current?.Resources[key];

        private static Color ResourceColor(string key) => Resource(key) as Color? ?? default(Color);
    }
}
