using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZallaLor.Client.UserControls.Helpers
{
    public static class InkCanvasExtensions
    {
        /// <summary>
        /// The part of the canvas its strokes and imported images cover, measured from its top-left corner.
        /// </summary>
        public static Rect GetDrawingArea(this InkCanvas canvas)
        {
            var area = canvas.Strokes.GetBounds();
            foreach (var child in canvas.Children.OfType<UIElement>())
            {
                area.Union(child.TransformToAncestor(canvas).TransformBounds(new Rect(child.RenderSize)));
            }

            return area.IsEmpty ? new Rect() : new Rect(0, 0, area.Right, area.Bottom);
        }
    }
}
