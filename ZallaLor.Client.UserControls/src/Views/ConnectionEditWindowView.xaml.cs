using System.Windows;
using System.Windows.Controls;
using ZallaLor.Client.UserControls.ViewModels.Connectors.Connections;

namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// The connection editor: the connection's state, name and description and one editor per property its
    /// connector defines (ConnectionEditWindowViewModel). Save closes it only when the view model saved.
    /// </summary>
    public partial class ConnectionEditWindowView : Window
    {
        public ConnectionEditWindowView()
        {
            InitializeComponent();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is ConnectionEditWindowViewModel viewModel && viewModel.Save())
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// An ODBC connection string is built from the data sources the machine holds.
        /// </summary>
        private void OdbcBuilder_Click(object sender, RoutedEventArgs e)
        {
            var property = (ConnectionPropertyViewModel)((FrameworkElement)sender).DataContext;
            if (new OdbcConnectionStringBuilderView(property) { Owner = this }.ShowDialog() == true)
            {
                property.OnPropertyChanged(nameof(ConnectionPropertyViewModel.ConnectionString));
            }
        }

        private void CredentialPassword_Loaded(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            box.Password = (box.DataContext as ConnectionPropertyViewModel)?.NetworkCredential?.Password ?? string.Empty;
        }

        private void CredentialPassword_Changed(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            var credential = (box.DataContext as ConnectionPropertyViewModel)?.NetworkCredential;
            if (credential != null)
            {
                credential.Password = box.Password;
            }
        }
    }
}
