using System.Windows;
using ZallaLor.Client.UserControls.ViewModels.Connectors.Connections;

namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// Builds an ODBC connection string (data source, user name, password) for a connection-string property of the
    /// connection editor (OdbcConnectionStringBuilderViewModel); OK writes it back to the property.
    /// </summary>
    public partial class OdbcConnectionStringBuilderView : Window
    {
        private readonly OdbcConnectionStringBuilderViewModel _viewModel;

        public OdbcConnectionStringBuilderView(IConnectionString connectionString)
        {
            InitializeComponent();
            DataContext = _viewModel = new OdbcConnectionStringBuilderViewModel(connectionString);
        }

        /// <summary>
        /// The data sources are listed and the property's own data source, user name and password are selected.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.ReloadDataSourcesCommand.Execute(null);
            PasswordInput.Password = _viewModel.Password ?? string.Empty;
        }

        private void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = PasswordInput.Password;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = _viewModel.Save();
        }
    }
}
