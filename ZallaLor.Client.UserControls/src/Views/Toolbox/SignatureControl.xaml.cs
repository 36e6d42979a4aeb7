using System.Windows.Controls;
using ZallaLor.Client.UserControls.ViewModels.Toolbox;

namespace ZallaLor.Client.UserControls.Views.Toolbox
{
    /// <summary>A signature item the workspace view places on its designer canvas; its view model is the toolbox item.</summary>
    public partial class SignatureControl : UserControl
    {
        public SignatureControl()
        {
            InitializeComponent();
            DataContext = new SignatureControlViewModel();
        }
    }
}
