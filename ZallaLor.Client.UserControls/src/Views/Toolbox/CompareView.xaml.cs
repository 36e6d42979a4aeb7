/*
 * Code-behind for the compare window that builds its content and makes the application's main
 * window its owner, which ties the window to it.
 */
using Telerik.Windows.Controls;
using ZallaLor.Client.UserControls.ViewModels;

namespace ZallaLor.Client.UserControls.Views.Toolbox
{
    /// <summary>
    /// Interaction logic for CompareView.xaml
    /// </summary>
    public partial class CompareView
    {
        public CompareView()
        {
            InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;
        }
    }
}
