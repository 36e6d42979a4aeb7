using System.Windows.Controls;

namespace ZallaLor.Client.UserControls.Views.Toolbox
{
    using ZallaLor.Client.UserControls.ViewModels.Toolbox;

    public partial class StampControl : UserControl
    {
        public StampControl()
        {
            this.InitializeComponent();
            
            // Every stamp control shares the single StampControlViewModel instance, so settings changed
            // in one show in all.
            this.DataContext = StampControlViewModel.Instance;
        }
    }
}
