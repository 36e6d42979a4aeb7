using System;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.ViewModels
{
    // Members the pieces call and none holds, written from their callers.
    public partial class DesktopClientMainViewModel
    {
        // The scan saves its pages, lists them and hands them to the upload (.ExportScanPreview).
        private Task ScanAsync(string scanProfile) => StartScan(scanProfile);

        // The manager adds the picked files to the repository, whose events list them here.
        private async Task OpenFileAsync()
        {
            await _documentManager.OpenDocumentAsync(_inputSettings.LastFileOpenLocation, _thumbnailScale);
        }

        // The window the dialogs belong to.
        private static Window Owner => Application.Current?.MainWindow;

        // Connected once the server has answered with its information (set just before ClientConnected is raised).
        private bool IsConnected => _webService?.ServerInformation != null;

        // The captions .CaptionsAndGuards shows, read from the resources.
        private static readonly string _StampCaption = Properties.Resources.Stamp;
        private static readonly string _ComparePreviewCaption = Properties.Resources.Compare;
        private static readonly string _ComparePreviewDescriptionCaption = Properties.Resources.ComparePreviewDescriptionCaption;
        private static readonly string _CannotConnectToLicenseServer = Properties.Resources.CannotConnectToLicenseServer;
        private static readonly string _LoginFailedLicense = Properties.Resources.LoginFailedLicense;
        private static readonly string _ConnectingToLicenseServer = Properties.Resources.ConnectingToLicenseServer;
        private static readonly string _RetryCompositionCaption = Properties.Resources.RetryCompositionCaption;
        private static readonly string _RetryCompositionTooltip = Properties.Resources.RetryCompositionTooltip;
        private static readonly string _RevertCompositionCaption = Properties.Resources.RevertCompositionCaption;
        private static readonly string _RevertCompositionTooltip = Properties.Resources.RevertCompositionTooltip;
        private static readonly string _RemoveCompositionTooltip = Properties.Resources.RemoveCompositionTooltip;
        private static readonly string _PreviousCompositionCaption = Properties.Resources.PreviousCompositionCaption;

        // The guards the command Can-methods of .CaptionsAndGuards ask: each reports the view model's Can property of its name.
        private static class RemoveDocumentsGuard { public static bool Check(DesktopClientMainViewModel vm) => vm.CanRemoveDocuments; }
        private static class ClearDocumentsGuard { public static bool Check(DesktopClientMainViewModel vm) => vm.CanClearDocuments; }
        private static class DeletePagesGuard { public static bool Check(DesktopClientMainViewModel vm) => vm.CanDeletePages; }
        private static class UndoDeletePagesGuard { public static bool Check(DesktopClientMainViewModel vm) => vm.CanUndoDeletePages; }
        private static class ClearCompositionGuard { public static bool Check(DesktopClientMainViewModel vm) => vm.CanClearComposition; }
        private static class InsertSplitterGuard { public static bool Check(DesktopClientMainViewModel vm) => vm.CanInsertSplitterPage; }
        private static class InsertBlankPageGuard { public static bool Check(DesktopClientMainViewModel vm) => vm.CanInsertBlankPage; }
        private static class RotateCwGuard { public static bool Check(DesktopClientMainViewModel vm) => vm.CanRotatePagesCw; }
        private static class RotateCcwGuard { public static bool Check(DesktopClientMainViewModel vm) => vm.CanRotatePagesCcw; }
        private static class FlipGuard { public static bool Check(DesktopClientMainViewModel vm) => vm.CanFlipPages; }
    }
}
