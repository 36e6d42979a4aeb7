/*
 * Code-behind that builds the shell view from its XAML markup.
 */
namespace ZallaLor.Client.Desktop.Views
{
    public partial class ShellView
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
