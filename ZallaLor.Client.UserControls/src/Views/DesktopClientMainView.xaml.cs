/*
 * Shows a page image in a Telerik RadImageEditor. A drag over the image either publishes the
 * rectangle as an ImageSelected event or creates a mask, initials, signature, annotation,
 * highlight or stamp control of that size on DesignerCanvas. The mouse handlers draw SelectionBox,
 * keeping it inside the image area. Zoom and scroll changes from the editor are collected by
 * dispatcher timers, which then shift and rescale SelectionBox and the canvas controls.
 * UpdateValues then pushes image-relative coordinates back to the toolbox view models. The
 * padding, scroll-offset and zoom fields hold the values from the last pass, and each handler
 * reads them before overwriting them. View-model property changes restore a composition page's
 * stored zoom and scroll and rebuild or clear the canvas.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Caliburn.Micro;
using ZallaLor.Client.Common;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.ViewModels;
using ZallaLor.Client.UserControls.Views.Toolbox;
using Telerik.Windows.Controls;
using Point = System.Drawing.Point;
using UserControl = System.Windows.Controls.UserControl;

namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    ///     Interaction logic for DesktopClientMainView.xaml
    /// </summary>
    public partial class DesktopClientMainView : IHandle<ImageToViewerMessage>
    {
        /// <summary>
        /// One-shot 200 ms timer that loads the startup file once the view exists;
        /// OnStartupTimeoutElapsed stops it on its first tick.
        /// </summary>
        readonly DispatcherTimer _startupTimer;
        /// <summary>
        /// Restarted on every image view size change, so ScaleTimeoutElapsed runs once, 100 ms
        /// after the last change in a burst.
        /// </summary>
        readonly DispatcherTimer _scaleChangeTimer;
        /// <summary>
        /// Zero interval at Background priority, so the scroll events raised in one dispatcher pass
        /// are handled by a single ScrollTimeoutElapsed call.
        /// </summary>
        readonly DispatcherTimer _scrollChangeTimer;
        /// <summary>
        /// True from a press in GridMouseDown until GridMouseUp; GridMouseMove draws the selection
        /// only while it is set.
        /// </summary>
        bool _mouseDown;
        /// <summary>
        /// Set by GridMouseDown only when the press lands inside the image area; GridMouseMove and
        /// GridMouseUp do nothing without it. It is static, so it is shared by every instance of
        /// this view.
        /// </summary>
        static bool _shouldCapture;
        /// <summary>
        /// Press point in PreviewGrid coordinates; it is kept as pressed and is not clamped to the
        /// image.
        /// </summary>
        System.Windows.Point _mouseDownPos;
        /// <summary>
        /// Ribbon zoom at the last sync; ScaleTimeoutElapsed divides the new zoom by it to get the
        /// factor applied to positions and sizes.
        /// </summary>
        double _currentScale;
        /// <summary>
        /// Canvas left and top of the last position computed for the selection box or a control;
        /// static like _shouldCapture.
        /// </summary>
        static double _actualLeft;
        static double _actualTop;
        /// <summary>
        /// Scroll offsets seen at the last sync; ScrollTimeoutElapsed moves everything by the
        /// difference between these and the current offsets.
        /// </summary>
        double _horizontal;
        double _vertical;
        /// <summary>
        /// Half the difference between the editor's ActualWidth and RenderSize.Width (and the same
        /// for height); it is used as the left and top edge of the image area when clamping.
        /// </summary>
        double _paddingLeft;
        double _paddingTop;
        /// <summary>
        /// When false, zoom and scroll passes move only SelectionBox, skip the canvas controls and
        /// UpdateValues. Vm_PropertyChanged clears it while restoring a page's zoom;
        /// ScrollTimeoutElapsed and BitmapImage_ImageViewSizeChanged set it again.
        /// </summary>
        bool _canScale;

        /// <summary>
        /// Static handle on the editor, assigned in the constructor, so it refers to the editor of
        /// the most recently constructed view.
        /// </summary>
        public static Telerik.Windows.Controls.RadImageEditor BitmapImage;

        readonly IEventAggregator _eventAggregator;
        DesktopClientMainViewModel _viewModel;

        /// <summary>
        /// Supplies the custom automation peer for UI automation.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new Helpers.CustomWindowAutomationPeer(this);
        }

        /// <summary>
        /// InitializeComponent must run first, because every named element used below comes from
        /// the XAML. The view subscribes to the aggregator so that Handle receives
        /// ImageToViewerMessage.
        /// </summary>
        public DesktopClientMainView(IEventAggregator eventAggregator)
        {
            _canScale = true;

            InitializeComponent();

            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);

            // Everything that follows goes through BitmapImage; ImageEditor is only referenced
            // directly for ScaleFactor, Image and the ribbon scale.
            BitmapImage = ImageEditor;

            // ChildrenOfType searches the editor's visual tree. Before the template is applied it
            // can find nothing, which is why Vm_PropertyChanged also attaches ScrollChanged.
            var scrollViewer = BitmapImage.ChildrenOfType<ScrollViewer>().FirstOrDefault();
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged += ScrollChanged;
            }

            // These events are attached before the timers are created, so their handlers check the
            // timer for null.
            BitmapImage.ImageViewSizeChanged += BitmapImage_ImageViewSizeChanged;
            BitmapImage.SizeChanged += BitmapImage_SizeChanged;

            BusyIndicator.IsBusy = true;

            // The zoom slider sets the editor's zoom; the Sign drop-down's items start their tools.
            ScaleSlider.ValueChanged += (sender, e) => ImageEditor.ScaleFactor = e.NewValue;
            // The null-conditional is needed because _viewModel is assigned only in
            // ImageEditorUI_OnDataContextChanged, which can run after these items are clicked.
            SignatureItem.PreviewMouseLeftButtonUp += (sender, e) => _viewModel?.SignatureToolboxCommand.Execute(sender);
            InitialsItem.PreviewMouseLeftButtonUp += (sender, e) => _viewModel?.InitialsToolboxCommand.Execute(sender);
            StampItem.PreviewMouseLeftButtonUp += (sender, e) => _viewModel?.StampToolboxCommand.Execute(sender);

            // The selection box stays hidden until a drag actually moves the pointer.
            SelectionBox.Visibility = Visibility.Hidden;

            _startupTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(200), DispatcherPriority.Background, OnStartupTimeoutElapsed, Dispatcher.CurrentDispatcher);
            _startupTimer.Start();

            _scaleChangeTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background, ScaleTimeoutElapsed, Dispatcher.CurrentDispatcher);
            // Created but not started here; ScrollChanged starts it.
            _scrollChangeTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(0), DispatcherPriority.Background, ScrollTimeoutElapsed, Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// Runs on key release and reads the modifier state at that moment, so Ctrl (and Alt or
        /// Shift) must still be held. Each if block is independent and none of them checks for
        /// extra modifiers. With both LeftAlt and LeftShift held, Ctrl+M runs the add branch first
        /// and then the remove branch.
        /// </summary>
        void UserControlKeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+Y through Ctrl+R only reach the tool methods when a composition page is
            // selected (CompositionThumbnail not null).
            if (e.Key == Key.Y)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    var viewModel = DataContext as DesktopClientMainViewModel;
                    if (viewModel != null)
                    {
                        if (viewModel.CompositionThumbnail != null)
                        {
                            viewModel.DecorationTool_KeyDown(sender);
                        }
                    }
                }
            }

            if (e.Key == Key.Z)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    var viewModel = DataContext as DesktopClientMainViewModel;
                    if (viewModel != null)
                    {
                        if (viewModel.CompositionThumbnail != null)
                        {
                            viewModel.RedactionTool_KeyDown(sender);
                        }
                    }
                }
            }

            if (e.Key == Key.U)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    var viewModel = DataContext as DesktopClientMainViewModel;
                    if (viewModel != null)
                    {
                        if (viewModel.CompositionThumbnail != null)
                        {
                            viewModel.HighlightTool_KeyDown(sender);
                        }
                    }
                }
            }

            if (e.Key == Key.I)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    var viewModel = DataContext as DesktopClientMainViewModel;
                    if (viewModel != null)
                    {
                        if (viewModel.CompositionThumbnail != null)
                        {
                            viewModel.AnnotationTool_KeyDown(sender);
                        }
                    }
                }
            }

            if (e.Key == Key.R)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    var viewModel = DataContext as DesktopClientMainViewModel;
                    if (viewModel != null)
                    {
                        if (viewModel.CompositionThumbnail != null)
                        {
                            viewModel.ResetTool_KeyDown(sender);
                        }
                    }
                }
            }

            // Ctrl+E opens the image processing preview only while the view model is not busy.
            if (e.Key == Key.E)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    var viewModel = DataContext as DesktopClientMainViewModel;
                    if (viewModel != null)
                    {
                        if (!viewModel.IsBusy)
                        {
                            viewModel.ImageProcessingPreview_KeyDown(sender);
                        }
                    }
                }
            }

            // Ctrl+LeftAlt combinations add a control; they need CanAddControl. Only the left Alt
            // key is checked, while either Ctrl key is accepted.
            if (e.Key == Key.M)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftAlt))
                    {
                        var viewModel = DataContext as DesktopClientMainViewModel;
                        if (viewModel != null)
                        {
                            if (viewModel.CanAddControl)
                            {
                                viewModel.AddInitialsControlFromKey(sender);
                            }
                        }
                    }
                }
            }

            if (e.Key == Key.T)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftAlt))
                    {
                        var viewModel = DataContext as DesktopClientMainViewModel;
                        if (viewModel != null)
                        {
                            if (viewModel.CanAddControl)
                            {
                                viewModel.AddStampControlFromKey(sender);
                            }
                        }
                    }
                }
            }

            if (e.Key == Key.P)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftAlt))
                    {
                        var viewModel = DataContext as DesktopClientMainViewModel;
                        if (viewModel != null)
                        {
                            if (viewModel.CanAddControl)
                            {
                                viewModel.AddSignatureControlFromKey(sender);
                            }
                        }
                    }
                }
            }

            if (e.Key == Key.K)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftAlt))
                    {
                        var viewModel = DataContext as DesktopClientMainViewModel;
                        if (viewModel != null)
                        {
                            if (viewModel.CanAddControl)
                            {
                                viewModel.AddMaskControlFromKey(sender);
                            }
                        }
                    }
                }
            }

            // Ctrl+LeftShift with the same letters removes the matching control; these need
            // CanRemoveControl.
            if (e.Key == Key.M)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        var viewModel = DataContext as DesktopClientMainViewModel;
                        if (viewModel != null)
                        {
                            if (viewModel.CanRemoveControl)
                            {
                                viewModel.RemoveInitialsControlFromKey(sender);
                            }
                        }
                    }
                }
            }

            if (e.Key == Key.T)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        var viewModel = DataContext as DesktopClientMainViewModel;
                        if (viewModel != null)
                        {
                            if (viewModel.CanRemoveControl)
                            {
                                viewModel.RemoveStampControlFromKey(sender);
                            }
                        }
                    }
                }
            }

            if (e.Key == Key.P)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        var viewModel = DataContext as DesktopClientMainViewModel;
                        if (viewModel != null)
                        {
                            if (viewModel.CanRemoveControl)
                            {
                                viewModel.RemoveSignatureControlFromKey(sender);
                            }
                        }
                    }
                }
            }

            if (e.Key == Key.K)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        var viewModel = DataContext as DesktopClientMainViewModel;
                        if (viewModel != null)
                        {
                            if (viewModel.CanRemoveControl)
                            {
                                viewModel.RemoveMaskControlFromKey(sender);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised when the editor's zoom changes the image view size. The null check covers events
        /// raised during construction, before the timer is created.
        /// </summary>
        void BitmapImage_ImageViewSizeChanged(object sender, EventArgs e)
        {
            if (_scaleChangeTimer == null)
            {
                return;
            }

            // A zoom always lets the controls follow, including after a restore in
            // Vm_PropertyChanged that cleared this flag.
            _canScale = true;

            // Stop then Start restarts the 100 ms countdown. For example, three changes 30 ms
            // apart give one rescale 100 ms after the third.
            _scaleChangeTimer.Stop();
            _scaleChangeTimer.Start();

            _viewModel.OnAspectRatioChanged(ImageEditor.GetRibbonScaleValue());
        }

        /// <summary>
        /// Restarting the zero-interval timer pushes the work to Background priority, so a burst of
        /// ScrollChanged events is handled once.
        /// </summary>
        void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_scrollChangeTimer == null)
            {
                return;
            }

            _scrollChangeTimer.Stop();
            _scrollChangeTimer.Start();
        }

        /// <summary>
        /// When the editor resizes, the image margin changes, so SelectionBox and every canvas
        /// UserControl are shifted by the change to stay over the same pixels. For example, a left
        /// padding going from 40 to 25 moves each of them 15 left.
        /// </summary>
        void BitmapImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var paddingLeft = (BitmapImage.ActualWidth - BitmapImage.RenderSize.Width) / 2;
            var paddingTop = (BitmapImage.ActualHeight - BitmapImage.RenderSize.Height) / 2;

            // Skipped only when both the old and the new padding are zero, since the shift would
            // then be zero anyway.
            if (_paddingLeft != 0 || paddingLeft != 0)
            {
                Canvas.SetLeft(SelectionBox, Canvas.GetLeft(SelectionBox) + (paddingLeft - _paddingLeft));

                foreach (var child in DesignerCanvas.Children)
                {
                    var viewModel = child as UserControl;
                    if (viewModel != null)
                    {
                        Canvas.SetLeft(viewModel, Canvas.GetLeft(viewModel) + (paddingLeft - _paddingLeft));
                    }
                }
            }

            if (_paddingTop != 0 || paddingTop != 0)
            {
                Canvas.SetTop(SelectionBox, Canvas.GetTop(SelectionBox) + (paddingTop - _paddingTop));

                foreach (var child in DesignerCanvas.Children)
                {
                    var viewModel = child as UserControl;
                    if (viewModel != null)
                    {
                        Canvas.SetTop(viewModel, Canvas.GetTop(viewModel) + (paddingTop - _paddingTop));
                    }
                }
            }

            // The new padding becomes the baseline for the next resize and for the clamping in the
            // mouse handlers.
            _paddingLeft = paddingLeft;
            _paddingTop = paddingTop;

            _viewModel.OnAspectRatioChanged(ImageEditor.GetRibbonScaleValue());
        }

        /// <summary>
        /// Records the press and decides whether it lies on the image. A press outside the image
        /// sets _shouldCapture to false and hides the box, but _mouseDown stays true.
        /// </summary>
        void GridMouseDown(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = true;
            _mouseDownPos = e.GetPosition(PreviewGrid);

            // bottom margin is snapped
            if (BitmapImage.DesiredSize.Height > BitmapImage.ActualHeight)
            {
                // When the image is taller than the editor (it scrolls vertically), only the
                // bottom 2 pixels of the editor are rejected.
                if (_mouseDownPos.Y >= BitmapImage.ActualHeight - 2)
                {
                    _shouldCapture = false;
                    SelectionBox.Visibility = Visibility.Hidden;
                    return;
                }
            }
            else
            {
                // Otherwise the image is treated as centered vertically. For example, ActualHeight
                // 600 and DesiredSize.Height 400 give a gap of 100, so presses with Y from 100 to
                // 500 are accepted. RenderSize is the fallback when DesiredSize has no height.
                var renderHeight = BitmapImage.DesiredSize.Height > 0 ? BitmapImage.DesiredSize.Height : BitmapImage.RenderSize.Height;
                var height = (BitmapImage.ActualHeight - renderHeight) / 2;
                if (_mouseDownPos.Y < height || _mouseDownPos.Y > renderHeight + height)
                {
                    _shouldCapture = false;
                    SelectionBox.Visibility = Visibility.Hidden;
                    return;
                }
            }

            // right margin is snapped
            if (BitmapImage.DesiredSize.Width > BitmapImage.ActualWidth)
            {
                // Same rule horizontally: a 2-pixel strip on the right when the image is wider
                // than the editor, otherwise a centered band.
                if (_mouseDownPos.X >= BitmapImage.ActualWidth - 2)
                {
                    _shouldCapture = false;
                    SelectionBox.Visibility = Visibility.Hidden;
                    return;
                }
            }
            else
            {
                var renderWidth = BitmapImage.DesiredSize.Width > 0 ? BitmapImage.DesiredSize.Width : BitmapImage.RenderSize.Width;
                var width = (BitmapImage.ActualWidth - renderWidth) / 2;
                if (_mouseDownPos.X < width || _mouseDownPos.X > renderWidth + width)
                {
                    _shouldCapture = false;
                    SelectionBox.Visibility = Visibility.Hidden;
                    return;
                }
            }
            // Capturing the mouse keeps move and up events coming to PreviewGrid even if the
            // pointer leaves it during the drag.
            _shouldCapture = true;
            PreviewGrid.CaptureMouse();
            // The box starts as a zero-size rectangle at the press point and stays hidden until
            // GridMouseMove shows it.
            Canvas.SetLeft(SelectionBox, _mouseDownPos.X);
            Canvas.SetTop(SelectionBox, _mouseDownPos.Y);
            SelectionBox.Width = 0;
            SelectionBox.Height = 0;
            SelectionBox.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Ends a drag. Depending on the active tool it publishes a selection or creates a toolbox
        /// control sized to the dragged rectangle.
        /// </summary>
        void GridMouseUp(object sender, MouseButtonEventArgs e)
        {
            // ignore if we click on the images.
            if (e.Source.GetType() != typeof(Grid))
            {
                return;
            }

            // Makes every Control on DesignerCanvas hit-testable again.
            foreach (var child in DesignerCanvas.Children)
            {
                var userControl = child as Control;

                if (userControl != null)
                {
                    userControl.IsHitTestVisible = true;
                }
            }

            _mouseDown = false;
            PreviewGrid.ReleaseMouseCapture();
            var mouseUpPos = e.GetPosition(PreviewGrid);
            // Both points are truncated to whole pixels for System.Drawing.Point, so a movement
            // under one pixel counts as a plain click.
            Point actualMouseUp = new Point((int)mouseUpPos.X, (int)mouseUpPos.Y), actualMouseDown = new Point((int)_mouseDownPos.X, (int)_mouseDownPos.Y);
            var scrollViewer = BitmapImage.ChildrenOfType<ScrollViewer>().FirstOrDefault();
            if (scrollViewer == null)
            {
                return;
            }

            // Image offset inside the canvas: the centering padding minus the scroll offset. For
            // example, padding 50 and horizontal offset 20 give 30, so canvas X 130 maps to image
            // X 100. UpdateValues computes it the same way.
            var imageXScale = (int)((BitmapImage.ActualWidth - BitmapImage.RenderSize.Width) / 2 - scrollViewer.HorizontalOffset);
            var imageYScale = (int)((BitmapImage.ActualHeight - BitmapImage.RenderSize.Height) / 2 - scrollViewer.VerticalOffset);

            // A press rejected by GridMouseDown ends here, after capture has been released.
            if (!_shouldCapture)
            {
                return;
            }

            // Without a composition page, the view model gets AddToolboxItem(Select) before the
            // tool is read below.
            if (_viewModel.CompositionThumbnail == null)
            {
                _viewModel.AddToolboxItem(ToolboxType.Select);
            }

            // A click without movement publishes nothing and creates no control.
            if (actualMouseUp == actualMouseDown)
            {
                return;
            }
            switch (_viewModel.ToolboxType)
            {
                case ToolboxType.Select:
                    // Corners are sent in press and release order, not sorted, and the release
                    // point is not clamped here. A purely horizontal or vertical drag publishes an
                    // all-zero rectangle instead.
                    if (actualMouseDown.X != actualMouseUp.X && actualMouseDown.Y != actualMouseUp.Y)
                    {
                        _eventAggregator.PublishOnUIThread(new ImageSelected(
                            actualMouseDown.X - imageXScale,
                            actualMouseDown.Y - imageYScale,
                            actualMouseUp.X - imageXScale,
                            actualMouseUp.Y - imageYScale));
                    }
                    else
                    {
                        _eventAggregator.PublishOnUIThread(new ImageSelected(0, 0, 0, 0));
                    }
                    break;
                // Every control case follows the same steps: PlaceToolboxItem sizes the control
                // and puts it on DesignerCanvas, then SetControlPosition stores the image-relative
                // corners in its IToolboxItem view model, and the control is added to the
                // composition page's children.
                case ToolboxType.Mask:
                {
                    var control = new MaskControl();
                    // Point is a struct, so clamping inside PlaceToolboxItem does not change
                    // actualMouseUp. SetControlPosition therefore clamps the release point
                    // again.
                    PlaceToolboxItem(control, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp);
                    if (control.DataContext is IToolboxItem viewModel)
                    {
                        SetControlPosition(viewModel, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp, imageXScale: imageXScale, imageYScale: imageYScale);
                        _viewModel.CompositionThumbnail?.Children.Add(control);
                    }
                    break;
                }
                case ToolboxType.Initials:
                {
                    var control = new InitialsControl();
                    PlaceToolboxItem(control, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp);
                    if (control.DataContext is IToolboxItem viewModel)
                    {
                        SetControlPosition(viewModel, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp, imageXScale: imageXScale, imageYScale: imageYScale);
                        _viewModel.CompositionThumbnail?.Children.Add(control);
                    }
                    break;
                }
                case ToolboxType.Signature:
                {
                    var control = new SignatureControl();
                    PlaceToolboxItem(control, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp);
                    if (control.DataContext is IToolboxItem viewModel)
                    {
                        SetControlPosition(viewModel, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp, imageXScale: imageXScale, imageYScale: imageYScale);
                        _viewModel.CompositionThumbnail?.Children.Add(control);
                    }
                    break;
                }
                case ToolboxType.Annotation:
                {
                    var control = new AnnotationControl();
                    PlaceToolboxItem(control, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp);
                    if (control.DataContext is IToolboxItem viewModel)
                    {
                        SetControlPosition(viewModel, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp, imageXScale: imageXScale, imageYScale: imageYScale);
                        _viewModel.CompositionThumbnail?.Children.Add(control);
                    }
                    break;
                }
                case ToolboxType.HighLight:
                {
                    var control = new HighlightControl();
                    PlaceToolboxItem(control, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp);
                    if (control.DataContext is IToolboxItem viewModel)
                    {
                        SetControlPosition(viewModel, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp, imageXScale: imageXScale, imageYScale: imageYScale);
                        _viewModel.CompositionThumbnail?.Children.Add(control);
                    }
                    break;
                }
                case ToolboxType.Stamp:
                {
                    var control = new StampControl();
                    PlaceToolboxItem(control, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp);
                    if (control.DataContext is IToolboxItem viewModel)
                    {
                        SetControlPosition(viewModel, mouseDownPos: actualMouseDown, mouseUpPos: actualMouseUp, imageXScale: imageXScale, imageYScale: imageYScale);
                        _viewModel.CompositionThumbnail?.Children.Add(control);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns a copy of the point limited to the image area: X from _paddingLeft to
        /// ActualWidth − _paddingLeft − 2, and Y from _paddingTop to ActualHeight − _paddingTop.
        /// For example, width 800 and padding 100 give X from 100 to 698. Only the right edge keeps
        /// a 2-pixel margin.
        /// </summary>
        Point ClampToImage(Point pos)
        {
            if (pos.X < _paddingLeft)
            {
                pos.X = (int)_paddingLeft;
            }
            else if (pos.X > BitmapImage.ActualWidth - _paddingLeft - 2)
            {
                pos.X = (int)(BitmapImage.ActualWidth - _paddingLeft - 2);
            }

            if (pos.Y < _paddingTop)
            {
                pos.Y = (int)_paddingTop;
            }
            else if (pos.Y > BitmapImage.ActualHeight - _paddingTop)
            {
                pos.Y = (int)(BitmapImage.ActualHeight - _paddingTop);
            }

            return pos;
        }

        /// <summary>
        /// Stores a new control's rectangle in its view model in image coordinates. The release
        /// point is clamped first, so it matches the rectangle PlaceToolboxItem drew.
        /// </summary>
        void SetControlPosition(IToolboxItem viewModel, Point mouseDownPos, Point mouseUpPos, int imageXScale, int imageYScale)
        {
            mouseUpPos = ClampToImage(mouseUpPos);
            // Width and height come from the view model's static preview size, not from the drag.
            viewModel.ControlHeight = DesktopClientMainViewModel.previewHeight;
            viewModel.ControlWidth = DesktopClientMainViewModel.previewWidth;

            // The start corner is the press point and is not sorted against the end. If the
            // clamped drag has no width or no height, all four positions become 0, and ScaleFactor
            // and CompositionZoom are left unchanged.
            if (mouseDownPos.X != mouseUpPos.X && mouseDownPos.Y != mouseUpPos.Y)
            {
                viewModel.StartControlXPos = mouseDownPos.X - imageXScale;
                viewModel.StartControlYPos = mouseDownPos.Y - imageYScale;
                viewModel.EndControlXPos = mouseUpPos.X - imageXScale;
                viewModel.EndControlYPos = mouseUpPos.Y - imageYScale;
                viewModel.ScaleFactor = ImageEditor.ScaleFactor;
                viewModel.CompositionZoom = ImageEditor.GetRibbonScaleValue();
            }
            else
            {
                viewModel.StartControlXPos = 0;
                viewModel.EndControlXPos = 0;
                viewModel.StartControlYPos = 0;
                viewModel.EndControlYPos = 0;
            }
        }

        /// <summary>
        /// Sizes and places a new control on DesignerCanvas from the drag, clamping the release
        /// point with the same limits as ClampToImage. If the clamped rectangle has no width or no
        /// height, the control is not added to the canvas.
        /// </summary>
        void PlaceToolboxItem(FrameworkElement control, Point mouseDownPos, Point mouseUpPos)
        {
            if (mouseUpPos.X < _paddingLeft)
            {
                mouseUpPos.X = (int)_paddingLeft;
            }
            else if (mouseUpPos.X > BitmapImage.ActualWidth - _paddingLeft - 2)
            {
                mouseUpPos.X = (int)(BitmapImage.ActualWidth - _paddingLeft - 2);
            }

            if (mouseUpPos.Y < _paddingTop)
            {
                mouseUpPos.Y = (int)_paddingTop;
            }
            else if (mouseUpPos.Y > BitmapImage.ActualHeight - _paddingTop)
            {
                mouseUpPos.Y = (int)(BitmapImage.ActualHeight - _paddingTop);
            }

            if (mouseUpPos.X == mouseDownPos.X || mouseUpPos.Y == mouseDownPos.Y)
            {
                return;
            }

            // The left and top come from the smaller coordinate, so dragging in any direction
            // gives a positive size. For example, a press at (300,200) and a release at (150,260)
            // give left 150, width 150 and MaxWidth 300; top 200, height 60 and MaxHeight 260.
            var width = Math.Abs(mouseUpPos.X - mouseDownPos.X);
            var height = Math.Abs(mouseUpPos.Y - mouseDownPos.Y);
            control.Width = width;
            control.Height = height;
            if (mouseUpPos.X > mouseDownPos.X)
            {
                Canvas.SetLeft(control, mouseDownPos.X);
                // MaxWidth is set to the far edge's canvas coordinate rather than the width. This
                // cap is rescaled with each zoom in ScaleTimeoutElapsed.
                control.MaxWidth = mouseUpPos.X;
            }
            else
            {
                control.MaxWidth = mouseDownPos.X;
                Canvas.SetLeft(control, mouseUpPos.X);
            }

            if (mouseUpPos.Y > mouseDownPos.Y)
            {
                Canvas.SetTop(control, mouseDownPos.Y);
                control.MaxHeight = mouseUpPos.Y;
            }
            else
            {
                control.MaxHeight = mouseDownPos.Y;
                Canvas.SetTop(control, mouseUpPos.Y);
            }
            DesignerCanvas.Children.Add(control);
            // The new control takes the place of the rubber-band box, so the box is hidden.
            SelectionBox.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Draws the rubber band while a captured drag is in progress and records the baselines
        /// that the zoom and scroll passes rely on.
        /// </summary>
        void GridMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!_shouldCapture)
            {
                return;
            }

            if (!_mouseDown)
            {
                return;
            }
            SelectionBox.Visibility = Visibility.Visible;
            // The padding is recomputed on each move without shifting anything, unlike
            // BitmapImage_SizeChanged.
            _paddingLeft = (BitmapImage.ActualWidth - BitmapImage.RenderSize.Width) / 2;
            _paddingTop = (BitmapImage.ActualHeight - BitmapImage.RenderSize.Height) / 2;

            var mouseMovePos = e.GetPosition(PreviewGrid);
            // The pointer is clamped in doubles with the same limits as ClampToImage, so the box
            // never leaves the image area.
            if (mouseMovePos.X < _paddingLeft)
            {
                mouseMovePos.X = _paddingLeft;
            }
            else if (mouseMovePos.X > BitmapImage.ActualWidth - _paddingLeft - 2)
            {
                mouseMovePos.X = BitmapImage.ActualWidth - _paddingLeft - 2;
            }

            if (mouseMovePos.Y < _paddingTop)
            {
                mouseMovePos.Y = _paddingTop;
            }
            else if (mouseMovePos.Y > BitmapImage.ActualHeight - _paddingTop)
            {
                mouseMovePos.Y = BitmapImage.ActualHeight - _paddingTop;
            }

            // The box is anchored at the press point and grows toward the pointer in either
            // direction.
            if (_mouseDownPos.X < mouseMovePos.X)
            {
                Canvas.SetLeft(SelectionBox, _mouseDownPos.X);
                SelectionBox.Width = mouseMovePos.X - _mouseDownPos.X;
            }
            else
            {
                Canvas.SetLeft(SelectionBox, mouseMovePos.X);
                SelectionBox.Width = _mouseDownPos.X - mouseMovePos.X;
            }

            if (_mouseDownPos.Y < mouseMovePos.Y)
            {
                Canvas.SetTop(SelectionBox, _mouseDownPos.Y);
                SelectionBox.Height = mouseMovePos.Y - _mouseDownPos.Y;
            }
            else
            {
                Canvas.SetTop(SelectionBox, mouseMovePos.Y);
                SelectionBox.Height = _mouseDownPos.Y - mouseMovePos.Y;
            }

            // These become the starting point for the next rescale: the box position, the zoom
            // that later ratios are taken against, and the scroll offsets.
            _actualLeft = Canvas.GetLeft(SelectionBox);
            _actualTop = Canvas.GetTop(SelectionBox);
            _currentScale = BitmapImage.GetRibbonScaleValue();
            // save scroll position
            var scrollViewer = BitmapImage.ChildrenOfType<ScrollViewer>().FirstOrDefault();
            if (scrollViewer == null)
            {
                return;
            }

            _horizontal = scrollViewer.HorizontalOffset;
            _vertical = scrollViewer.VerticalOffset;

            var controls = _viewModel?.CompositionThumbnail?.Children;
            if (controls is null)
            {
                return;
            }

            // Each toolbox view model keeps the current scroll offsets, which Vm_PropertyChanged
            // scrolls back to when the page is shown again.
            foreach (var control in _viewModel.CompositionThumbnail.Children)
            {
                if (control is UserControl userControl && userControl.DataContext is IToolboxItem viewModel)
                {
                    // save scroll positions
                    viewModel.XPositionView = _horizontal;
                    viewModel.YPositionView = _vertical;
                }
            }
        }

        /// <summary>
        /// Stops first so the timer fires only once. It needs the view model as DataContext and an
        /// existing file at the static StartupFilePath; then the document list is replaced by that
        /// file.
        /// </summary>
        void OnStartupTimeoutElapsed(object sender, EventArgs e)
        {
            _startupTimer.Stop();

            if (!(DataContext is DesktopClientMainViewModel viewModel)) return;
            if (!File.Exists(DesktopClientMainViewModel.StartupFilePath)) return;
            viewModel.ClearDocuments();
            viewModel.AddDocument(DesktopClientMainViewModel.StartupFilePath);
        }

        // Drops go to the workspace: files and folders on the documents; composition pages, and any other
        // pages or documents, on the composition; documents and pages on the preview (viewer, compare view).
        void DocumentsDrop(object sender, DragEventArgs e)
        {
            // Hands the whole drag event to the view model.
            _viewModel?.OnDropped(e);
        }

        /// <summary>
        /// The CompositionThumbnail format marks a drag of page thumbnails started by
        /// ThumbnailsMouseMove; that command gets the whole event. Any other data goes to
        /// DroppedCommand as the data object only.
        /// </summary>
        void CompositionDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(Common.Constants.CompositionThumbnail))
                _viewModel?.CompositionDroppedCommand.Execute(e);
            else
                _viewModel?.DroppedCommand.Execute(e.Data);
        }

        void PreviewGridDrop(object sender, DragEventArgs e)
        {
            _viewModel?.PreviewDrop(e);
        }

        /// <summary>
        /// Rescales after a zoom. The ratio is the new ribbon zoom divided by the zoom at the last
        /// sync. A zero baseline becomes 0.001 so the division is defined; a new zoom of 1 then
        /// gives a ratio of 1000.
        /// </summary>
        void ScaleTimeoutElapsed(object sender, EventArgs e)
        {
            _scaleChangeTimer.Stop();
            if (_currentScale == 0d)
            {
                _currentScale = 0.001;
            }
            var scale = BitmapImage.GetRibbonScaleValue() / _currentScale;
            _currentScale = BitmapImage.GetRibbonScaleValue();
            var paddingLeft = (BitmapImage.ActualWidth - BitmapImage.RenderSize.Width) / 2;
            var paddingTop = (BitmapImage.ActualHeight - BitmapImage.RenderSize.Height) / 2;

            var children = _viewModel?.CompositionThumbnail?.Children;
            if (children != null)
            {
                foreach (var child in _viewModel.CompositionThumbnail.Children)
                {
                    if (child is UserControl toolboxControl && toolboxControl.DataContext is IToolboxItem viewModel)
                    {
                        // Every toolbox view model on the page takes the editor's new ScaleFactor.
                        viewModel.ScaleFactor = ImageEditor.ScaleFactor;
                    }
                }
            }

            var scrollViewer = BitmapImage.ChildrenOfType<ScrollViewer>().FirstOrDefault();
            if (scrollViewer != null)
            {
                var widthScroll = scrollViewer.VerticalOffset;
                // The canvas position is mapped back to content coordinates with the old scroll
                // and old padding, multiplied by the ratio, then mapped forward with the new
                // scroll and new padding. For example, top 150, old scroll 0, old padding 50,
                // ratio 2, new scroll 40 and new padding 0 give (150+0−50)×2−40+0 = 160.
                _actualTop = ((Canvas.GetTop(SelectionBox) + _vertical - _paddingTop) * scale) - widthScroll + paddingTop;

                var offsetScroll = scrollViewer.HorizontalOffset;
                _actualLeft = ((Canvas.GetLeft(SelectionBox) + _horizontal - _paddingLeft) * scale) - offsetScroll + paddingLeft;

                Canvas.SetTop(SelectionBox, _actualTop);
                Canvas.SetLeft(SelectionBox, _actualLeft);

                if (_canScale)
                {
                    foreach (var child in DesignerCanvas.Children)
                    {
                        if (child is UserControl userControl)
                        {
                            _actualTop = ((Canvas.GetTop(userControl) + _vertical - _paddingTop) * scale) - widthScroll + paddingTop;
                            _actualLeft = ((Canvas.GetLeft(userControl) + _horizontal - _paddingLeft) * scale) - offsetScroll + paddingLeft;

                            if (userControl is AnnotationControl)
                            {
                                // Annotation text follows the zoom: its unscaled row height times
                                // the ribbon zoom. The shared AnnotationFontSize resource is
                                // removed and added again so it holds the new size.
                                userControl.FontSize = AnnotationControl.RowHeightUnScaled * BitmapImage.GetRibbonScaleValue();
                                Application.Current.Resources.Remove("AnnotationFontSize");
                                Application.Current.Resources.Add("AnnotationFontSize", userControl.FontSize);
                            }

                            Canvas.SetTop(userControl, _actualTop);
                            Canvas.SetLeft(userControl, _actualLeft);
                        }
                    }
                }
                // The new padding and scroll offsets become the baseline for the next zoom or
                // scroll pass and are copied into each toolbox view model.
                _paddingTop = paddingTop;
                _paddingLeft = paddingLeft;
                _horizontal = offsetScroll;
                _vertical = widthScroll;

                var controls = _viewModel?.CompositionThumbnail?.Children;
                if (controls != null)
                {
                    foreach (var control in _viewModel.CompositionThumbnail.Children)
                    {
                        if (control is UserControl userControl && userControl.DataContext is IToolboxItem viewModel)
                        {
                            // save scroll positions
                            viewModel.XPositionView = _horizontal;
                            viewModel.YPositionView = _vertical;
                        }
                    }
                }
            }
            // An infinite result resets only these static fields; the positions already given to
            // the box and the controls stay as they are.
            if (double.IsInfinity(_actualTop) || double.IsInfinity(_actualLeft))
            {
                _actualLeft = 0;
                _actualTop = 0;
            }
            // Sizes are scaled from the last laid-out ActualHeight and ActualWidth. MaxHeight and
            // MaxWidth are scaled too, so the far-edge caps set in PlaceToolboxItem follow the
            // zoom.
            SelectionBox.Height = SelectionBox.ActualHeight * scale;
            SelectionBox.Width = SelectionBox.ActualWidth * scale;
            if (_canScale)
            {
                foreach (var child in DesignerCanvas.Children)
                {
                    if (child is UserControl userControl)
                    {
                        userControl.MaxHeight *= scale;
                        userControl.MaxWidth *= scale;
                        userControl.Height = userControl.ActualHeight * scale;
                        userControl.Width = userControl.ActualWidth * scale;
                    }
                }
            }

            // After a rescale the selection and every control's image coordinates are published
            // again.
            if (_canScale)
            {
                UpdateValues();
            }
        }

        /// <summary>
        /// Moves the box and the canvas controls by the scroll change. For example, scrolling 30 to
        /// the right gives xPos −30, so everything moves 30 left and stays over the same pixels.
        /// </summary>
        void ScrollTimeoutElapsed(object sender, EventArgs e)
        {
            _scrollChangeTimer.Stop();

            if (BitmapImage.ChildrenOfType<ScrollViewer>().FirstOrDefault() == null)
            {
                return;
            }

            var scrollView = BitmapImage.ChildrenOfType<ScrollViewer>().FirstOrDefault();
            if (scrollView != null)
            {
                var xPos = _horizontal - scrollView.HorizontalOffset;
                var yPos = _vertical - scrollView.VerticalOffset;

                _actualTop += yPos;
                _actualLeft += xPos;

                Canvas.SetTop(SelectionBox, Canvas.GetTop(SelectionBox) + yPos);
                Canvas.SetLeft(SelectionBox, Canvas.GetLeft(SelectionBox) + xPos);

                if (_canScale)
                {
                    foreach (var child in DesignerCanvas.Children)
                    {
                        if (child is UserControl userControl)
                        {
                            Canvas.SetTop(userControl, Canvas.GetTop(userControl) + yPos);
                            Canvas.SetLeft(userControl, Canvas.GetLeft(userControl) + xPos);
                        }
                    }
                }

                // The current offsets become the new baseline and are stored in each toolbox view
                // model for later restore.
                _horizontal = scrollView.HorizontalOffset;
                _vertical = scrollView.VerticalOffset;

                var controls = _viewModel?.CompositionThumbnail?.Children;
                if (controls != null)
                {
                    foreach (var control in _viewModel.CompositionThumbnail.Children)
                    {
                        if (control is UserControl userControl && userControl.DataContext is IToolboxItem viewModel)
                        {
                            // update scroll position on change
                            viewModel.XPositionView = _horizontal;
                            viewModel.YPositionView = _vertical;
                        }
                    }
                }
            }

            if (_canScale)
            {
                UpdateValues();
            }

            // Setting the flag again here means only the pass right after Vm_PropertyChanged
            // restores a page skips the controls; later scrolls move them.
            _canScale = true;
        }

        /// <summary>
        /// Publishes the selection box and every canvas control's rectangle in image coordinates,
        /// using the same offset as GridMouseUp: padding minus scroll, truncated to int.
        /// </summary>
        void UpdateValues()
        {
            var scrollViewer = BitmapImage.ChildrenOfType<ScrollViewer>().FirstOrDefault();
            if (scrollViewer == null)
            {
                return;
            }

            var imageXScale = (int)((BitmapImage.ActualWidth - BitmapImage.RenderSize.Width) / 2 - scrollViewer.HorizontalOffset);
            var imageYScale = (int)((BitmapImage.ActualHeight - BitmapImage.RenderSize.Height) / 2 - scrollViewer.VerticalOffset);

            var startControlXPos = Canvas.GetLeft(SelectionBox);
            var startControlYPos = Canvas.GetTop(SelectionBox);

            // The box rectangle is published even when the box is hidden.
            _eventAggregator.PublishOnUIThread(new ImageSelected(
                (int)(startControlXPos - imageXScale),
                (int)(startControlYPos - imageYScale),
                (int)(startControlXPos + SelectionBox.ActualWidth - imageXScale),
                (int)(startControlYPos + SelectionBox.ActualHeight - imageYScale)));

            foreach (var child in DesignerCanvas.Children)
            {
                if (child is UserControl userControl)
                {
                    // Start and end come from the control's canvas position and laid-out size, and
                    // the view model also gets the current scale factor and ribbon zoom.
                    if (userControl.DataContext is IToolboxItem viewModel)
                    {
                        var controlXPos = Canvas.GetLeft(userControl);
                        var controlYPos = Canvas.GetTop(userControl);

                        viewModel.StartControlXPos = (int)controlXPos - imageXScale;
                        viewModel.StartControlYPos = (int)controlYPos - imageYScale;
                        viewModel.EndControlXPos = (int)(controlXPos + userControl.ActualWidth) - imageXScale;
                        viewModel.EndControlYPos = (int)(controlYPos + userControl.ActualHeight) - imageYScale;
                        viewModel.ScaleFactor = ImageEditor.ScaleFactor;
                        viewModel.CompositionZoom = ImageEditor.GetRibbonScaleValue();
                    }
                }
            }
        }

        /// <summary>
        /// Applies the editor template before anything searches it for the ScrollViewer, then takes
        /// the new DataContext as the view model and listens to its property changes.
        /// </summary>
        void ImageEditorUI_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ImageEditor.ApplyTemplate();
            _viewModel = DataContext as DesktopClientMainViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += Vm_PropertyChanged;
            }
        }

        // The editor shows the page the workspace sends (null: nothing), and the workspace's preview once it changes (Crop).
        public void Handle(ImageToViewerMessage message)
        {
            // The message image is converted to a BitmapSource for the editor.
            ImageEditor.Image = (System.Windows.Media.Imaging.BitmapSource)new Converters.BitmapToRadBitmapImageConverter().Convert(message.Image, null, null, null);
        }

        // A document's selected pages are dragged onto the composition (CompositionDrop).
        void ThumbnailsMouseMove(object sender, MouseEventArgs e)
        {
            // Starts only while the left button is held and pages are selected. The payload is a
            // copied list of the selected thumbnails under the CompositionThumbnail format, which
            // CompositionDrop checks for.
            if (e.LeftButton == MouseButtonState.Pressed && _viewModel?.SelectedThumbnails.Count > 0)
            {
                DragDrop.DoDragDrop(Thumbnails, new DataObject(Common.Constants.CompositionThumbnail, _viewModel.SelectedThumbnails.ToList()), DragDropEffects.Copy);
            }
        }

        // A list's selection goes into the view model's selected documents and pages (SelectedDocuments, SelectedThumbnails,
        // SelectedCompositionThumbnails), whose change handlers mark them for the document, page and composition commands.
        void ThumbnailsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The sender picks the list: Documents, then Thumbnails, and any other list maps to
            // SelectedCompositionThumbnails. The cast gives all three branches one type. Removals
            // are applied before additions; without a view model nothing changes.
            var selected = sender == Documents ? _viewModel?.SelectedDocuments
                : sender == Thumbnails ? (System.Collections.IList)_viewModel?.SelectedThumbnails : _viewModel?.SelectedCompositionThumbnails;
            foreach (var item in e.RemovedItems)
            {
                selected?.Remove(item);
            }

            foreach (var item in e.AddedItems)
            {
                selected?.Add(item);
            }
        }

        /// <summary>
        /// Keeps the editor in step with the view model: it shows new preview images, restores a
        /// page's stored zoom and scroll, and switches between editing and read-only mode.
        /// </summary>
        void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var scrollRestored = false;
            if (e.PropertyName == nameof(DesktopClientMainViewModel.PreviewImage))
            {
                Handle(new ImageToViewerMessage(_viewModel.PreviewImage));
            }

            if (e.PropertyName == "CompositionThumbnail")
            {
                // A page without children leaves no toolbox controls on the canvas.
                if (_viewModel.CompositionThumbnail?.Children?.Count == 0)
                {
                    foreach (var control in DesignerCanvas.Children.OfType<UserControl>().ToList())
                    {
                        DesignerCanvas.Children.Remove(control);
                    }
                }

                var controls = _viewModel?.CompositionThumbnail?.Children;
                if (controls != null)
                {
                    // if file changed, set values
                    foreach (var control in _viewModel.CompositionThumbnail.Children)
                    {
                        if (control is UserControl userControl && userControl.DataContext is IToolboxItem viewModel)
                        {
                            // Cleared so that the scroll pass triggered by the restore below does
                            // not move the controls; ScrollTimeoutElapsed sets it again.
                            _canScale = false;

                            // When the stored factor differs from the editor's, the editor is
                            // first set to 0 and then to the stored value. _currentScale is reset
                            // so the next zoom ratio starts from the restored zoom.
                            if (viewModel.ScaleFactor != ImageEditor.ScaleFactor)
                            {
                                ImageEditor.ScaleFactor = 0;
                            }

                            ImageEditor.ScaleFactor = viewModel.ScaleFactor;
                            _currentScale = ImageEditor.GetRibbonScaleValue();

                            var scrollViewer = BitmapImage.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                            if (scrollViewer != null)
                            {
                                // Scrolls back to the offsets saved in the view model;
                                // scrollRestored keeps the reset to top-left below from undoing
                                // this.
                                scrollViewer.ScrollToHorizontalOffset(viewModel.XPositionView);
                                scrollViewer.ScrollToVerticalOffset(viewModel.YPositionView);
                                scrollRestored = true;
                            }
                        }
                    }
                }
            }

            // A UseCompositor change ends here without touching the editor.
            if (e.PropertyName == "UseCompositor")
            {
                return;
            }

            // Only a change of the editing mode or of the selected page updates the editor state.
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != nameof(DesktopClientMainViewModel.IsCompositionEnabled) && e.PropertyName != nameof(DesktopClientMainViewModel.CompositionThumbnail))
            {
                return;
            }

            // A non-null IsCompositionEnabled means edit mode: the editor becomes writable and
            // pannable, its undo history is cleared, and the canvas is rebuilt from the page. Null
            // makes the editor read-only and clears the canvas.
            if (_viewModel.IsCompositionEnabled != null)
            {
                ImageEditor.IsPanningEnabled = true;
                ImageEditor.IsReadOnly = false;
                ImageEditor.History.Clear();
                _viewModel.OnAspectRatioChanged(ImageEditor.GetRibbonScaleValue());

                var scrollViewer = BitmapImage.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                if (scrollViewer != null)
                {
                    if (!scrollRestored)
                    {
                        scrollViewer.ScrollToTop();
                        scrollViewer.ScrollToLeftEnd();
                    }

                    // ScrollChanged is attached here as well because the ScrollViewer may not have
                    // existed when the constructor ran.
                    scrollViewer.ScrollChanged += ScrollChanged;
                }

                RepopulateControls();
            }
            else
            {
                ImageEditor.IsReadOnly = true;
                ImageEditor.IsPanningEnabled = false;
                DeleteControls();
            }
        }

        /// <summary>
        /// Rebuilds the canvas from the composition page: the old controls are removed first, then
        /// the page's children are added.
        /// </summary>
        void RepopulateControls()
        {
            DeleteControls();
            PopulateControls();
        }

        void DeleteControls()
        {
            // Controls are collected before removal because removing from Children while
            // enumerating it would break the loop. Only UserControls are removed, so other canvas
            // children stay.
            var controls = new List<UIElement>();

            if (DesignerCanvas != null && DesignerCanvas.Children.Count > 0)
            {
                foreach (var child in DesignerCanvas.Children)
                {
                    if (child is UserControl userControl)
                    {
                        controls.Add(userControl);
                    }
                }
            }

            foreach (var control in controls)
            {
                DesignerCanvas?.Children.Remove(control);
            }
            controls.Clear();
        }

        /// <summary>
        /// Adds each child of the current composition page to DesignerCanvas; without a page or
        /// children collection nothing is added.
        /// </summary>
        void PopulateControls()
        {
            var children = _viewModel.CompositionThumbnail?.Children;
            if (children is null)
            {
                return;
            }

            foreach (var control in _viewModel.CompositionThumbnail?.Children)
            {
                AddToCanvas(control);
            }
        }

        /// <summary>
        /// A WPF element can have only one parent panel, so callers remove the old canvas controls
        /// before adding elements here.
        /// </summary>
        void AddToCanvas(UIElement element)
        {
            DesignerCanvas.Children.Add(element);
        }
    }
}
