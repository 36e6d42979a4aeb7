using System.Windows.Media;

namespace ZallaLor.Client.UserControls
{
    public static class BrushFactory
    {
        /// <summary>
        /// A brush of the colour, frozen so that any thread may read it.
        /// </summary>
        public static SolidColorBrush CreateBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
