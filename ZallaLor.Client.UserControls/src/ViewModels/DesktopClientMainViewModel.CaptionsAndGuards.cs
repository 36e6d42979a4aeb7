/*
 * Part of the main desktop view model: exposes read-only caption and message strings, the
 * predicates that decide whether each command may run, and handlers that react to collection
 * changes and upload completion. Each predicate passes the view model to a guard's Check, so
 * enablement rules live in the guard types. The change handlers forward to
 * SelectedThumbnailsOnCollectionChanged, and the refresh helpers pull progress and thumbnails from
 * the uploading list.
 */
using Caliburn.Micro;
using Braravik.Engine.Standard;
using NLog;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        #region readonly

        /// <summary>
        /// Static, so one instance is shared by every view model; with an initial and maximum count
        /// of 1 it admits one holder at a time.
        /// </summary>
        private static readonly SemaphoreSlim Semaphore = new(1, 1);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion readonly

        #region const properties

        public string StampCaption
        {
            get { return _StampCaption; }
        }

        public string ComparePreviewDescriptionCaption
        {
            get { return _ComparePreviewDescriptionCaption; }
        }

        public string ComparePreviewCaption
        {
            // String interpolation turns a null field into an empty string, so this caption never
            // returns null.
            get { return $"{_ComparePreviewCaption}"; }
        }

        public static string CannotConnectToLicenseServer
        {
            get { return _CannotConnectToLicenseServer; }
        }

        public static string LoginFailedLicense
        {
            get { return _LoginFailedLicense; }
        }

        public static string ConnectingToLicenseServer
        {
            get { return _ConnectingToLicenseServer; }
        }

        public static string RetryCompositionCaption
        {
            get { return _RetryCompositionCaption; }
        }

        public static string RetryCompositionTooltip
        {
            get { return _RetryCompositionTooltip; }
        }

        public static string RevertCompositionCaption
        {
            get { return _RevertCompositionCaption; }
        }

        public static string RevertCompositionTooltip
        {
            get { return _RevertCompositionTooltip; }
        }

        public static string RemoveCompositionTooltip
        {
            get { return _RemoveCompositionTooltip; }
        }

        public static string PreviousCompositionCaption
        {
            get { return _PreviousCompositionCaption; }
        }

        /// <summary>
        /// Public static field, so all instances read and write the same Configure object.
        /// </summary>
        public static Configure _configure = new();

        #endregion const properties

        #region commands

        /// <summary>
        /// The command's enabled state is whatever the guard's Check returns for this view model.
        /// </summary>
        private bool CanScanPage(object o) => RemoveDocumentsGuard.Check(this);

        private bool CanStopScan(object o) => ClearDocumentsGuard.Check(this);

        private bool CanRetryComposition(object o) => DeletePagesGuard.Check(this);

        private bool CanRevertComposition(object o) => UndoDeletePagesGuard.Check(this);

        private bool CanRemoveComposition(object o) => ClearCompositionGuard.Check(this);

        private bool CanSendToServer(object o) => InsertSplitterGuard.Check(this);

        private bool CanDeletePage(object o) => InsertBlankPageGuard.Check(this);

        private bool CanUndoDeletePage(object o) => RotateCwGuard.Check(this);

        private bool CanPreviousComposition(object o) => RotateCcwGuard.Check(this);

        private bool CanRetryUpload(object o) => FlipGuard.Check(this);

        #endregion commands

        #region commands - event handling

        private void OnDocumentsChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // The false flag marks a change to the documents collection.
            SelectedThumbnailsOnCollectionChanged(e, false);
        }

        private void OnCompositionThumbnailsChanged(object sender,
            NotifyCollectionChangedEventArgs e) =>
            SelectedThumbnailsOnCollectionChanged(e, true);

        /// <summary>
        /// The task is not inspected, so UploadFinished runs however the upload task ended.
        /// </summary>
        private void OnUploadCompleted(Task t)
        {
            UploadFinished();
        }

        private void RefreshUploadState()
        {
            // Progress is recomputed from the uploading list each call.
            Progress = _compositionThumbnailsUploading.CompositionThumbnailsList.GetProgressState();
        }

        private void RefreshThumbnails()
        {
            // The uploading list's entries are added to CompositionThumbnails, which is not
            // cleared here first.
            CompositionThumbnails.AddRange(_compositionThumbnailsUploading.CompositionThumbnailsList);
        }

        #endregion commands - event handling
    }
}
