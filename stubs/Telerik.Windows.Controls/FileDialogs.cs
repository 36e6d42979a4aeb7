// Stand-in for Telerik UI for WPF's file dialogs: RadOpenFileDialog, RadOpenFolderDialog and
// RadSaveFileDialog wrap the WPF (files; owned by the Owner's window when it has one, else unowned) and
// WinForms (folders) dialogs. DirectoryRequesting is raised for the start folder (a handler may cancel it or
// put another folder in its place) and for the folder of the chosen path (cancelling it refuses the choice).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;

namespace Telerik.Windows.Controls.FileDialogs
{
    public class DirectoryRequestingEventArgs : EventArgs
    {
        public DirectoryRequestingEventArgs(DirectoryInfo directory)
        {
            DirectoryInfo = directory;
        }

        public bool Cancel { get; set; }

        public DirectoryInfo DirectoryInfo { get; set; }

        public DirectoryInfo Directory => DirectoryInfo;

        public string Path => DirectoryInfo?.FullName;

        /// <summary>Whether the folder may be chosen (false cancels it, as Cancel does).</summary>
        public bool Available { get => !Cancel; set => Cancel = !value; }
    }

    public interface IFileExtensionFilterable
    {
        string Filter { get; set; }

        int FilterIndex { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    public abstract class DialogWindowBase : Control
    {
        // A window, or an element (a user control) whose window owns the dialog.
        public ContentControl Owner { get; set; }

        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public bool RestoreDirectory { get; set; }

        public bool ExpandToCurrentDirectory { get; set; }

        public bool ShowNetworkLocations { get; set; }

        public bool AllowNavigationToNetworkLocations { get; set; }

        public bool ShowHiddenItems { get; set; }

        public bool IsFileExtensionHidden { get; set; }

        public bool? DialogResult { get; protected set; }

        public string FileName { get; set; }

        public IEnumerable<string> FileNames { get; protected set; } = new string[0];

        public event EventHandler<DirectoryRequestingEventArgs> DirectoryRequesting;

        public bool? ShowDialog()
        {
            var start = RequestDirectory(InitialDirectory);
            var chosen = Show(start?.FullName);
            if (chosen != null && chosen.Length > 0 && chosen.All(path => RequestDirectory(Path.GetDirectoryName(path) ?? path) != null))
            {
                FileNames = chosen;
                FileName = chosen[0];
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }

            return DialogResult;
        }

        // Shows the system dialog from the start folder; null when cancelled.
        protected abstract string[] Show(string initialDirectory);

        private DirectoryInfo RequestDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            var args = new DirectoryRequestingEventArgs(new DirectoryInfo(path));
            DirectoryRequesting?.Invoke(this, args);
            return args.Cancel ? null : args.DirectoryInfo;
        }
    }

    public abstract class FileDialogBase : DialogWindowBase, IFileExtensionFilterable
    {
        public string Filter { get; set; }

        public int FilterIndex { get; set; } = 1;

        public string DefaultExt { get; set; }

        // Zero-based, as the dialog reports the filter the user picked.
        public int SelectedFilterIndex { get; protected set; }

        protected string[] Show(Microsoft.Win32.FileDialog dialog, string initialDirectory)
        {
            dialog.Title = Title ?? dialog.Title;
            dialog.Filter = Filter ?? string.Empty;
            dialog.FilterIndex = FilterIndex;
            dialog.DefaultExt = DefaultExt ?? string.Empty;
            dialog.FileName = FileName ?? string.Empty;
            dialog.InitialDirectory = initialDirectory ?? string.Empty;
            dialog.RestoreDirectory = RestoreDirectory;
            var owner = Owner == null ? null : Window.GetWindow(Owner);
            if ((owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner)) != true)
            {
                return null;
            }

            SelectedFilterIndex = dialog.FilterIndex - 1;
            return dialog.FileNames;
        }
    }

    public class RadOpenFileDialog : FileDialogBase
    {
        public bool MultipleSelection { get; set; }

        protected override string[] Show(string initialDirectory)
        {
            return Show(new Microsoft.Win32.OpenFileDialog { Multiselect = MultipleSelection }, initialDirectory);
        }
    }

    public class RadSaveFileDialog : FileDialogBase
    {
        protected override string[] Show(string initialDirectory)
        {
            return Show(new Microsoft.Win32.SaveFileDialog(), initialDirectory);
        }
    }

    public class RadOpenFolderDialog : DialogWindowBase
    {
        public bool Multiselect { get; set; }

        public string Filter { get; set; }

        protected override string[] Show(string initialDirectory)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = Title ?? string.Empty,
                SelectedPath = initialDirectory ?? string.Empty,
                ShowNewFolderButton = true
            })
            {
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? new[] { dialog.SelectedPath } : null;
            }
        }
    }
}
