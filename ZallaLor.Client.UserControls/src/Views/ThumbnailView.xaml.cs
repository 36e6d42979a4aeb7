/*
 * Code-behind that only builds the thumbnail view's XAML-defined content.
 */
using System.Windows;

namespace ZallaLor.Client.UserControls.Views
{
    public partial class ThumbnailView
    {
        public ThumbnailView()
        {
            InitializeComponent();
        }
    }
}
