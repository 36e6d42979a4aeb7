/*
 * Code-behind that only loads the composition thumbnail layout from XAML.
 */
namespace ZallaLor.Client.UserControls.Views
{
    public partial class CompositionThumbnailView
    {
        public CompositionThumbnailView()
        {
            InitializeComponent();
        }
    }
}
