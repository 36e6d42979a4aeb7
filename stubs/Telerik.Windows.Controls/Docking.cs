// Stand-in for Telerik UI for WPF's docking: RadDocking lays its split containers out on a DockPanel
// (left/right/top/bottom by InitialPosition) with the DocumentHost filling the rest; pane groups are
// tab controls and panes their tabs. A layout save hands each element's handlers the file and its values (ElementLayoutSaving).
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Telerik.Windows.Controls
{
    public enum DockState
    {
        DockedLeft,
        DockedBottom,
        DockedRight,
        DockedTop,
        FloatingDockable,
        FloatingOnly
    }

    public class RadDocking : DockPanel
    {
        public static readonly DependencyProperty DocumentHostProperty = DependencyProperty.Register(
            nameof(DocumentHost), typeof(object), typeof(RadDocking), new PropertyMetadata(null, OnDocumentHostChanged));

        private ContentPresenter _documentHostPresenter;

        public object DocumentHost
        {
            get => GetValue(DocumentHostProperty);
            set => SetValue(DocumentHostProperty, value);
        }

        // Raised for each element while a layout is saved; handlers may add values to the element's AppData.
        public event System.EventHandler<LayoutSerializationEventArgs> ElementLayoutSaving;

        protected virtual void OnElementLayoutSaving(LayoutSerializationEventArgs e) => ElementLayoutSaving?.Invoke(this, e);

        // Writes the layout as XML: each split container's side, and in it each pane's name and visibility. Each pane
        // raises ElementLayoutSaving first (with the file written, when the stream is a file); the values its handlers
        // add are kept with the pane.
        public void SaveLayout(System.IO.Stream stream)
        {
            var path = (stream as System.IO.FileStream)?.Name;
            var root = new XElement("RadDocking");
            foreach (var container in Children.OfType<RadSplitContainer>())
            {
                var containerElement = new XElement("RadSplitContainer", new XAttribute("InitialPosition", container.InitialPosition));
                foreach (var pane in container.Items.OfType<RadPaneGroup>().SelectMany(group => group.Items.OfType<RadPane>()))
                {
                    var args = new LayoutSerializationEventArgs(path);
                    OnElementLayoutSaving(args);
                    containerElement.Add(new XElement("RadPane", new XAttribute("Name", pane.Name), new XAttribute("IsHidden", pane.Visibility != Visibility.Visible),
                        args.AppData.Select(value => new XElement("Value", new XAttribute("Key", value.Key), value.Value))));
                }
                root.Add(containerElement);
            }
            root.Save(stream);
        }

        // Reads a layout SaveLayout wrote: the containers take their sides again (in order), the panes their visibility (by name).
        public void LoadLayout(System.IO.Stream stream)
        {
            var root = XElement.Load(stream);
            foreach (var pair in root.Elements("RadSplitContainer").Zip(Children.OfType<RadSplitContainer>(), (element, container) => (element, container)))
                pair.container.InitialPosition = (DockState)System.Enum.Parse(typeof(DockState), (string)pair.element.Attribute("InitialPosition"));
            foreach (var paneElement in root.Descendants("RadPane"))
            {
                var pane = Panes.FirstOrDefault(p => p.Name == (string)paneElement.Attribute("Name"));
                if (pane != null)
                    pane.Visibility = (bool)paneElement.Attribute("IsHidden") ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public System.Collections.Generic.IEnumerable<RadPane> Panes =>
            Children.OfType<RadSplitContainer>().SelectMany(container => container.Items.OfType<RadPaneGroup>())
                .SelectMany(group => group.Items.OfType<RadPane>());

        private static void OnDocumentHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var docking = (RadDocking)d;
            if (docking._documentHostPresenter == null)
            {
                docking._documentHostPresenter = new ContentPresenter();
                docking.Children.Add(docking._documentHostPresenter);
            }

            docking._documentHostPresenter.Content = e.NewValue;
        }

        // The document host is kept as the last child, which fills the space the containers leave.
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            if (_documentHostPresenter != null && visualAdded != null && visualAdded != _documentHostPresenter
                && Children.IndexOf(_documentHostPresenter) != Children.Count - 1)
            {
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Children.Remove(_documentHostPresenter);
                    Children.Add(_documentHostPresenter);
                }));
            }
        }
    }

    // What a layout save hands its handlers: the layout file being written and the element's own values.
    public class LayoutSerializationEventArgs : System.EventArgs
    {
        public LayoutSerializationEventArgs(string layoutFilePath)
        {
            LayoutFilePath = layoutFilePath;
        }

        public string LayoutFilePath { get; }

        public LayoutAppData AppData { get; } = new LayoutAppData();
    }

    public class LayoutAppData : System.Collections.Generic.Dictionary<string, string>
    {
        public void SetValue(string key, string value) => this[key] = value;
    }

    public class RadSplitContainer : ItemsControl
    {
        public static readonly DependencyProperty InitialPositionProperty = DependencyProperty.Register(
            nameof(InitialPosition), typeof(DockState), typeof(RadSplitContainer),
            new PropertyMetadata(DockState.DockedLeft, (d, e) => SetDock((UIElement)d, (DockState)e.NewValue)));

        public RadSplitContainer()
        {
            SetDock(this, DockState.DockedLeft);
        }

        public DockState InitialPosition
        {
            get => (DockState)GetValue(InitialPositionProperty);
            set => SetValue(InitialPositionProperty, value);
        }

        private static void SetDock(UIElement element, DockState state)
        {
            DockPanel.SetDock(element, state == DockState.DockedRight ? Dock.Right
                : state == DockState.DockedTop ? Dock.Top
                : state == DockState.DockedBottom ? Dock.Bottom
                : Dock.Left);
        }
    }

    public class RadPaneGroup : TabControl
    {
    }

    public class RadPane : TabItem
    {
    }
}
