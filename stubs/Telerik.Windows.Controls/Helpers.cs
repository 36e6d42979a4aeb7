// Stand-in for Telerik UI for WPF's helpers: DelegateCommand, the visual-tree extensions
// ParentOfType/ChildrenOfType, and RadWebCam with its device list (Media Foundation capture devices). The
// webcam is a device: the stand-in offers one camera, "Stand-in Camera", whose picture is generated (a blue
// 320x240 frame with the time on it); its snapshot button raises SnapshotTaken with that picture.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.MediaFoundation;

namespace Telerik.Windows.Controls
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public DelegateCommand(Action<object> execute) : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);

        public void InvalidateCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public static class ParentOfTypeExtensions
    {
        // The nearest ancestor of type T, through visual then logical parents.
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var parent = GetParent(element); parent != null; parent = GetParent(parent))
            {
                if (parent is T match)
                {
                    return match;
                }
            }

            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }

            return (element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null)
                   ?? LogicalTreeHelper.GetParent(element);
        }
    }

    public static class ChildrenOfTypeExtensions
    {
        // Every visual descendant of type T, depth first.
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
            {
                yield break;
            }

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var nested in ChildrenOfType<T>(child))
                {
                    yield return nested;
                }
            }
        }
    }

    public class RadWebCam : ContentControl
    {
        public RadWebCam()
        {
            var snapshot = new Button { Content = "Snapshot" };
            snapshot.Click += (sender, e) => SnapshotTaken?.Invoke(this, new SnapshotTakenEventArgs { Snapshot = Picture() });
            var panel = new DockPanel();
            DockPanel.SetDock(snapshot, Dock.Bottom);
            panel.Children.Add(snapshot);
            panel.Children.Add(new Image { Source = Picture() });
            Content = panel;
        }

        public event EventHandler<SnapshotTakenEventArgs> SnapshotTaken;

        public static ReadOnlyCollection<MediaFoundationDeviceInfo> GetVideoCaptureDevices()
        {
            return MediaFoundationCaptureDevice.GetDeviceInfos();
        }

        // What the stand-in camera sees.
        private static BitmapSource Picture()
        {
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(Brushes.SteelBlue, null, new Rect(0, 0, 320, 240));
                context.DrawText(new FormattedText(DateTime.Now.ToString("T"), System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface("Segoe UI"), 32, Brushes.White, 1.0), new Point(20, 100));
            }

            var picture = new RenderTargetBitmap(320, 240, 96, 96, PixelFormats.Pbgra32);
            picture.Render(visual);
            return picture;
        }
    }

    public class SnapshotTakenEventArgs : EventArgs
    {
        public BitmapSource Snapshot { get; set; }
    }
}

namespace Telerik.Windows.MediaFoundation
{
    public class MediaFoundationDeviceInfo
    {
        public string FriendlyName { get; set; }

        public string SymbolicLink { get; set; }

        public override string ToString() => FriendlyName;
    }

    public static class MediaFoundationCaptureDevice
    {
        // The stand-in has no Media Foundation: it offers its one camera, whose picture RadWebCam generates.
        public static ReadOnlyCollection<MediaFoundationDeviceInfo> GetDeviceInfos()
        {
            return new ReadOnlyCollection<MediaFoundationDeviceInfo>(new List<MediaFoundationDeviceInfo>
            {
                new MediaFoundationDeviceInfo { FriendlyName = "Stand-in Camera" }
            });
        }
    }
}
