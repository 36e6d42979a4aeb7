// Stand-in for Telerik UI for WPF's simple controls: each is the nearest WPF control, with the
// Telerik-named members the project's XAML and code set.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
    }

    public class RadListBox : ListBox
    {
    }

    public class RadComboBox : ComboBox
    {
    }

    public class RadExpander : Expander
    {
    }

    // A menu whose items stand in a row or, with Orientation Vertical, in a column.
    public class RadMenu : Menu
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            nameof(Orientation), typeof(Orientation), typeof(RadMenu), new PropertyMetadata(Orientation.Horizontal, OnOrientationChanged));

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, e.NewValue);
            ((RadMenu)d).ItemsPanel = new ItemsPanelTemplate(panel);
        }
    }

    public class RadMenuItem : MenuItem
    {
    }

    public partial class RadGridView : DataGrid
    {
    }

    // Shows BusyContent over the content while IsBusy is set (once DisplayAfter has passed, when it is set).
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty DisplayAfterProperty = DependencyProperty.Register(
            nameof(DisplayAfter), typeof(System.TimeSpan), typeof(RadBusyIndicator), new PropertyMetadata(System.TimeSpan.Zero));

        private System.Windows.Threading.DispatcherTimer _displayTimer;

        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(false, OnBusyChanged));

        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register(
            nameof(BusyContent), typeof(object), typeof(RadBusyIndicator), new PropertyMetadata("Loading..."));

        private readonly ContentPresenter _busyPresenter = new ContentPresenter
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Visibility = Visibility.Collapsed
        };

        public RadBusyIndicator()
        {
            _busyPresenter.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding(nameof(BusyContent)) { Source = this });
            var grid = new FrameworkElementFactory(typeof(Grid));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            grid.AppendChild(content);
            Template = new ControlTemplate(typeof(RadBusyIndicator)) { VisualTree = grid };
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public object BusyContent
        {
            get => GetValue(BusyContentProperty);
            set => SetValue(BusyContentProperty, value);
        }

        public System.TimeSpan DisplayAfter
        {
            get => (System.TimeSpan)GetValue(DisplayAfterProperty);
            set => SetValue(DisplayAfterProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (VisualChildrenCount > 0 && GetVisualChild(0) is Grid grid && !grid.Children.Contains(_busyPresenter))
            {
                grid.Children.Add(_busyPresenter);
            }
        }

        private static void OnBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (RadBusyIndicator)d;
            var busy = (bool)e.NewValue;
            indicator._displayTimer?.Stop();
            if (busy && indicator.DisplayAfter > System.TimeSpan.Zero)
            {
                indicator._displayTimer = new System.Windows.Threading.DispatcherTimer { Interval = indicator.DisplayAfter };
                indicator._displayTimer.Tick += (s, a) =>
                {
                    indicator._displayTimer.Stop();
                    indicator._busyPresenter.Visibility = indicator.IsBusy ? Visibility.Visible : Visibility.Collapsed;
                };
                indicator._displayTimer.Start();
            }
            else
            {
                indicator._busyPresenter.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
            }

            if (indicator.VisualChildrenCount > 0 && indicator.GetVisualChild(0) is Grid grid && grid.Children.Count > 0)
            {
                grid.Children[0].IsEnabled = !busy;
            }
        }
    }

    // A ribbon button shows its Text as content.
    public class RadRibbonButton : Button
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(RadRibbonButton), new PropertyMetadata(null, (d, e) => ((RadRibbonButton)d).Content = e.NewValue));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }

    // A ribbon drop-down button opens its DropDownContent in a popup below it when clicked.
    public class RadRibbonDropDownButton : RadRibbonButton
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            nameof(DropDownContent), typeof(object), typeof(RadRibbonDropDownButton), new PropertyMetadata(null));

        private readonly Popup _popup;

        public RadRibbonDropDownButton()
        {
            _popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            _popup.Child = new ContentPresenter();
            ((ContentPresenter)_popup.Child).SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding(nameof(DropDownContent)) { Source = this });
        }

        public object DropDownContent
        {
            get => GetValue(DropDownContentProperty);
            set => SetValue(DropDownContentProperty, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            _popup.IsOpen = !_popup.IsOpen;
        }
    }
}
