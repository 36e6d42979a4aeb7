/*
 * Code-behind that only builds the status bar view's XAML-defined content.
 */
using System.Windows;

namespace ZallaLor.Client.UserControls.Views
{
    public partial class StatusbarView
    {
        public StatusbarView()
        {
            InitializeComponent();
        }
    }
}
