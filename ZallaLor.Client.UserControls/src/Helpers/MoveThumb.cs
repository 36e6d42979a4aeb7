/*
 * Drag handle that moves its parent control across the image editor's canvas. It keeps the control
 * inside the zoomed image area, then reports the control's new bounds measured from that area's
 * top-left corner. The editor comes from the static DesktopClientMainView.BitmapImage, and the
 * scroll position comes from the first ScrollViewer inside it. Bounds for highlight, signature,
 * initials, stamp, mask and annotation controls go into the IToolboxItem in their DataContext.
 * Bounds for any other parent go to PdfHelper.ImageZoneEditedForSave.
 */
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Views;
using ZallaLor.Client.UserControls.Views.Toolbox;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class MoveThumb : Thumb
    {
        public MoveThumb()
        {
            // The handler runs on each mouse movement while the thumb is dragged, so positions are
            // updated step by step.
            DragDelta += new DragDeltaEventHandler(MoveThumbDragDelta);
        }

        private void MoveThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            var imageEditor = DesktopClientMainView.BitmapImage;
            // This is half the gap between the editor width and the zoomed image width. For
            // example, width 800 at zoom 0.5 gives (800 - 400) / 2 = 200, so the image spans 200
            // to 600. With a zoom above 1 the value is negative.
            double minLeft = (imageEditor.ActualWidth - imageEditor.ActualWidth * imageEditor.ZoomFactor) / 2;
            double minTop = (imageEditor.ActualHeight - imageEditor.ActualHeight * imageEditor.ZoomFactor) / 2;
            if (this.Parent is Control designerItem)
            {
                double left = Canvas.GetLeft(designerItem) + e.HorizontalChange;
                if (left < minLeft)
                {
                    left = minLeft;
                }
                else if (left + designerItem.ActualWidth > imageEditor.ActualWidth-minLeft)
                {
                    // Places the right edge exactly on the far limit. With the numbers above and a
                    // 100-wide item, left = 800 - 200 - 100 = 500. The left and right checks
                    // exclude each other, but the two vertical checks below both run.
                    left = imageEditor.ActualWidth - minLeft - designerItem.ActualWidth;
                }
                double top = Canvas.GetTop(designerItem) + e.VerticalChange;
                if (top < minTop)
                {
                    top = minTop;
                }
                if (top + designerItem.ActualHeight > imageEditor.ActualHeight-minTop)
                {
                    // If the item is taller than the allowed band, this check runs after the top
                    // check, so the item ends up aligned to the bottom limit.
                    top = imageEditor.ActualHeight - designerItem.ActualHeight - minTop;
                }
                Canvas.SetLeft(designerItem, left);
                Canvas.SetTop(designerItem, top);

                var scrollViewer= imageEditor.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                if (scrollViewer == null) return;

                // This is the image margin minus the current scroll, truncated to an int.
                // Subtracting it turns canvas positions into image-relative ones. With a margin of
                // 200 and no scroll, an item at canvas left 250 gets StartX 50.
                var horizontalOffset = (int)((imageEditor.ActualWidth - imageEditor.ActualWidth * imageEditor.ZoomFactor) / 2 - scrollViewer.HorizontalOffset);
                var verticalOffset = (int)((imageEditor.ActualHeight - imageEditor.ActualHeight * imageEditor.ZoomFactor) / 2 - scrollViewer.VerticalOffset);

                // Uses the thumb that raised the event, not this one. If that source is not a
                // MoveThumb with a parent, the move stands but nothing is reported.
                if (!((e.OriginalSource as MoveThumb)?.Parent is { } parent)) return;
                    
                if ( parent is HighlightControl ||
                    parent is SignatureControl ||
                    parent is InitialsControl ||
                    parent is StampControl ||
                    parent is MaskControl ||
                    parent is AnnotationControl)
                {
                    if (parent is UserControl userControl)
                    {
                        if (userControl.DataContext is IToolboxItem toolboxItem)
                        {
                            // The corners are stored as truncated ints, with the right and bottom
                            // edges derived from ActualWidth and ActualHeight.
                            toolboxItem.StartX = (int)Canvas.GetLeft(userControl) - horizontalOffset;
                            toolboxItem.StartY = (int)Canvas.GetTop(userControl) - verticalOffset;
                            toolboxItem.EndX = (int)(Canvas.GetLeft(userControl) + userControl.ActualWidth) - horizontalOffset;
                            toolboxItem.EndY = (int)(Canvas.GetTop(userControl) + userControl.ActualHeight) - verticalOffset;
                        }
                    }
                }
                else
                {
                    // The arguments are passed in the order top, left, bottom, right.
                    PdfHelper.ImageZoneEditedForSave((int)Canvas.GetTop(designerItem) - verticalOffset, (int)Canvas.GetLeft(designerItem) - horizontalOffset, (int)(Canvas.GetTop(designerItem) + designerItem.ActualHeight) - verticalOffset, (int)(Canvas.GetLeft(designerItem) + designerItem.ActualWidth) - horizontalOffset);
                }
            }
        }
    }
}
