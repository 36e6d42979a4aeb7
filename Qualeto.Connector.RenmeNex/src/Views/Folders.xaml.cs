/*
 * Code-behind for a dialog that lets the user pick a folder from a RenmeNex connection. It hands
 * the connection, starting folder and folder source to a FoldersViewModel used as the data
 * context. Folders start loading once the window has loaded, tree selections are mirrored into the
 * view model, and the view model is disposed when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Qualeto.Connector.RenmeNex.Helpers;
using Qualeto.Connector.RenmeNex.ViewModels;

namespace Qualeto.Connector.RenmeNex.Views
{
    public partial class Folders
    {
        private readonly FoldersViewModel _viewModel;

        public Folders(Window owner, IConnection connection, string currentFolder, FolderSource folderSource)
        {
            InitializeComponent();
            Owner = owner;
            // Raises the busy indicator above its sibling elements in the panel, so it covers
            // them.
            Panel.SetZIndex(BusyIndicator, 1);
            _viewModel = new FoldersViewModel(owner, connection, currentFolder, folderSource);
            DataContext = _viewModel;
        }

        public FolderSource FolderSource
        {
            get => _viewModel.FolderSource;
        }

        public string Folder
        {
            // Drops the first five characters, the length of "Home" plus one, so a path of
            // "Home/Reports" yields "Reports". Returns null when nothing is selected; a path
            // shorter than five characters throws.
            get => _viewModel.SelectedFolder?.Path.Remove(0, "Home".Length + 1);
        }

        private void BtnSelectClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            // While a load is running, this cancels the load and keeps the dialog open. Only an
            // idle dialog closes with a false result.
            if (_viewModel.IsBusy)
            {
                _viewModel.Cancel();
                return;
            }
            DialogResult = false;
        }

        private async void WindowLoadedAsync(object sender, RoutedEventArgs e)
        {
            await _viewModel.GetFoldersAsync();
        }

        private void FolderSelected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A selected item that is not a UserFolder clears the selection, which makes Folder
            // null.
            _viewModel.SelectedFolder = e.NewValue as Models.UserFolder;
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            _viewModel?.Dispose();
        }
    }
}
