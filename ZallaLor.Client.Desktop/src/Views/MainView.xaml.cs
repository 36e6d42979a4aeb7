/*
 * Code-behind that builds the main view from its XAML markup.
 */
namespace ZallaLor.Client.Desktop.Views
{
    public partial class MainView
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
