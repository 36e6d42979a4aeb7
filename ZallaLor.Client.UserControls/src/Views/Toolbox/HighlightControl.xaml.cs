using System.Windows.Controls;
using ZallaLor.Client.UserControls.ViewModels.Toolbox;

namespace ZallaLor.Client.UserControls.Views.Toolbox
{
    /// <summary>A highlight item the workspace view places on its designer canvas; its view model is the toolbox item.</summary>
    public partial class HighlightControl : UserControl
    {
        public HighlightControl()
        {
            InitializeComponent();
            DataContext = new HighlightControlViewModel();
        }
    }
}
