/*
 * Code-behind that only builds the status bar tab view's XAML-defined content.
 */
using System.Windows;

namespace ZallaLor.Client.UserControls.Views.Statusbar
{
    public partial class StatusbarTabView
    {
        public StatusbarTabView()
        {
            InitializeComponent();
        }
    }
}
