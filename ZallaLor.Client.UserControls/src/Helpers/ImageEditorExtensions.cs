using Telerik.Windows.Controls;

namespace ZallaLor.Client.UserControls.Helpers
{
    public static class ImageEditorExtensions
    {
        /// <summary>
        /// The scale the image editor shows its image at, as its zoom control reads it (1 while no scale is set).
        /// </summary>
        public static double GetRibbonScaleValue(this RadImageEditor editor) => editor.ScaleFactor > 0 ? editor.ScaleFactor : 1;
    }
}
