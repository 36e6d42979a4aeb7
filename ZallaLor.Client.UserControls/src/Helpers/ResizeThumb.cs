/*
 * Resizes a canvas-placed item while one of its edge or corner thumbs is dragged, keeps the moved
 * edges inside the zoom-centred image area, and then reports the item's bounds in image
 * coordinates. The thumb's own VerticalAlignment and HorizontalAlignment decide which edges a drag
 * moves, so a corner thumb changes one vertical and one horizontal edge in the same step. The
 * image editor comes from DesktopClientMainView.BitmapImage. The bounds go either into the item's
 * IToolboxItem view model or to PdfHelper.ImageZoneEditedForSave, following the same rules as
 * MoveThumb.
 */
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Views;
using ZallaLor.Client.UserControls.Views.Toolbox;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Placed inside the item's template and aligned to an edge or corner, the thumb edits its
    /// parent Control directly on each DragDelta.
    /// </summary>
    public class ResizeThumb : Thumb
    {
        public ResizeThumb()
        {
            DragDelta += new DragDeltaEventHandler(ResizeThumbDragDelta);
        }

        private void ResizeThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.Parent is Control designerItem)
            {
                double height, width;
                var imageEditor = DesktopClientMainView.BitmapImage;

                double minLeft = (imageEditor.ActualWidth - imageEditor.ActualWidth * imageEditor.ZoomFactor) / 2;
                double minTop = (imageEditor.ActualHeight - imageEditor.ActualHeight * imageEditor.ZoomFactor) / 2;

                // Stretch and Center match no case, so a thumb with those alignments leaves that
                // axis unchanged.
                switch (this.VerticalAlignment)
                {
                    case VerticalAlignment.Bottom:
                        // Dragging the bottom edge by a negative amount grows the item. The
                        // Math.Min stops the height from going below MinHeight. If the new bottom
                        // edge would pass the image's lower margin, the height is clamped so the
                        // bottom sits exactly on it.
                        height = Math.Min(-e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        // Example at image height 800 and zoom 0.5, so minTop is 200 and the lower
                        // limit is 600: with top 100, height 200 and a drag of +350, height is
                        // -350, 100+200+350 is 650, and the clamp sets Height to
                        // 200+(600-100-200), which is 500.
                        if (Canvas.GetTop(designerItem) + designerItem.ActualHeight - height > imageEditor.ActualHeight - minTop)
                        {
                            designerItem.Height = designerItem.ActualHeight + (imageEditor.ActualHeight - minTop - Canvas.GetTop(designerItem) -
                                                  designerItem.ActualHeight);
                        }
                        else { designerItem.Height = designerItem.ActualHeight - height; }
                        break;
                    case VerticalAlignment.Top:
                        // A positive change moves the top edge down and shrinks the item. Example:
                        // ActualHeight 60, MinHeight 20 and a drag of +50 give min(50, 40), which
                        // is 40, so the top moves 40 and the height becomes 20.
                        height = Math.Min(e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        // The top edge snaps to minTop only when the step is below 2. A larger
                        // step that goes past the margin is applied as it is.
                        if (Canvas.GetTop(designerItem) + height < minTop && height < 2)
                        {
                            // The item grows by its distance above minTop, so its bottom edge
                            // stays where it was while the top snaps to the margin.
                            double topOffset = Canvas.GetTop(designerItem) - minTop;
                            Canvas.SetTop(designerItem, minTop);
                            designerItem.Height = designerItem.ActualHeight + topOffset;
                        }
                        else
                        {
                            Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + height);
                            designerItem.Height = designerItem.ActualHeight - height;
                        }
                        break;
                }

                switch (this.HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        // Works like the top edge: the width shrinks as the left edge moves right,
                        // and it never goes below MinWidth.
                        width = Math.Min(e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        // Mirrors the top edge: a width step below 2 that would cross minLeft
                        // snaps the left edge to minLeft and grows the width so the right edge
                        // stays put.
                        if (Canvas.GetLeft(designerItem) + width < minLeft && width < 2)
                        {
                            double LeftOffset = Canvas.GetLeft(designerItem) - minLeft;
                            Canvas.SetLeft(designerItem, minLeft);
                            designerItem.Width = designerItem.ActualWidth + LeftOffset;
                        }
                        else
                        {
                            Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + width);
                            designerItem.Width = designerItem.ActualWidth - width;
                        }
                        break;
                    case HorizontalAlignment.Right:
                        // Works like the bottom edge: the right edge is clamped to the image's
                        // right margin.
                        width = Math.Min(-e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        // The right limit is imageEditor.ActualWidth minus minLeft, which at zoom
                        // 1 is the image's full width.
                        if (Canvas.GetLeft(designerItem) + designerItem.ActualWidth - width > imageEditor.ActualWidth - minLeft)
                        {
                            designerItem.Width = designerItem.ActualWidth + (imageEditor.ActualWidth - minLeft - Canvas.GetLeft(designerItem) - designerItem.ActualWidth);
                        }
                        else { designerItem.Width = designerItem.ActualWidth - width; }
                        break;
                }

                // With no ScrollViewer under the editor, the item is still resized, but no
                // coordinates are reported.
                var scrollViewer = imageEditor.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                if (scrollViewer != null)
                {
                    // Uses the same image-coordinate conversion as MoveThumb, so a moved item and
                    // a resized item report matching positions.
                    var horizontalOffset = (int)((imageEditor.ActualWidth - imageEditor.ActualWidth * imageEditor.ZoomFactor) / 2 - scrollViewer.HorizontalOffset);
                    var verticalOffset = (int)((imageEditor.ActualHeight - imageEditor.ActualHeight * imageEditor.ZoomFactor) / 2 - scrollViewer.VerticalOffset);

                    // The parent is taken from the thumb that raised the drag. If that thumb has
                    // no parent, reporting stops here.
                    if (!((e.OriginalSource as ResizeThumb)?.Parent is { } parentControl)) return;

                    if (parentControl is HighlightControl   ||
                        parentControl is SignatureControl   ||
                        parentControl is InitialsControl    ||
                        parentControl is StampControl       ||
                        parentControl is MaskControl        ||
                        parentControl is AnnotationControl)
                    {
                        if (parentControl is UserControl userControl)
                        {
                            if (userControl.DataContext is IToolboxItem toolboxItem)
                            {
                                // Example: left 250, a centring margin of 200 and a scroll offset
                                // of 0 give horizontalOffset 200, so StartX is 50.
                                toolboxItem.StartX = (int)Canvas.GetLeft(userControl) - horizontalOffset;
                                toolboxItem.StartY = (int)Canvas.GetTop(userControl) - verticalOffset;
                                toolboxItem.EndX = (int)(Canvas.GetLeft(userControl) + userControl.ActualWidth) - horizontalOffset;
                                toolboxItem.EndY = (int)(Canvas.GetTop(userControl) + userControl.ActualHeight) - verticalOffset;  
                            }
                        }
                    }
                    else
                    {
                        // Arguments follow the order top, left, bottom, right, each cast to int
                        // before the offset is taken away.
                        PdfHelper.ImageZoneEditedForSave((int)Canvas.GetTop(designerItem) - verticalOffset, (int)Canvas.GetLeft(designerItem) - horizontalOffset, (int)(Canvas.GetTop(designerItem) + designerItem.ActualHeight) - verticalOffset, (int)(Canvas.GetLeft(designerItem) + designerItem.ActualWidth) - horizontalOffset);
                    }
                }
            }
            // Marks the drag as handled so parent elements do not process it too.
            e.Handled = true;
        }
    }
}
