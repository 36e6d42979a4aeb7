/*
 * Handles page-level editing for the main view model: removing all loaded documents along with
 * their hot-folder files, loading page thumbnails, answering aggregator events, and rotating,
 * flipping, deleting or inserting pages in the composition strip. Composition thumbnails carry a
 * CompositionType. Deleting a page marks it Deleted and keeps it, except splitters and inserted
 * blank pages, which are removed outright. RenumberCompositionThumbnails recomputes display
 * numbers after each change. PerformBulkOperation and RotatePages set _bulkOperation, and while it
 * is set the DeletePageEvent and UndoDeletePageEvent handlers return at once, so a batch refreshes
 * numbering and the toolbox a single time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using NLog;
using ZallaLor.Client.Networking;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Properties;
using Action = System.Action;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        #region Fields

        #endregion



        #region Methods

        /// <summary>
        /// Deletes all the documents
        /// </summary>
        private void DoRemoveDocuments()
        {
            // Paths are gathered before anything is cleared so the matching hot-folder files can
            // still be found and deleted afterwards.
            List<string> removedDocsPath = new List<string>();

            // The flag stays true for the whole removal and is reset in the finally block, even if
            // a document fails to delete.
            IsRemovingDocuments = true;

            try
            {
                // The loop walks a copy of Documents, so the enumeration stays valid if the
                // collection changes while a document is processed.
                foreach (var doc in Documents.ToList())
                {
                    // The path is recorded before the delete attempt, so it reaches
                    // DeleteHotFolderDocuments even if TryDeleteNewDocuments throws for this
                    // document.
                    removedDocsPath.Add(doc.Path);
                    _documentManager.TryDeleteNewDocuments(doc);
                    if (CompositionThumbnails != null)
                    {
                        //must copy all documents because Documents.Remove will change current collection
                        var docThumbViewModels = CompositionThumbnails.Where(t => t.Document == doc).ToList();

                        //removes the thumbs with the same document
                        CompositionThumbnails.RemoveRange(docThumbViewModels);
                    }
                }
            }
            finally
            {
                //clear all the documents from the document list
                ClearDocuments();
                // The cleanup runs in finally, so the list, toolbox, numbering and selection are
                // reset even when the loop stops on an exception.
                UpdateMainCompositionToolbox();
                RenumberCompositionThumbnails();
                //clear the document which is displayed
                SelectedDocument = null;
                // After an exception only the paths collected so far are passed on, so documents
                // the loop never reached keep their hot-folder files.
                DeleteHotFolderDocuments(removedDocsPath);

                IsRemovingDocuments = false;
                // No documents remain at this point, so the thumbnail area is hidden.
                ThumbnailsVisibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Deletes the documents from hotfolders
        /// </summary>
        private void DeleteHotFolderDocuments(IEnumerable<string> documentsPath)
        {
            // Without input settings or a hot-folder list there is nothing to match, so the method
            // returns without deleting anything.
            if (_inputSettings?.HotFolders is null)
            {
                return;
            }

            foreach (HotFolderBase hotFolder in _inputSettings.HotFolders)
            {
                // Files are deleted only for folders that are enabled and have
                // DeleteDocumentFromHotFolderWhenRemoved set.
                if (hotFolder.IsEnabled && hotFolder.DeleteDocumentFromHotFolderWhenRemoved && documentsPath != null)
                {
                    // Regex.Escape makes the folder path match as literal text, so the test is a
                    // case-sensitive "contains" check and not a prefix check; for example, folder
                    // C:\In matches C:\In\scan.pdf.
                    foreach (var path in documentsPath.Where(path => Regex.IsMatch(path, Regex.Escape(hotFolder.AutoLoadFolder))))
                    {
                        try
                        {
                            File.Delete(path);
                        }
                        catch (Exception ex)
                        {
                            // A file that cannot be deleted is only logged as a warning, and the
                            // remaining paths and folders are still processed.
                            Logger.Warn(ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Numbers visible pages from 1 upward. Deleted pages and splitters show 0, and each
        /// splitter restarts the count; for example, page, page, Deleted, page, Splitter, page
        /// become 1, 2, 0, 3, 0, 1.
        /// </summary>
        private void RenumberCompositionThumbnails()
        {
            if (CompositionThumbnails is null || !CompositionThumbnails.Any())
            {
                return;
            }

            int pageNumber = 1;
            foreach (var thumbnail in CompositionThumbnails)
            {
                switch (thumbnail.CompositionType)
                {
                    case CompositionType.Deleted:
                    {
                        thumbnail.DisplayPageNumber = 0;
                        break;
                    }
                    case CompositionType.Splitter:
                    {
                        thumbnail.DisplayPageNumber = 0;
                        pageNumber = 1; 
                        break;
                    }
                    default:
                    {
                        thumbnail.DisplayPageNumber = pageNumber++; //set right number and increment it
                        break;
                    }
                }
            }
        }

        /// <inheritdoc/>
        public void Handle(SignatureAddedEvent message)
        {
            // A newly added signature changes what the toolbox offers, so the toolbox is built
            // again.
            InitializeToolbox();
        }

        /// <summary>
        /// Will be executed when user wants to reset the layout to default.
        /// </summary>
        /// <param name="message">Event arguments describing the event which occured.</param>
        public void Handle(ResetScreenLayoutEvent message)
        {
            // The layout is reset from the file at the path GetLayoutPath returns.
            OnResetScreenLayout(GetLayoutPath());
        }

        /// <summary>
        /// Loads the thumbnails for the specified page.
        /// </summary>
        /// <param name="document">
        /// The document that has to be used in the operation. This parameter is specified when a document has to be loaded.
        /// </param>
        /// <param name="originalDocumentPageNumber">The original number of page in the input document. This is only used if a document gets specified</param>
        /// <param name="displayPageNumber">The page number which has to be displayed in the thumbnail</param>
        private async Task LoadPage(Document document, int originalDocumentPageNumber, int displayPageNumber)
        {
            // The opened page is held outside the try block so that finally can clean it up even
            // if building the thumbnails fails.
            HighQualityPages remove = null;
            try
            {
                remove = await document.OpenPageFromPdfAsync(originalDocumentPageNumber, false);

                // Adds one ThumbnailViewModel for each image the page yields. All of them share
                // the same page numbers and a size of InitialSize scaled by _thumbnailScale.
                foreach (var image in remove.Thumbnails)
                {
                    Thumbnails.Add(new ThumbnailViewModel(document, originalDocumentPageNumber, ThumbnailViewModel.InitialSize * _thumbnailScale, _eventAggregator)
                    {
                        DisplayPageNumber = displayPageNumber,
                        ThumbnailPath = image,
                        OriginalDocumentPageNumber = originalDocumentPageNumber
                    });
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller's await completes normally,
                // possibly with fewer thumbnails added.
                Logger.Error(ex.Message);
            }
            finally
            {
                if (remove != null)
                {
                    // Clean is awaited only when opening succeeded, because remove stays null if
                    // OpenPageFromPdfAsync throws.
                    await remove.Clean(document);
                }
            }
        }

        /// <summary>
        /// Loads the thumbnails for the specified edited page.
        /// </summary>
        private async Task LoadEditedPage(CompositionThumbnailViewModel thumbnail)
        {
            //load page
            try
            {
                //create temp file
                string tempPath = _documentManager.CreateTempFileName(FileType.Tiff);

                //Save image with thumbnail to tiff file
                using (thumbnail.Image)
                {
                    // The save runs on the thread pool, and the using block disposes the
                    // thumbnail's image once the save finishes. The null-conditional call skips
                    // saving when there is no image.
                    await Task.Run(() => thumbnail.Image?.Save(tempPath, ImageFormat.Tiff));
                }

                //add tiff file to documents
                if (this.Documents.Any(x => x.Path == tempPath) == false)
                {
                    // A Document is created for the temporary TIFF only when no loaded document
                    // already has that path, which avoids duplicate entries.
                    Document document = new Document(tempPath, _eventAggregator, _thumbnailScale);
                    this.Documents.Add(document);
                }
            }
            catch (FormatException fEx)
            {
                // Format errors log their stack trace and all other errors log their message.
                // Neither is rethrown.
                Logger.Error(fEx.StackTrace);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Changes the busy state of application.
        /// </summary>
        /// <param name="message">Busy state.</param>
        public void Handle(ScanStateChangedEvent message)
        {
            // The application counts as busy for every scan state except Stopped.
            this.IsBusy = message.State != ScanStateChangedEvent.ScanState.Stopped;
        }

        /// <summary>
        /// Deletes the page.
        /// </summary>
        /// <param name="message">The event data.</param>
        public void Handle(DeletePageEvent message)
        {
            // During a bulk operation the batch does its own renumbering and toolbox refresh, so
            // the per-page handling is skipped.
            if (_bulkOperation)
            {
                return;
            }

            // Only splitters and inserted blank pages leave the collection here. Other page types
            // remain so their deletion can be undone.
            if (message.ViewModel.CompositionType == CompositionType.Splitter || message.ViewModel.CompositionType == CompositionType.InsertedBlankPage)
            {
                CompositionThumbnails.Remove(message.ViewModel);
            }

            // Deleting a page changes which page commands apply, so their availability is raised
            // again before the selection box and numbering are refreshed.
            NotifyOfPropertyChange(() => CanUndoDeletePages);
            NotifyOfPropertyChange(() => CanDeletePages);
            NotifyOfPropertyChange(() => CanRotatePagesCcw);
            NotifyOfPropertyChange(() => CanRotatePagesCw);
            NotifyOfPropertyChange(() => CanFlipPages);

            RefreshSelectionBox();
            RenumberCompositionThumbnails();
        }

        /// <summary>
        /// Composition thumbnails report their display number, which is 0 for deleted pages and
        /// splitters. Any other thumbnail reports its PageNumber.
        /// </summary>
        private static int GetDisplayPageNumber(ThumbnailViewModelBase viewModel)
        {
            if (viewModel is CompositionThumbnailViewModel compositionViewModel)
            {
                return compositionViewModel.DisplayPageNumber;
            }

            return viewModel.PageNumber;
        }

        /// <summary>
        /// Undoes delete of the page.
        /// </summary>
        /// <param name="message">The event data.</param>
        public void Handle(UndoDeletePageEvent message)
        {
            // Mirrors the DeletePageEvent handler. It is skipped during bulk operations and
            // otherwise refreshes command availability, the selection box and the numbering.
            if (_bulkOperation)
            {
                return;
            }

            NotifyOfPropertyChange(() => CanUndoDeletePages);
            NotifyOfPropertyChange(() => CanDeletePages);
            NotifyOfPropertyChange(() => CanRotatePagesCcw);
            NotifyOfPropertyChange(() => CanRotatePagesCw);
            NotifyOfPropertyChange(() => CanFlipPages);

            RefreshSelectionBox();
            RenumberCompositionThumbnails();
        }

        /// <summary>
        /// Executes the composition command or toggles the composition property with the name given in the event.
        /// </summary>
        /// <param name="message">The event data.</param>
        public void Handle(EditCompositionEvent message)
        {
            var contextViewModelType = GetType();

            // Looks for a public instance method whose name matches the event text ignoring case.
            // If several overloads share the name, GetMethod throws AmbiguousMatchException.
            var targetMethod = contextViewModelType.GetMethod(message.FunctionName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);

            if (targetMethod == null)
            {
                // With no matching method, the name is treated as a bool property and toggled.
                // This lookup is case-sensitive, so if no property has exactly that name,
                // targetProperty is null and GetValue throws.
                var targetProperty = contextViewModelType.GetProperty(message.FunctionName);
                var s = (bool)targetProperty.GetValue(this);
                targetProperty.SetValue(this, !s);
                return;
            }

            // Reached only when a method matched. The switch compares the exact name and sends the
            // screen-size names to their handlers with a null argument.
            switch (message.FunctionName)
            {
                case nameof(IsScreenExpanded):
                    OnScreenExpanded(null);
                    break;
                case nameof(IsScreenHalfExpanded):
                    OnScreenHalfExpanded(null);
                    break;
                case nameof(IsScreenFullExpanded):
                    OnScreenFullExpanded(null);
                    break;
                case nameof(IsScreen200PercentExpanded):
                    OnScreen200PercentExpanded(null);
                    break;
                case nameof(IsScreenCollapsed):
                    OnScreenCollapsed(null);
                    break;
                default:
                    // Every parameter receives null, which reflection turns into the default value
                    // for value types. For example, RotatePages(int, bool) would run as
                    // RotatePages(0, false) and set the selected pages' rotation to 0.
                    targetMethod.Invoke(this, new object[targetMethod.GetParameters().Length]);
                    break;
            }
        }

        /// <summary>
        /// Updates the composition commands. This method is also used to reset the states of commands when a thumbnail gets selected
        /// </summary>
        private void UpdateMainCompositionToolbox()
        {
            // Publishes the current command states and image-processing toggles as one event on
            // the UI thread, then raises the view model's own composition notifications.
            _eventAggregator.PublishOnUIThread(new UpdateCompositionToolboxEvent(CanSaveCompositionDocument, CanSaveComposition, CanInsertSplitterPage, CanInsertBlankPage, CanDeleteBlankPages, CanRotatePagesCw, CanRotatePagesCcw, CanFlipPages, CanDeletePages, CanUndoDeletePages, CanClearComposition, CanCrop, IsBinarization, IsOrientation, IsDeskew, IsDenoise, IsSmoothing, IsInvertText, IsDotRemoval, IsLineRemoval));
            NotifyCanComposition();
        }

        /// <summary>
        /// Performs the specified operation as one transaction because performance is higher
        /// </summary>
        /// <param name="operation"></param>
        private void PerformBulkOperation(Action operation)
        {
            // The flag is cleared in finally so that an exception inside the operation cannot
            // leave the page event handlers muted.
            _bulkOperation = true;
            try
            {
                operation();
            }
            finally
            {
                _bulkOperation = false;
            }
        }

        /// <summary>
        /// Deletes the selected pages.
        /// </summary>
        public void DeletePages()
        {
            PerformBulkOperation(() =>
                                 {
                                     // A copied list is needed because removing splitters changes
                                     // CompositionThumbnails. Other selected pages are only marked
                                     // Deleted, so they can be restored later.
                                     foreach (var viewModel in CompositionThumbnails.Where(t => t.IsSelected).ToList())
                                     {
                                         if (viewModel.CompositionType == CompositionType.Splitter)
                                         {
                                             CompositionThumbnails.Remove(viewModel);
                                         }
                                         else
                                         {
                                             viewModel.CompositionType = CompositionType.Deleted;
                                         }
                                     }

                                     // Numbering and toolbox are refreshed once, after the whole
                                     // selection has been processed.
                                     RenumberCompositionThumbnails();
                                     UpdateMainCompositionToolbox();
                                 });
        }

        /// <summary>
        /// Undoes the deleting of selected pages.
        /// </summary>
        public async void UndoDeletePages()
        {
            // Only thumbnails that are both selected and currently Deleted are restored. The list
            // is copied before UndoDelete runs on each one.
            foreach (var thumb in CompositionThumbnails.Where(t => t.IsSelected && t.CompositionType == CompositionType.Deleted).ToList())
            {
                thumb.UndoDelete();
            }

            RenumberCompositionThumbnails();
            UpdateMainCompositionToolbox();
        }

        /// <summary>
        /// Rotates the pages.
        /// </summary>
        /// <param name="angle">The angle.</param>
        public void RotatePages(int angle, bool cumulative)
        {
            // The abort flag is cleared before starting, and _bulkOperation is set directly rather
            // than through PerformBulkOperation, together with the progress indicator.
            _abortComposition = false;
            _bulkOperation = true;
            IsInProgress = true;
            try
            {
                // Deleted pages are never rotated, even when they are selected.
                var pages = CompositionThumbnails.Where(p => p.CompositionType != CompositionType.Deleted).Where(t => t.IsSelected).ToList();
                int total = pages.Count;
                int cnt = 1;
                foreach (var thumbnail in pages)
                {
                    // For example, with three selected pages the messages show 1, 2 and 3 of 3.
                    // Thumbnails without a document are counted but not rotated.
                    ProgressMessage = string.Format(Resources.CurrentItemOfTotalProcessed, cnt++, total);

                    if (thumbnail.Document != null)
                    {
                        if (cumulative)
                        {
                            // Cumulative mode adds the angle without normalising it, so two
                            // clockwise turns from 0 give 180 and a further two give 360.
                            thumbnail.Rotation += angle;
                        }
                        else
                        {
                            thumbnail.Rotation = angle;
                        }

                        // Once _abortComposition is true, the loop stops after the page just
                        // rotated and later pages keep their rotation.
                        if (_abortComposition)
                        {
                            break;
                        }
                    }
                }

                UpdateMainCompositionToolbox();
            }
            finally
            {
                IsInProgress = false;
                _bulkOperation = false;

                // ThumbnailWidth is raised in finally, so it is announced even when the rotation
                // loop throws.
                NotifyOfPropertyChange(() => ThumbnailWidth);
            }
        }

        /// <summary>
        /// Rotates the pages Ccw.
        /// </summary>
        public void RotatePagesCcw()
        {
            // Selected pages turn 90 degrees counter-clockwise. The preview bitmap is rotated in
            // place by 270 degrees, and since its reference does not change, PreviewImage is
            // notified explicitly.
            RotatePages(-90, true);
            PreviewImageRotation = PreviewImageRotation - 90;
            var img = PreviewImage;
            if (img != null)
            {
                img.RotateFlip(RotateFlipType.Rotate270FlipNone);
            }
            NotifyOfPropertyChange(() => PreviewImage);
        }

        /// <summary>
        /// Rotates the pages cw.
        /// </summary>
        public void RotatePagesCw()
        {
            // Clockwise counterpart of RotatePagesCcw, rotating the pages by +90 and the preview
            // bitmap in place by 90 degrees.
            RotatePages(90, true);
            PreviewImageRotation = PreviewImageRotation + 90;
            var img = PreviewImage;
            if (img != null)
            {
                img.RotateFlip(RotateFlipType.Rotate90FlipNone);
            }
            NotifyOfPropertyChange(() => PreviewImage);
        }

        /// <summary>
        /// Flip the pages.
        /// </summary>
        public void FlipPages()
        {
            // Toggles between upright and upside down. At preview rotation 0 the angle is 180, at
            // any other value it is 0, and the selected pages get that absolute rotation.
            int angle = (PreviewImageRotation == 0) ? 180 : 0;
            RotatePages(angle, false);
            // The preview is turned before PreviewImageRotation is updated, because
            // RotateFlipPreviewImage compares the new angle with the old rotation.
            RotateFlipPreviewImage(angle, false, null);
            PreviewImageRotation = angle;
        }

        /// <summary>
        /// Rotate and flip preview image.
        /// </summary>
        public void RotateFlipPreviewImage(int angle, bool cumulative, Bitmap image = null)
        {
            // In cumulative mode only the bitmap passed in is turned, by the given angle.
            // Multiples of 90 between -270 and 270 are handled, and 0 or any other value leaves it
            // unchanged.
            if (cumulative)
            {
                //cumulative mode
                switch (angle)
                {
                    case -270:
                    case 90:
                    {
                        if (image != null)
                        {
                            //rotate image
                            image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        }

                        return;
                    }

                    case -180:
                    case 180:
                    {
                        if (image != null)
                        {
                            //rotate image
                            image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        }

                        return;
                    }

                    case -90:
                    case 270:
                    {
                        if (image != null)
                        {
                            //rotate image
                            image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        }

                        return;
                    }
                }

                return;
            }

            //Standard single page mode
            //If we selecting same angle - do not change
            if (angle == PreviewImageRotation || PreviewImage == null)
            {
                return;
            }
            // C# keeps the sign in %, so -90 % 360 is -90 and 450 % 360 is 90. Rotations that are
            // not multiples of 90 match no case and leave the image as it is.
            switch (PreviewImageRotation % 360)
            {
                case -270:
                case 90:
                {
                    // From 90 degrees, returning to 0 needs a 270 turn and going to 180 needs
                    // another 90; other target angles change nothing.
                    if (angle == 0)
                    {
                        //rotate image
                        PreviewImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        NotifyOfPropertyChange(() => PreviewImage);
                    }
                    else if (angle == 180)
                    {
                        //rotate image
                        PreviewImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        NotifyOfPropertyChange(() => PreviewImage);
                    }

                    return;
                }
                // From ±180, the preview is turned a further 180 degrees for whatever angle was
                // requested.
                case -180:
                case 180:
                {
                    //rotate image
                    PreviewImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    NotifyOfPropertyChange(() => PreviewImage);

                    return;
                }
                case -90:
                case 270:
                {
                    // From 270 degrees, returning to 0 needs a 90 turn and going to 180 needs a
                    // 270 turn.
                    if (angle == 0)
                    {
                        //rotate image
                        PreviewImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        NotifyOfPropertyChange(() => PreviewImage);
                    }
                    else if (angle == 180)
                    {
                        //rotate image
                        PreviewImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        NotifyOfPropertyChange(() => PreviewImage);
                    }

                    return;
                }
                // From 0 the requested angle already differs, so the image is turned upside down.
                case 0:
                {
                    //rotate image
                    PreviewImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    NotifyOfPropertyChange(() => PreviewImage);

                    return;
                }
            }
        }

        /// <summary>
        /// Inserts the blank page.
        /// </summary>
        public void InsertBlankPage()
        {
            PerformBulkOperation(() =>
            {
                // The selection is copied first, so enumeration stays valid if new blank-page
                // thumbnails are added to the collection while looping.
                foreach (var viewModel in CompositionThumbnails.Where(t => t.IsSelected).ToList())
                {
                    CreateCompositionThumbnailViewModel(viewModel, CompositionType.InsertedBlankPage);
                }
                // The view is refreshed before renumbering so that it reflects the inserted
                // thumbnails.
                CompositionThumbnailsView.Refresh();
                RenumberCompositionThumbnails();
                UpdateMainCompositionToolbox();
            });
        }

        #endregion
    }
}
