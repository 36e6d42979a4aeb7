/*
 * Holds one profile's settings for a WPF settings page and exposes them for binding, along with
 * localized captions read from the resources. Most setters store the value and raise
 * PropertyChanged through OnPropertyChanged, but ProfileDisplayName and the layout and recording
 * auto-properties do not. SelectFolderCommand runs GetFolder. GetFolder opens a Telerik folder
 * dialog that hides directories listed by GroupPolicyDrive and, on OK, assigns the chosen path to
 * CompositionDefaultFolder so its binding updates. ResetUiCommand shows a message box naming the
 * layout file.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using ZallaLor.Client.UserControls.Common;
using ZallaLor.Client.Ui.Common.ViewModels;
using Languages = ZallaLor.Client.UserControls.Properties.Resources;

using Telerik.Windows.Controls;

namespace ZallaLor.Client.UserControls.Helpers
{
    public sealed class QualetoProfile : INotifyPropertyChanged
    {
        private readonly ICommand _selectFolderCommand;
        private readonly ICommand _resetUiCommand;

        private string _profileName;
        private string _profileDisplayName;
        private string _compositionDefaultFolder;
        private int _defaultThumbnailSize;
        private bool _loadDocumentsIntoComposition;
        private string _layoutFileName;

        public ICommand SelectFolderCommand
        {
            get { return _selectFolderCommand; }
        }

        public ICommand ResetUiCommand
        {
            get { return _resetUiCommand; }
        }

        public QualetoProfile()
        {
            // Both commands are built once here, and their methods ignore the command parameter.
            _selectFolderCommand = new RelayCommand(SelectFolder);
            _resetUiCommand = new RelayCommand(ResetUi);
        }

        public string ProfileName
        {
            get { return _profileName; }
            set
            {
                _profileName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This property is static and raises no change notification. Each read builds a new brush
        /// from QualetoTheme.GetColor(), so a binding shows a theme change only when it reads the
        /// property again.
        /// </summary>
        public static SolidColorBrush ThemeColor => new SolidColorBrush(QualetoTheme.GetColor());

        public string ProfileDisplayName
        {
            get { return _profileDisplayName; }
            // This setter raises no PropertyChanged, so a value set after binding is not pushed to
            // the view.
            set
            {
                _profileDisplayName = value;
            }
        }

        public string CompositionDefaultFolder
        {
            get { return _compositionDefaultFolder; }
            set
            {
                _compositionDefaultFolder = value;
                OnPropertyChanged();
            }
        }

        public int DefaultThumbnailSize
        {
            get { return _defaultThumbnailSize; }
            set
            {
                _defaultThumbnailSize = value;
                OnPropertyChanged();
            }
        }

        public bool LoadDocumentsIntoComposition
        {
            get { return _loadDocumentsIntoComposition; }
            set
            {
                _loadDocumentsIntoComposition = value;
                OnPropertyChanged();
            }
        }

        public string LayoutFileName
        {
            get { return _layoutFileName; }
            set
            {
                _layoutFileName = value;
                OnPropertyChanged();
            }
        }

        // The layout and recording options the profiles settings page keeps per profile.
        public bool WhenLoadLayout { get; set; }
        /// <summary>
        /// As auto-properties these raise no PropertyChanged.
        /// </summary>
        public bool WhenSaveLayout { get; set; }
        public string AudioVideoFolder { get; set; }
        public string AudioVideoIndexes { get; set; }

        /// <summary>
        /// A read-only mirror of LoadDocumentsIntoComposition, and its own change is not notified.
        /// </summary>
        public bool IsLoadInCompositionEnabled => LoadDocumentsIntoComposition == true;

        public void ResetUi(object obj)
        {
            // Any exception from formatting the title or showing the message box is swallowed, so
            // the command never throws to its caller.
            try
            {
                SafeExecuter.ShowMessageBox(LayoutFileName, string.Format(Languages.DefaultUiPerProfileTitle, LayoutFileName), Application.Current.MainWindow, null);
            }
            catch
            {
            }
        }

        public void SelectFolder(object obj)
        {
            GetFolder();
        }

        /// <summary>
        /// GetFolder can be called directly as well as through SelectFolderCommand, and it blocks
        /// until the dialog closes.
        /// </summary>
        public void GetFolder()
        {
            var dialog = new Telerik.Windows.Controls.RadOpenFolderDialog();
            dialog.Owner = UserControlHelper.GetParentWindow();
            dialog.ExpandToCurrentDirectory = true;
            // The dialog opens at the current default folder. Multiselect is on, but only FileName
            // is read back below.
            dialog.InitialDirectory = CompositionDefaultFolder;
            dialog.Multiselect = true;
            Telerik.Windows.Controls.RadOpenFolderDialog folder1 = dialog;
            // The handler is attached before ShowDialog so restricted directories are filtered
            // while the modal dialog lists them.
            folder1.DirectoryRequesting += DialogDirectoryRequesting;
            folder1.ShowDialog();
            bool? nullable = folder1.DialogResult;

            // Only an explicit OK takes the chosen path. Cancel, closing the dialog, or a null
            // result keeps the default folder as it was.
            CompositionDefaultFolder = nullable.GetValueOrDefault() == true & nullable.HasValue ? folder1.FileName : CompositionDefaultFolder;
        }

        public string DefaultCompositionLocation { get { return Languages.DefaultCompositionLocation; } }
        public string FolderOrShareCaption => Languages.FolderOrShareCaption;
        public string DefaultThumbnailSizeCaption => Languages.DefaultThumbnailSizeCaption;
        public string SmallThumbnails { get { return Languages.SmallThumbnails; } }
        public string MediumThumbnails { get { return Languages.MediumThumbnails; } }
        public string LargeThumbnails { get { return Languages.LargeThumbnails; } }
        public string XLargeThumbnails { get { return Languages.XLargeThumbnails; } }
        public string LoadDocumentsIntoCompositionCaption => Languages.LoadDocumentsIntoCompositionCaption;
        public string ResetUiCaption => Languages.ResetUi;

        private static void DialogDirectoryRequesting(object sender, Telerik.Windows.Controls.FileDialogs.DirectoryRequestingEventArgs e)
        {
            // With no filter list, every directory is allowed.
            if (GroupPolicyDrive.DrivesToFilter == null)
                return;

            var currLocation = e.DirectoryInfo.FullName;
            var restrictedLocations = GroupPolicyDrive.DrivesToFilter;

            // The full path is upper-cased before the lookup, so d:\ is looked up as D:\, and a
            // hit cancels that directory.
            e.Cancel = restrictedLocations.Contains(currLocation.ToUpper());
        }
        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
