using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// The application's colour theme. Each colour role is set from an application resource key holding a Color
    /// ("XBrushValueY"); the role keeps the colour and a brush of it is put in the application resources under the
    /// key without "Value" ("XBrushY"), for views that use {DynamicResource XBrushY}.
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

        public static void SetSurface(string key, Color color) => SetColor("Surface", key, color);

        public static void SetDataBackground(string key, Color color) => SetColor("DataBackground", key, color);

        public static void SetControlBackground(string key, Color color) => SetColor("ControlBackground", key, color);

        public static void SetControlOuterBackground(string key, Color color) => SetColor("ControlOuterBackground", key, color);

        public static void SetItemText(string key, Color color) => SetColor("ItemText", key, color);

        public static void SetErrorText(string key, Color color) => SetColor("ErrorText", key, color);

        public static void SetPressedText(string key, Color color) => SetColor("PressedText", key, color);

        public static void SetBackground(string key, Color color) => SetColor("Background", key, color);

        public static void SetBackgroundControl(string key, Color color) => SetColor("BackgroundControl", key, color);

        public static void SetInputBackground(string key, Color color) => SetColor("InputBackground", key, color);

        public static void SetFocusBackground(string key, Color color) => SetColor("FocusBackground", key, color);

        public static void SetErrorBackground(string key, Color color) => SetColor("ErrorBackground", key, color);

        public static void SetPressedBackground(string key, Color color) => SetColor("PressedBackground", key, color);

        public static void SetPrimaryBackground(string key, Color color) => SetColor("PrimaryBackground", key, color);

        public static void SetSelected(string key, Color color) => SetColor("Selected", key, color);

        public static void SetDisabled(string key, Color color) => SetColor("Disabled", key, color);

        public static void SetInactiveSelection(string key, Color color) => SetColor("InactiveSelection", key, color);

        public static void SetLine(string key, Color color) => SetColor("Line", key, color);

        public static void SetLight(string key, Color color) => SetColor("Light", key, color);

        public static void SetMediumDark(string key, Color color) => SetColor("MediumDark", key, color);

        public static void SetMedium(string key, Color color) => SetColor("Medium", key, color);

        public static void SetGrayLight(string key, Color color) => SetColor("GrayLight", key, color);

        public static void SetGray(string key, Color color) => SetColor("Gray", key, color);

        public static void SetMediumLight(string key, Color color) => SetColor("MediumLight", key, color);

        public static void SetGrayDark(string key, Color color) => SetColor("GrayDark", key, color);

        public static void SetDark(string key, Color color) => SetColor("Dark", key, color);

        public static void SetDarkest(string key, Color color) => SetColor("Darkest", key, color);

        public static void SetBackgroundBrush(string key, Color color) => SetColor("BackgroundBrush", key, color);
        public static void SetFirstColor(string key, int order) => OrderedColors[order] = ResourceColor(key);

        public static void SetSecondColor(string key, int order) => OrderedColors[order] = ResourceColor(key);

        public static void SetThirdColor(string key, int order) => OrderedColors[order] = ResourceColor(key);

        private static void SetColor(string role, string key, Color color)
        {
            Colors[role] = color;

            if (Application.Current != null)
            {
                Application.Current.Resources[key.Replace("Value", string.Empty)] = new SolidColorBrush(color);
            }
        }

        private static object Resource(string key) => Application.Current?.Resources[key];

        private static Color ResourceColor(string key) => Resource(key) as Color? ?? default(Color);
    }
}
