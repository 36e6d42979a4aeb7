// Stand-in for Telerik UI for WPF's drag and drop: DragDropManager starts a WPF drag when the mouse
// moves far enough with the left button down over an element that has a drag-initialize handler,
// carrying the payload that handler sets; drop handlers get the dropped data.
using System;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop
{
    [Flags]
    public enum DragDropEffects
    {
        None = 0,
        Copy = 1,
        Move = 2,
        Link = 4,
        Scroll = -2147483648,
        All = -2147483645
    }

    public class DragInitializeEventArgs : RoutedEventArgs
    {
        public object Data { get; set; }

        public System.Windows.DragDropEffects AllowedEffects { get; set; }
    }

    public class DragEventArgs : RoutedEventArgs
    {
        public DragEventArgs(System.Windows.DragEventArgs args) : base(args.RoutedEvent, args.Source)
        {
            Data = args.Data;
            Effects = args.Effects;
        }

        public IDataObject Data { get; }

        public System.Windows.DragDropEffects Effects { get; set; }
    }

    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public static class DragDropManager
    {
        public static void AddDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler, bool handledEventsToo)
        {
            var target = (UIElement)element;
            Point? start = null;
            target.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler((s, e) => start = e.GetPosition(target)), handledEventsToo);
            target.AddHandler(UIElement.PreviewMouseMoveEvent, new MouseEventHandler((s, e) =>
            {
                if (start == null || e.LeftButton != MouseButtonState.Pressed)
                {
                    start = null;
                    return;
                }

                var moved = e.GetPosition(target) - start.Value;
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }

                start = null;
                var args = new DragInitializeEventArgs { AllowedEffects = System.Windows.DragDropEffects.All };
                handler(target, args);
                if (args.Data != null)
                {
                    System.Windows.DragDrop.DoDragDrop(target, args.Data, args.AllowedEffects);
                }
            }), handledEventsToo);
        }

        public static void AddDropHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo)
        {
            ((UIElement)element).AddHandler(UIElement.DropEvent,
                new System.Windows.DragEventHandler((s, e) => handler(s, new DragEventArgs(e))), handledEventsToo);
        }
    }

    public static class DragDropPayloadManager
    {
        public static IDataObject GeneratePayload(object dataConverter)
        {
            return new DataObject();
        }

        public static object GetDataFromObject(object draggedData, string format)
        {
            var data = draggedData as IDataObject;
            return data != null && data.GetDataPresent(format) ? data.GetData(format) : null;
        }
    }
}
