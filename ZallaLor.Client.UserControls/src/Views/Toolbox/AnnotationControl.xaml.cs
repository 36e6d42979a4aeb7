using System.Windows.Controls;
using ZallaLor.Client.UserControls.ViewModels.Toolbox;

namespace ZallaLor.Client.UserControls.Views.Toolbox
{
    /// <summary>An annotation item the workspace view places on its designer canvas; its view model is the toolbox item.</summary>
    public partial class AnnotationControl : UserControl
    {
        /// <summary>Row height of the annotation text at zoom 1; the workspace view scales it with the zoom.</summary>
        public const int RowHeightUnScaled = 14;

        public AnnotationControl()
        {
            InitializeComponent();
            DataContext = new AnnotationControlViewModel();
        }
    }
}
