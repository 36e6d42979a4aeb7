/*
 * View model for one hot folder setting, raising PropertyChanged so bound controls follow its
 * state. The folder is picked through a Telerik folder dialog that refuses to open drives listed
 * in GroupPolicyDrive.DrivesToFilter. File types are kept in AutoLoadFilter as a
 * semicolon-separated string of patterns such as "*.pdf;*.doc". The IsDoc to IsGif flags are
 * computed from that string and write back through UpdateAutoLoadFilter. Because the flags have no
 * storage of their own, the AutoLoadFilter setter raises a change for each of them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZallaLor.Settings;
using ZallaLor.Client.UserControls.Properties;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class HotFolder : INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed at construction; HotFolderDisplayName starts with the same text but may be changed
        /// afterwards without raising a change.
        /// </summary>
        public string HotFolderName { get; }
        public string HotFolderDisplayName {
            get { return _hotfolderName; }
            set { _hotfolderName = value; }
        }
        private string? _hotfolderName;
        public static SolidColorBrush ThemeColor
        {
            get { return SystemThemeProperties.ThemeColor; }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        private bool _isEnabled;


        /// <summary>
        /// Turning automatic loading off also sets AutoLoadExistingDocuments to true, whose own
        /// notification fires before this one.
        /// </summary>
        public bool AutoLoadFolderEnabled
        {
            get { return _autoLoadFolderEnabled; }
            set
            {
                _autoLoadFolderEnabled = value;
                if (value == false)
                {
                    AutoLoadExistingDocuments = true;
                }

                OnPropertyChanged("AutoLoadFolderEnabled");
            }
        }

        private bool _autoLoadFolderEnabled;
        public ICommand SelectFolderCommand { get; }
        public string HotFolderGuid { get; }

        /// <summary>What happens to the folder's documents on schedule (daily, weekly, monthly; delete or rename
        /// them, move them to DestinationPath, run Scripts); the Input settings page edits and saves these.</summary>
        public bool Daily { get; set; }
        public bool Weekly { get; set; }
        public bool Monthly { get; set; }
        public bool Delete { get; set; }
        public bool Rename { get; set; }
        /// <summary>
        /// These schedule properties, like DestinationPath and Scripts, raise no PropertyChanged,
        /// so a bound view only sees values present when it reads them.
        /// </summary>
        public string DestinationPath { get; set; }
        public string Scripts { get; set; }

        /// <summary>
        /// A new Guid per instance keeps two hot folders with the same name apart.
        /// </summary>
        public HotFolder(string name)
        {
            this.HotFolderName = name;
            this.HotFolderDisplayName = name;
            SelectFolderCommand = new DelegateCommand(SelectFolder);
            var guid = Guid.NewGuid();
            HotFolderGuid = guid.ToString();

        }

        public void SelectFolder(object obj)
        {
            // Cancelling the dialog returns an empty string, which leaves any folder chosen
            // before in place.
            var folder = GetFolder();
            if (!String.IsNullOrEmpty(folder))
            {
                AutoLoadFolder = folder;
            }
        }
        public string GetFolder()
        {
            var folderDialog = new RadOpenFolderDialog();
            folderDialog.Title = Resources.SelectFolder;
            folderDialog.ShowNetworkLocations = true;
            // The dialog opens at the current folder when one is set.
            folderDialog.InitialDirectory = !String.IsNullOrEmpty(AutoLoadFolder) ? AutoLoadFolder : string.Empty;
            folderDialog.ExpandToCurrentDirectory = true;
            // The handler is attached to this dialog instance only, so drive filtering lasts for
            // this one dialog.
            folderDialog.DirectoryRequesting += DialogDirectoryRequesting;
            folderDialog.ShowDialog();
            // DialogResult is a nullable bool; comparing with true treats both null and false as
            // cancel.
            bool result = folderDialog.DialogResult == true;
            if (result == true)
            {
                return folderDialog.FileName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Cancels navigation when the requested directory's Name matches a stored root string such
        /// as "C:\". If PopulateDrivesToFilter has not run, the list is empty and nothing is
        /// blocked.
        /// </summary>
        private static void DialogDirectoryRequesting(object sender, DirectoryRequestingEventArgs e)
        {
            // DrivesToFilter is a public field, so it may have been set to null from outside.
            if (GroupPolicyDrive.DrivesToFilter == null) return;
            e.Cancel = GroupPolicyDrive.DrivesToFilter.Contains(e.Directory.Name);
        }

        public bool AutoLoadExistingDocuments
        {
            get { return _autoLoadExistingDocuments; }
            set
            {
                _autoLoadExistingDocuments = value;
                OnPropertyChanged("AutoLoadExistingDocuments");
            }
        }

        public bool DeleteDocumentFromHotFolderWhenRemoved
        {
            get { return _deleteDocumentFromHotFolderWhenRemoved; }
            set
            {
                _deleteDocumentFromHotFolderWhenRemoved = value;
                OnPropertyChanged("DeleteDocumentFromHotFolderWhenRemoved");
            }
        }

        private bool _autoLoadExistingDocuments;
        private bool _deleteDocumentFromHotFolderWhenRemoved;

        public string AutoLoadFolder
        {
            get { return _autoLoadFolder; }
            set
            {
                _autoLoadFolder = value;
                OnPropertyChanged("AutoLoadFolder");
            }
        }

        /// <summary>
        /// A null value is stored as empty so the Split calls in the flag getters always have a
        /// string to work on.
        /// </summary>
        public string AutoLoadFilter
        {
            get { return _autoLoadFilter; }
            set
            {
                _autoLoadFilter = value ?? string.Empty;
                OnPropertyChanged("AutoLoadFilter");
                OnPropertyChanged("IsDoc");
                OnPropertyChanged("IsDocx");
                OnPropertyChanged("IsXls");
                OnPropertyChanged("IsXlsx");
                OnPropertyChanged("IsPdf");
                OnPropertyChanged("IsPpt");
                OnPropertyChanged("IsJpg");
                OnPropertyChanged("IsJpeg");
                OnPropertyChanged("IsTif");
                OnPropertyChanged("IsTiff");
                OnPropertyChanged("IsBmp");
                OnPropertyChanged("IsGif");
            }
        }

        /// <summary>
        /// Adds or removes one pattern, comparing against a lowercased copy of the filter. Example:
        /// filter "*.pdf" with IsDoc set to true becomes "*.pdf;*.doc"; setting IsPdf to false then
        /// removes "*.pdf" and leaves "*.doc". An empty filter gets no leading semicolon. Adding
        /// appends to the string as written, but removing rebuilds it from the lowercased list, so
        /// other entries become lowercase.
        /// </summary>
        private void UpdateAutoLoadFilter(bool isChecked, string?extension)
        {
            var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (isChecked && !filters.Contains(extension))
            {
                var s = (!String.IsNullOrEmpty(AutoLoadFilter)) ? AutoLoadFilter + @";" : AutoLoadFilter;
                AutoLoadFilter = s + extension;
            }

            if (!isChecked && filters.Contains(extension))
            {
                filters.Remove(extension);
                // Writing through the property raises the change events for the string and for
                // every flag.
                AutoLoadFilter = String.Join(";", filters);
            }
        }

        /// <summary>
        /// Recomputed on each read. Tokens must match exactly, so "*.doc" is not found in "*.docx",
        /// and "*.DOC" counts because the filter is lowercased first.
        /// </summary>
        private bool _isDoc
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.doc");
            }
        }

        public bool IsDoc
        {
            get { return _isDoc; }
            set
            {
                // The AutoLoadFilter setter already notifies IsDoc when the string changes; the
                // next line also fires when nothing changed, such as checking a pattern already
                // present.
                UpdateAutoLoadFilter(value, "*.doc");
                OnPropertyChanged("IsDoc");
            }
        }

        /// <summary>
        /// "*.docx" is its own token; IsDoc and IsDocx are independent.
        /// </summary>
        private bool _isDocx
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.docx");
            }
        }

        public bool IsDocx
        {
            get { return _isDocx; }
            set
            {
                UpdateAutoLoadFilter(value, "*.docx");
                OnPropertyChanged("IsDocx");
            }
        }

        private bool _isXls
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.xls");
            }
        }

        public bool IsXls
        {
            get { return _isXls; }
            set
            {
                UpdateAutoLoadFilter(value, "*.xls");
                OnPropertyChanged("IsXls");
            }
        }

        /// <summary>
        /// Same pattern as the flags above, for "*.xlsx".
        /// </summary>
        private bool _isXlsx
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.xlsx");
            }
        }

        public bool IsXlsx
        {
            get { return _isXlsx; }
            set
            {
                UpdateAutoLoadFilter(value, "*.xlsx");
                OnPropertyChanged("IsXlsx");
            }
        }

        private bool _isPdf
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.pdf");
            }
        }

        /// <summary>
        /// Same pattern as the flags above, for "*.pdf".
        /// </summary>
        public bool IsPdf
        {
            get { return _isPdf; }
            set
            {
                UpdateAutoLoadFilter(value, "*.pdf");
                OnPropertyChanged("IsPdf");
            }
        }

        private bool _isPpt
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.ppt");
            }
        }

        public bool IsPpt
        {
            get { return _isPpt; }
            set
            {
                UpdateAutoLoadFilter(value, "*.ppt");
                OnPropertyChanged("IsPpt");
            }
        }

        private bool _isJpg
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.jpg");
            }
        }

        public bool IsJpg
        {
            get { return _isJpg; }
            set
            {
                UpdateAutoLoadFilter(value, "*.jpg");
                OnPropertyChanged("IsJpg");
            }
        }

        /// <summary>
        /// "*.jpg" and "*.jpeg" are separate tokens, so accepting both spellings needs both flags
        /// set.
        /// </summary>
        private bool _isJpeg
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.jpeg");
            }
        }

        public bool IsJpeg
        {
            get { return _isJpeg; }
            set
            {
                UpdateAutoLoadFilter(value, "*.jpeg");
                OnPropertyChanged("IsJpeg");
            }
        }

        /// <summary>
        /// "*.tif" and "*.tiff" are likewise matched separately.
        /// </summary>
        private bool _isTif
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.tif");
            }
        }

        public bool IsTif
        {
            get { return _isTif; }
            set
            {
                UpdateAutoLoadFilter(value, "*.tif");
                OnPropertyChanged("IsTif");
            }
        }

        private bool _isTiff
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.tiff");
            }
        }

        public bool IsTiff
        {
            get { return _isTiff; }
            set
            {
                UpdateAutoLoadFilter(value, "*.tiff");
                OnPropertyChanged("IsTiff");
            }
        }

        private bool _isBmp
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.bmp");
            }
        }

        /// <summary>
        /// Same pattern as the flags above, for "*.bmp".
        /// </summary>
        public bool IsBmp
        {
            get { return _isBmp; }
            set
            {
                UpdateAutoLoadFilter(value, "*.bmp");
                OnPropertyChanged("IsBmp");
            }
        }

        private bool _isGif
        {
            get
            {
                var filters = AutoLoadFilter.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return filters.Contains("*.gif");
            }
        }

        /// <summary>
        /// Same pattern as the flags above, for "*.gif".
        /// </summary>
        public bool IsGif
        {
            get { return _isGif; }
            set
            {
                UpdateAutoLoadFilter(value, "*.gif");
                OnPropertyChanged("IsGif");
            }
        }

        /// <summary>
        /// Localized captions from the project resources for binding; they are read-only and raise
        /// no change.
        /// </summary>
        public string EnabledCaption
        {
            get { return Resources.EnabledCaption; }
        }

        public string ExistingDocument
        {
            get { return Resources.ExistingDocument; }
        }

        public string DeleteDocument
        {
            get { return Resources.DeleteDocument; }
        }

        public string FolderOrShareCaption
        {
            get { return Resources.FolderOrShareCaption; }
        }

        public string FilterCaption
        {
            get { return Resources.FilterCaption; }
        }

        public string FilterTooltip
        {
            get { return Resources.FilterTooltip; }
        }

        /// <summary>
        /// _autoLoadFolder starts as null, which GetFolder handles through IsNullOrEmpty.
        /// _autoLoadFilter starts empty so the flag getters work before any filter is set.
        /// </summary>
        private string? _autoLoadFolder;
        private string? _autoLoadFilter = string.Empty;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass the property name explicitly; the null-conditional call does nothing when
        /// no one is subscribed.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName]string?propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
