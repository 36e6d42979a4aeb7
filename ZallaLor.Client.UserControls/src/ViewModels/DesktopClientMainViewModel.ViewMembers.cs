using System.Linq;
using System.Windows;
using ZallaLor.Client.Common;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Views.Toolbox;

namespace ZallaLor.Client.UserControls.ViewModels
{
    // What DesktopClientMainView's code-behind reads and calls on its view model, written from the view.
    public partial class DesktopClientMainViewModel
    {
        // A file named at start; the view opens it once its startup timer runs out.
        public static string StartupFilePath { get; set; }

        // The composition page the annotation controls are placed on (their holder is its Children).
        public CompositionThumbnailViewModel CompositionThumbnail => SelectedCompositionThumbnail;

        // Editing mode while a composition page is shown; null leaves the editor read-only.
        public bool? IsCompositionEnabled => CompositionThumbnail != null ? true : null;

        // The tool in use is ActiveToolbox (.CommandStates).
        public ToolboxType SelectedToolboxType
        {
            get => ActiveToolbox;
            set => ActiveToolbox = value;
        }

        public ToolboxType ToolboxType => ActiveToolbox;

        public void AddToolboxItem(ToolboxType type) => SelectedToolboxType = type;

        // The view hands on the scale the image editor shows the page at.
        public void OnAspectRatioChanged(double scale) => PreviewZoomScale = scale;

        // A drop on the preview (.ToolbarAndCamera).
        public void PreviewDrop(DragEventArgs e) => OnPreviewDrop(e);

        public void AddDocument(string path) => Documents.Add(_documentManager.AddDocument(path, FileSource.Open, true, _thumbnailScale));

        // Keyboard shortcuts: the tools as the ribbon buttons pick them; a control added by key is placed by the next drag.
        public bool CanAddControl => CompositionThumbnail != null;
        public bool CanRemoveControl => CompositionThumbnail?.Children.Count > 0;
        public void DecorationTool_KeyDown(object sender) => StampToolbox(sender);
        public void RedactionTool_KeyDown(object sender) => MaskToolbox(sender);
        public void HighlightTool_KeyDown(object sender) => HighlightToolbox(sender);
        public void AnnotationTool_KeyDown(object sender) => AnnotationToolbox(sender);
        public void ResetTool_KeyDown(object sender) => ResetToolbox(sender);
        public void AddInitialsControlFromKey(object sender) => InitialsToolbox(sender);
        public void AddStampControlFromKey(object sender) => StampToolbox(sender);
        public void AddSignatureControlFromKey(object sender) => SignatureToolbox(sender);
        public void AddMaskControlFromKey(object sender) => MaskToolbox(sender);
        public void RemoveInitialsControlFromKey(object sender) => RemoveLastControl<InitialsControl>();
        public void RemoveStampControlFromKey(object sender) => RemoveLastControl<StampControl>();
        public void RemoveSignatureControlFromKey(object sender) => RemoveLastControl<SignatureControl>();
        public void RemoveMaskControlFromKey(object sender) => RemoveLastControl<MaskControl>();

        // The last control of that kind leaves the page; the view rebuilds its canvas from the page's Children.
        private void RemoveLastControl<T>() where T : UIElement
        {
            var control = CompositionThumbnail?.Children.OfType<T>().LastOrDefault();
            if (control == null)
                return;
            CompositionThumbnail.Children.Remove(control);
            NotifyOfPropertyChange(() => CompositionThumbnail);
        }
    }
}
