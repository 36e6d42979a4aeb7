/*
 * Runs the main view model's save, export and upload work as IAsyncStateMachine structs. Each
 * MoveNext runs until it meets an awaiter that is not yet complete. It then stores a state number
 * and that awaiter in its own fields, registers itself with its builder and returns, and carries
 * on from that state on the next call. The two document loops turn each Document into one output
 * file through a new DocumentProcessor, built either from marked thumbnail bitmaps or from the
 * source image, and choose the save call by SaveFormat. The composition machines fill a context or
 * closure, run its save or upload method on the thread pool, and surround that work with busy
 * events, dialogs or application icon changes. State -1 means running, -2 finished, and 0 to 3
 * name the await a machine is waiting at.
 */
namespace ZallaLor.Client.UserControls.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Threading.Tasks;
    using Caliburn.Micro;
    using Braravik.Engine.Standard;
    using Braravik.Engine.Standard.Models;
    using ZallaLor.Client.Settings;
    using ZallaLor.Client.Settings.Enums;
    using ZallaLor.Client.UserControls.Events;
    using ZallaLor.Client.UserControls.Helpers;
    using ZallaLor.Client.UserControls.Interfaces;
    using ZallaLor.Client.UserControls.Properties;
    using ZallaLor.Ui.Common.Types;

    public partial class DesktopClientMainViewModel
    {
        private partial struct ExportDocumentsState : IAsyncStateMachine
        {
            /// <summary>
            /// Exports each document in the list to its own file and publishes busy events around
            /// the whole run. A call with State other than 0 starts from the first document. A call
            /// with State 0 resumes inside the thumbnail loop of the same document once a bitmap
            /// read has finished. An exception in the loop stops the remaining documents. It is
            /// logged and shown but not passed on, so the returned task still completes normally.
            /// </summary>
            void IAsyncStateMachine.MoveNext()
            {
                // Receives the OCR output that SavePdf, SaveQualeto and SaveAnnotatedTif hand back
                // through their out parameter.
                OcrResult[] ocrResults = default;
                // Local copy of State that the finally blocks test. It is 0 only on the path that
                // returns to wait for a bitmap, so nothing is disposed or ended while the machine
                // is suspended.
                int currentState = this.State;
                DesktopClientMainViewModel owner = this.Owner;
                try
                {
                    try
                    {
                        try
                        {
                            // Only a fresh start resets the counter and opens the document
                            // enumerator. On resume both are already in fields from the earlier
                            // call.
                            if (currentState != 0)
                            {
                                this.pageCounter = 0;
                                this.documentEnumerator = this.documents.GetEnumerator();
                            }

                            try
                            {
                                // resuming makes the outer and inner while conditions be skipped
                                // once. A resumed call therefore re-enters the same document and
                                // thumbnail instead of advancing either enumerator.
                                bool resuming = currentState == 0;
                                while (resuming || this.documentEnumerator.MoveNext())
                                {
                                    string filePath = null;
                                    // Starts as true so that a resumed pass, which skips the block
                                    // below, still goes into the thumbnail loop, the only place in
                                    // this loop that can suspend.
                                    bool useThumbnails = true;
                                    if (!resuming)
                                    {
                                        this.currentDocument = this.documentEnumerator.Current;
                                        filePath = this.currentDocument.FileHashString;
                                        this.currentFileName = Path.GetFileName(filePath);
                                        // The first document keeps the path it was given, and
                                        // later ones get a name built from a format resource with
                                        // the base name, the counter and the extension. Each
                                        // rename starts from the value the previous document left
                                        // in outPutFile, not from the path first passed in.
                                        if (this.pageCounter != 0)
                                        {
                                            string directory = Path.GetDirectoryName(this.outPutFile);
                                            string name = Path.GetFileNameWithoutExtension(this.outPutFile);
                                            string extension = Path.GetExtension(this.outPutFile);
                                            // GetDirectoryName gives null for a root path. In that
                                            // case the path stays unchanged for this document.
                                            if (directory != null)
                                            {
                                                this.outPutFile = Path.Combine(directory, string.Format(StringResources.GetString(38257), name, this.pageCounter, extension));
                                            }
                                        }

                                        // For PDF_X the busy message names only the source file.
                                        // The other formats also name the output file after a line
                                        // break.
                                        owner._eventAggregator.PublishOnUIThread(new BusyStartedEvent(true, this.saveFormat == SaveFormat.PDF_X ? string.Format(Resources.DesktopClientMainViewModel_Save_Qualeto_task_for_file_0_started, this.currentFileName) : string.Format(Resources.DesktopClientMainViewModel_Save_Composition_task_for_file_0_1_started, this.currentFileName, Environment.NewLine, Path.GetFileName(this.outPutFile))));
                                        // A new processor for each document, so pages of one
                                        // document never go into another's output. It is disposed
                                        // once the save has run.
                                        this.documentProcessor = new DocumentProcessor();
                                        this.documentProcessor.Config = DesktopClientMainViewModel._configure;
                                        // Thumbnails are used only when a template is selected,
                                        // requires an operator and has a HardSideMargin above 0. A
                                        // margin of 0, for example, falls back to AddImage with
                                        // the source path. The owner's selection is read again for
                                        // every document, so a change during the run affects the
                                        // documents still to come.
                                        useThumbnails = owner.SelectedQualetoTemplate != null && owner.SelectedQualetoTemplate.RequireOperator && owner.SelectedQualetoTemplate.HardSideMargin > 0;
                                        if (useThumbnails)
                                        {
                                            // Kept in a field because the loop may suspend between
                                            // thumbnails, and the enumerator's position must
                                            // outlive that return.
                                            this.thumbnailEnumerator = this.currentDocument.Thumbnails.GetEnumerator();
                                        }
                                    }

                                    if (useThumbnails)
                                    {
                                        try
                                        {
                                            while (resuming || this.thumbnailEnumerator.MoveNext())
                                            {
                                                TaskAwaiter<Bitmap> imageTask;
                                                if (resuming)
                                                {
                                                    // Resume path: take back the awaiter saved before
                                                    // suspending, clear the field, and mark the machine
                                                    // as running (-1) again before reading the result.
                                                    imageTask = this.bitmapAwaiter;
                                                    this.bitmapAwaiter = default(TaskAwaiter<Bitmap>);
                                                    currentState = -1;
                                                    this.State = -1;
                                                    resuming = false;
                                                }
                                                else
                                                {
                                                    ThumbnailViewModel thumbnail = this.thumbnailEnumerator.Current;
                                                    // If the read has already finished, its result is
                                                    // used at once without suspending.
                                                    imageTask = ImageManipulatingHelper.ReadImageForSaving(this.currentDocument.FileHashString, thumbnail, true).GetAwaiter();
                                                    if (!imageTask.IsCompleted)
                                                    {
                                                        // Suspend: record state 0 and the awaiter, ask the
                                                        // builder to call MoveNext again when the read
                                                        // finishes, and return. The finally blocks then see
                                                        // currentState 0 and leave the enumerators and the
                                                        // busy state alone.
                                                        currentState = 0;
                                                        this.State = 0;
                                                        this.bitmapAwaiter = imageTask;
                                                        this.Builder.AwaitUnsafeOnCompleted(ref imageTask, ref this);
                                                        return;
                                                    }
                                                }

                                                Bitmap markedPage;
                                                // The bitmap from the read is disposed when the
                                                // using block ends. Only the red-cross copy made
                                                // from it with the template's HardSideMargin is
                                                // kept.
                                                using (Bitmap page = imageTask.GetResult())
                                                {
                                                    markedPage = ImageManipulatingHelper.RedCrossBitmap(page, owner.SelectedQualetoTemplate.HardSideMargin);
                                                }

                                                // The marked copy goes to the processor and is
                                                // disposed as soon as AddPage returns.
                                                this.documentProcessor.AddPage(markedPage, false);
                                                if (markedPage != null)
                                                {
                                                    markedPage.Dispose();
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            // The thumbnail enumerator is disposed only when the
                                            // loop is left for good, whether it ended or threw,
                                            // and not when the method returns to await.
                                            if (currentState < 0 && this.thumbnailEnumerator != null)
                                            {
                                                this.thumbnailEnumerator.Dispose();
                                            }
                                        }

                                        this.thumbnailEnumerator = null;
                                    }
                                    else
                                    {
                                        // Without thumbnails the source file itself is added,
                                        // using the document's FileHashString taken above.
                                        this.documentProcessor.AddImage(filePath, string.Empty, false);
                                    }

                                    // A SaveFormat with no case below leaves saved false. That is
                                    // reported as a failure and the output path is deleted.
                                    bool saved = false;
                                    switch (this.saveFormat)
                                    {
                                        case SaveFormat.PDF:
                                            saved = this.documentProcessor.SavePdf(this.outPutFile, out ocrResults, true, "", false);
                                            break;
                                        case SaveFormat.PDF_X:
                                            // PDF_X goes through SavePdfA with an embedded integer
                                            // setting and produces no OCR results.
                                            saved = this.documentProcessor.SavePdfA(this.outPutFile, "", false, EmbeddedData.GetInt(59));
                                            break;
                                        case SaveFormat.QUALETO:
                                            saved = this.documentProcessor.SaveQualeto(this.outPutFile, out ocrResults, null);
                                            break;
                                        case SaveFormat.ANNOTATED_TIF:
                                            saved = this.documentProcessor.SaveAnnotatedTif(this.outPutFile, out ocrResults, "");
                                            break;
                                    }

                                    if (saved)
                                    {
                                        owner._dialogCoordinator.ShowMessageAsync(owner, Resources.DesktopClientMainViewModel_Save_Document_successful, Resources.DesktopClientMainViewModel_Uploading_Title);
                                    }
                                    else
                                    {
                                        owner._dialogCoordinator.ShowMessageAsync(owner, string.Format(Resources.DesktopClientMainViewModel_Save_Document_0_failed, this.currentFileName), Resources.DesktopClientMainViewModel_Uploading_Title);
                                        // On failure, any output already written at this path is
                                        // removed.
                                        if (File.Exists(this.outPutFile))
                                        {
                                            File.Delete(this.outPutFile);
                                        }
                                    }

                                    // Per-document cleanup: dispose the processor and clear the
                                    // per-document fields, so nothing from this document is held
                                    // while the next one runs.
                                    if (this.documentProcessor != null)
                                    {
                                        this.documentProcessor.Dispose();
                                    }

                                    // Counts finished documents, and the next output name uses
                                    // this value. The third document, for example, gets counter 2
                                    // in its name.
                                    this.pageCounter++;
                                    this.currentFileName = null;
                                    this.documentProcessor = null;
                                    this.currentDocument = null;
                                }
                            }
                            finally
                            {
                                // The document enumerator follows the same rule as the thumbnail
                                // one: it is disposed only when the method is really leaving.
                                if (currentState < 0)
                                {
                                    this.documentEnumerator.Dispose();
                                }
                            }

                            this.documentEnumerator = default(List<Document>.Enumerator);
                        }
                        catch (Exception error)
                        {
                            // Errors from opening, reading, marking or saving end the whole run at
                            // this point. They are logged and shown in a dialog, and the task is
                            // not faulted.
                            DesktopClientMainViewModel.Logger.Error(error.Message);
                            owner._dialogCoordinator.ShowMessageAsync(owner, error.Message, Resources.DesktopClientMainViewModel_Uploading_Title);
                        }
                    }
                    finally
                    {
                        // BusyEndedEvent is published once the export has finished or failed, but
                        // not on the suspend path, so the busy state stays up across awaits.
                        if (currentState < 0)
                        {
                            owner._eventAggregator.PublishOnUIThread(new BusyEndedEvent(false));
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Only an exception that escapes the handlers above, such as one from
                    // publishing BusyEndedEvent, faults the returned task. -2 marks the machine as
                    // finished.
                    this.State = -2;
                    this.Builder.SetException(exception);
                    return;
                }

                this.State = -2;
                this.Builder.SetResult();
            }

            /// <summary>
            /// Passes the call to the builder so it can hold on to the boxed copy of this struct
            /// that later MoveNext calls run on.
            /// </summary>
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Runs the same per-document save loop as ExportDocumentsState, with three differences. It
        /// takes the template from its own field and has no owner. It publishes no busy events. It
        /// reports each outcome with a blocking System.Windows.MessageBox instead of the dialog
        /// coordinator.
        /// </summary>
        private struct ProcessSaveFileInBackgroundState : IAsyncStateMachine
        {
            /// <summary>
            /// Any value other than 0 on entry starts from the first document. 0 means the machine
            /// is waiting on a bitmap read, and -2 means it has finished.
            /// </summary>
            public int state;

            public AsyncTaskMethodBuilder builder;

            /// <summary>
            /// Walked in order, and each document becomes one output file.
            /// </summary>
            public List<Document> documents;

            /// <summary>
            /// Used as given for the first document and rewritten for each later one.
            /// </summary>
            public string outPutFile;

            /// <summary>
            /// Decides between thumbnail pages and the plain source image. Its HardSideMargin also
            /// sets the margin passed to RedCrossBitmap.
            /// </summary>
            public QualetoTemplateBase SelectedQualetoTemplate;

            public SaveFormat saveFormat;

            /// <summary>
            /// Counts documents already saved, not pages. The output name for the next document
            /// uses it.
            /// </summary>
            private int pageCounter;

            /// <summary>
            /// A struct enumerator kept in a field so its position survives a suspension.
            /// </summary>
            private List<Document>.Enumerator documentEnumerator;

            private Document currentDocument;

            private string currentFileName;

            /// <summary>
            /// Created fresh for each document and disposed and cleared at the end of that
            /// document.
            /// </summary>
            private DocumentProcessor documentProcessor;

            private IEnumerator<ThumbnailViewModel> thumbnailEnumerator;

            /// <summary>
            /// Holds the pending bitmap read between the return that suspends and the call that
            /// resumes.
            /// </summary>
            private TaskAwaiter<Bitmap> bitmapAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                OcrResult[] ocrResults = default;
                int currentState = this.state;
                try
                {
                    try
                    {
                        // As in the export loop, only a fresh start resets the counter and opens
                        // the enumerator.
                        if (currentState != 0)
                        {
                            this.pageCounter = 0;
                            this.documentEnumerator = this.documents.GetEnumerator();
                        }

                        try
                        {
                            bool resuming = currentState == 0;
                            while (resuming || this.documentEnumerator.MoveNext())
                            {
                                string filePath = null;
                                bool useThumbnails = true;
                                if (!resuming)
                                {
                                    this.currentDocument = this.documentEnumerator.Current;
                                    filePath = this.currentDocument.FileHashString;
                                    this.currentFileName = Path.GetFileName(filePath);
                                    if (this.pageCounter != 0)
                                    {
                                        string directory = Path.GetDirectoryName(this.outPutFile);
                                        string name = Path.GetFileNameWithoutExtension(this.outPutFile);
                                        string extension = Path.GetExtension(this.outPutFile);
                                        if (directory != null)
                                        {
                                            // Builds the later names from a different format
                                            // resource than the export loop, with the same name,
                                            // counter and extension arguments.
                                            this.outPutFile = Path.Combine(directory, string.Format(StringResources.GetString(38282), name, this.pageCounter, extension));
                                        }
                                    }

                                    this.documentProcessor = new DocumentProcessor();
                                    this.documentProcessor.Config = DesktopClientMainViewModel._configure;
                                    // Reads this struct's own template field, not a view model
                                    // property, so the choice cannot change partway through the
                                    // run.
                                    useThumbnails = this.SelectedQualetoTemplate != null && this.SelectedQualetoTemplate.RequireOperator && this.SelectedQualetoTemplate.HardSideMargin > 0;
                                    if (useThumbnails)
                                    {
                                        this.thumbnailEnumerator = this.currentDocument.Thumbnails.GetEnumerator();
                                    }
                                }

                                if (useThumbnails)
                                {
                                    try
                                    {
                                        while (resuming || this.thumbnailEnumerator.MoveNext())
                                        {
                                            TaskAwaiter<Bitmap> imageTask;
                                            if (resuming)
                                            {
                                                imageTask = this.bitmapAwaiter;
                                                this.bitmapAwaiter = default(TaskAwaiter<Bitmap>);
                                                // Resume after a bitmap read: restore the awaiter,
                                                // clear it and mark the machine as running again.
                                                currentState = -1;
                                                this.state = -1;
                                                resuming = false;
                                            }
                                            else
                                            {
                                                ThumbnailViewModel thumbnail = this.thumbnailEnumerator.Current;
                                                imageTask = ImageManipulatingHelper.ReadImageForSaving(this.currentDocument.FileHashString, thumbnail, true).GetAwaiter();
                                                if (!imageTask.IsCompleted)
                                                {
                                                    // Suspends at state 0. The finally blocks below skip
                                                    // disposal because currentState is not negative.
                                                    currentState = 0;
                                                    this.state = 0;
                                                    this.bitmapAwaiter = imageTask;
                                                    this.builder.AwaitUnsafeOnCompleted(ref imageTask, ref this);
                                                    return;
                                                }
                                            }

                                            Bitmap markedPage;
                                            using (Bitmap page = imageTask.GetResult())
                                            {
                                                markedPage = ImageManipulatingHelper.RedCrossBitmap(page, this.SelectedQualetoTemplate.HardSideMargin);
                                            }

                                            this.documentProcessor.AddPage(markedPage, false);
                                            if (markedPage != null)
                                            {
                                                markedPage.Dispose();
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        // The thumbnail enumerator is disposed only on a real exit
                                        // from its loop.
                                        if (currentState < 0 && this.thumbnailEnumerator != null)
                                        {
                                            this.thumbnailEnumerator.Dispose();
                                        }
                                    }

                                    this.thumbnailEnumerator = null;
                                }
                                else
                                {
                                    this.documentProcessor.AddImage(filePath, string.Empty, false);
                                }

                                bool saved = false;
                                switch (this.saveFormat)
                                {
                                    case SaveFormat.PDF:
                                        saved = this.documentProcessor.SavePdf(this.outPutFile, out ocrResults, true, "", false);
                                        break;
                                    case SaveFormat.PDF_X:
                                        saved = this.documentProcessor.SavePdfA(this.outPutFile, "", false, EmbeddedData.GetInt(59));
                                        break;
                                    case SaveFormat.QUALETO:
                                        saved = this.documentProcessor.SaveQualeto(this.outPutFile, out ocrResults, null);
                                        break;
                                    case SaveFormat.ANNOTATED_TIF:
                                        saved = this.documentProcessor.SaveAnnotatedTif(this.outPutFile, out ocrResults, "");
                                        break;
                                }

                                if (saved)
                                {
                                    // The success text joins a resource prefix with the file name
                                    // before formatting. MessageBox.Show returns only after the
                                    // user closes the box, so with several documents the loop
                                    // stops at each message.
                                    System.Windows.MessageBox.Show(string.Format(Resources.DesktopClientMainViewModel_Save_Qualeto_document_0_successful, string.Concat(StringResources.GetString(38303), this.currentFileName)), Resources.DesktopClientMainViewModel_Uploading_Title);
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show(string.Format(Resources.DesktopClientMainViewModel_Save_Document_0_failed, this.currentFileName), Resources.DesktopClientMainViewModel_Uploading_Title);
                                    // A failed save removes whatever was written to the output
                                    // path.
                                    if (File.Exists(this.outPutFile))
                                    {
                                        File.Delete(this.outPutFile);
                                    }
                                }

                                if (this.documentProcessor != null)
                                {
                                    this.documentProcessor.Dispose();
                                }

                                this.pageCounter++;
                                this.currentFileName = null;
                                this.documentProcessor = null;
                                this.currentDocument = null;
                            }
                        }
                        finally
                        {
                            // Disposes the document enumerator only when the method is leaving
                            // rather than suspending.
                            if (currentState < 0)
                            {
                                this.documentEnumerator.Dispose();
                            }
                        }

                        this.documentEnumerator = default(List<Document>.Enumerator);
                    }
                    catch (Exception error)
                    {
                        // Any error ends the remaining documents, is logged and shown in a modal
                        // box, and leaves the task to complete normally.
                        DesktopClientMainViewModel.Logger.Error(error.Message);
                        System.Windows.MessageBox.Show(error.Message, Resources.DesktopClientMainViewModel_Uploading_Title);
                    }
                }
                catch (Exception exception)
                {
                    // Only exceptions from the handler above fault the returned task.
                    this.state = -2;
                    this.builder.SetException(exception);
                    return;
                }

                this.state = -2;
                this.builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Completes within one MoveNext call with no await. It replaces the uploading list with a
        /// new empty one and raises the change notification for CompositionUploadingInBackground,
        /// so bindings read the property again.
        /// </summary>
        private struct RemoveCompositionStateMachine : IAsyncStateMachine
        {
            public int state;

            public AsyncTaskMethodBuilder builder;

            public DesktopClientMainViewModel owner;

            void IAsyncStateMachine.MoveNext()
            {
                DesktopClientMainViewModel current = this.owner;
                try
                {
                    // Assigns a new list rather than clearing the old one, so any code still
                    // holding the old list keeps its items.
                    current._compositionThumbnailsUploading = new List<CompositionThumbnailViewModel>();
                    current.NotifyOfPropertyChange(() => current.CompositionUploadingInBackground);
                }
                catch (Exception exception)
                {
                    // Only a throw from the assignment or the notification faults the task.
                    this.state = -2;
                    this.builder.SetException(exception);
                    return;
                }

                this.state = -2;
                this.builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Starts a background upload of the items in _compositionThumbnailsUploading and completes
        /// without waiting for that upload.
        /// </summary>
        private struct ProgressStateMachine : IAsyncStateMachine
        {
            public int state;

            public AsyncTaskMethodBuilder builder;

            public DesktopClientMainViewModel owner;

            void IAsyncStateMachine.MoveNext()
            {
                DesktopClientMainViewModel current = this.owner;
                try
                {
                    // The closure carries the owner and the fetched file names into
                    // UploadDocumentsAsync, which runs on the thread pool.
                    CompositionUploadClosure closure = new CompositionUploadClosure();
                    closure.Owner = this.owner;
                    // Upload state is switched off and the items are marked as running before the
                    // file names are fetched, and the upload is started last.
                    current.SetUploadState(false);
                    DesktopClientMainViewModel.StartRunningState(current._compositionThumbnailsUploading, true);
                    // ScanState is set from an embedded integer cast to ProgressState.
                    current.ScanState = (ProgressState)EmbeddedData.GetInt(4);
                    // Passes true, the composition file names and dates of the uploading items,
                    // their count and the current ClientState.
                    closure.fileNames = current.FetchSelectedFileNames(true, GetCompositionFileNames(current._compositionThumbnailsUploading), GetCompositionDates(current._compositionThumbnailsUploading), current._compositionThumbnailsUploading.Count, current.ClientState);
                    // The task from Task.Run is not kept, so this machine's task completes as soon
                    // as the upload is queued. Exceptions from UploadDocumentsAsync do not reach
                    // it.
                    Task.Run(new Func<Task>(closure.UploadDocumentsAsync));
                }
                catch (Exception exception)
                {
                    this.state = -2;
                    this.builder.SetException(exception);
                    return;
                }

                this.state = -2;
                this.builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Shows the upload notice and then awaits ScanToServiceControl_Popup_ButtonClick, with
        /// state 0 as its only suspend point.
        /// </summary>
        private struct CompletionStateMachine : IAsyncStateMachine
        {
            public int state;

            public AsyncTaskMethodBuilder builder;

            public DesktopClientMainViewModel owner;

            /// <summary>
            /// Holds the popup handler's awaiter while the machine is suspended at state 0.
            /// </summary>
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int currentState = this.state;
                DesktopClientMainViewModel current = this.owner;
                try
                {
                    TaskAwaiter uploadTask;
                    if (currentState != 0)
                    {
                        // While items remain in _compositionThumbnails, the dialog offers
                        // RefreshUploadState and RefreshThumbnails as callbacks, with wait and
                        // cancel button titles. Otherwise only the count of uploading items is
                        // shown.
                        if (Enumerable.Count(current._compositionThumbnails) > 0)
                        {
                            current._dialogCoordinator.ShowMessageAsync(current, Resources.DesktopClientMainViewModel_All_your_documents_are_being_uploaded, Resources.DesktopClientMainViewModel_Uploading_Title, new System.Action(current.RefreshUploadState), new System.Action(current.RefreshThumbnails), null, Resources.DesktopClientMainViewModel_Wait_background_service_Title, Resources.DesktopClientMainViewModel_Cancel_Title);
                        }
                        else
                        {
                            current.UploadTextBlockPopup(current._compositionThumbnailsUploading.Count.ToString());
                        }

                        // On resume this block is skipped and the saved awaiter is used instead,
                        // so the notice is shown only once.
                        uploadTask = current.ScanToServiceControl_Popup_ButtonClick().GetAwaiter();
                        if (!uploadTask.IsCompleted)
                        {
                            currentState = 0;
                            this.state = 0;
                            this.awaiter = uploadTask;
                            this.builder.AwaitUnsafeOnCompleted(ref uploadTask, ref this);
                            return;
                        }
                    }
                    else
                    {
                        uploadTask = this.awaiter;
                        this.awaiter = default(TaskAwaiter);
                        currentState = -1;
                        this.state = -1;
                    }

                    // GetResult rethrows a failure from the popup handler, which faults this task
                    // through the catch below.
                    uploadTask.GetResult();
                }
                catch (Exception exception)
                {
                    this.state = -2;
                    this.builder.SetException(exception);
                    return;
                }

                this.state = -2;
                this.builder.SetResult();
            }

            /// <summary>
            /// Lets the builder keep the boxed copy of this machine for later resumptions.
            /// </summary>
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Saves the current composition thumbnails in the background and returns the chosen file
        /// names. It returns null when no names were chosen or the save failed. Its await points
        /// are 0 for BusyStartedEvent, 1 for SaveThumbnailsAsync, 2 for the first BusyEndedEvent,
        /// and 3 for the BusyEndedEvent that closes every run that got past setup. An exception
        /// escaping the inner handler is held in caughtException until that closing publish has
        /// finished, and is then rethrown.
        /// </summary>
        private struct SaveCompositionStateMachine : IAsyncStateMachine
        {
            public int state;

            public AsyncTaskMethodBuilder<IList<string>> builder;

            public DesktopClientMainViewModel owner;

            public SaveFormat saveFormat;

            /// <summary>
            /// Copied into the context for SaveThumbnailsAsync.
            /// </summary>
            public bool imageProcessing;

            /// <summary>
            /// First argument to FetchSelectedFileNames.
            /// </summary>
            public bool save;

            /// <summary>
            /// Carries the owner, format, imageProcessing, file names and thumbnail snapshot into
            /// SaveThumbnailsAsync. It is cleared on every exit so the references are not kept.
            /// </summary>
            private SaveCompositionContext2 context;

            /// <summary>
            /// Holds an exception thrown from the guarded block's own catch until the closing
            /// BusyEndedEvent publish has run.
            /// </summary>
            private Exception caughtException;

            /// <summary>
            /// Set to 1 once the guarded block ends, whether the body succeeded or its catch
            /// handled the error.
            /// </summary>
            private int resultCode;

            /// <summary>
            /// The names to return: the context's file names on success, or null after a handled
            /// error.
            /// </summary>
            private IList<string> fileNameResult;

            /// <summary>
            /// One field serves all four await points, because only one await is pending at a time.
            /// </summary>
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                IList<string> result = null;
                int currentState = this.state;
                DesktopClientMainViewModel current = this.owner;
                try
                {
                    TaskAwaiter pendingTask = default(TaskAwaiter);
                    // State 3 skips straight to finishing the closing publish.
                    if (currentState != 3)
                    {
                        // Setup runs only on first entry. States 0 to 2 are resume points inside
                        // the guarded block, and 3 is handled above.
                        if (currentState < 0 || currentState > 2)
                        {
                            this.context = new SaveCompositionContext2();
                            this.context.owner = this.owner;
                            this.context.saveFormat = this.saveFormat;
                            this.context.imageProcessing = this.imageProcessing;
                            this.context.fileNames = current.FetchSelectedFileNames(this.save, this.context.saveFormat);
                            // With no file names the task ends with null before any busy event or
                            // icon change, so there is nothing to undo.
                            if (this.context.fileNames == null || !this.context.fileNames.Any())
                            {
                                this.state = -2;
                                this.context = null;
                                this.builder.SetResult(null);
                                return;
                            }

                            // Clears the abort flag and switches the application icon on. Both the
                            // success path and the inner catch switch it off again.
                            current._abortComposition = false;
                            current.ToggleApplicationIcon(true);
                            this.caughtException = null;
                            this.resultCode = 0;
                        }

                        try
                        {
                            try
                            {
                                // Skipped when resuming at state 1 or 2, which come in further
                                // down.
                                if (currentState != 1 && currentState != 2)
                                {
                                    if (currentState != 0)
                                    {
                                        // ToList takes a copy, so changes to
                                        // _compositionThumbnails during the save do not reach
                                        // SaveThumbnailsAsync.
                                        this.context.thumbsToSave = current._compositionThumbnails.ToList();
                                        pendingTask = current._eventAggregator.PublishOnUIThreadAsync(new BusyStartedEvent(true, Resources.DesktopClientMainViewModel_Save_Composition_Title)).GetAwaiter();
                                        if (!pendingTask.IsCompleted)
                                        {
                                            currentState = 0;
                                            this.state = 0;
                                            this.awaiter = pendingTask;
                                            this.builder.AwaitUnsafeOnCompleted(ref pendingTask, ref this);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        pendingTask = this.awaiter;
                                        this.awaiter = default(TaskAwaiter);
                                        currentState = -1;
                                        this.state = -1;
                                    }

                                    pendingTask.GetResult();
                                    // The save runs on the thread pool through Task.Run, and
                                    // waiting for it is state 1.
                                    pendingTask = Task.Run(new Func<Task>(this.context.SaveThumbnailsAsync)).GetAwaiter();
                                    if (!pendingTask.IsCompleted)
                                    {
                                        currentState = 1;
                                        this.state = 1;
                                        this.awaiter = pendingTask;
                                        this.builder.AwaitUnsafeOnCompleted(ref pendingTask, ref this);
                                        return;
                                    }
                                }
                                else if (currentState == 1)
                                {
                                    pendingTask = this.awaiter;
                                    this.awaiter = default(TaskAwaiter);
                                    currentState = -1;
                                    this.state = -1;
                                }

                                // A resume at state 2 goes to the else branch. Every other path
                                // arrives here holding the save awaiter, finishes it, and then
                                // publishes BusyEndedEvent.
                                if (currentState != 2)
                                {
                                    pendingTask.GetResult();
                                    pendingTask = current._eventAggregator.PublishOnUIThreadAsync(new BusyEndedEvent(false)).GetAwaiter();
                                    if (!pendingTask.IsCompleted)
                                    {
                                        currentState = 2;
                                        this.state = 2;
                                        this.awaiter = pendingTask;
                                        this.builder.AwaitUnsafeOnCompleted(ref pendingTask, ref this);
                                        return;
                                    }
                                }
                                else
                                {
                                    pendingTask = this.awaiter;
                                    this.awaiter = default(TaskAwaiter);
                                    currentState = -1;
                                    this.state = -1;
                                }

                                pendingTask.GetResult();
                                current.ToggleApplicationIcon(false);
                                // On success the returned names are those the context holds after
                                // the save.
                                this.fileNameResult = this.context.fileNames;
                            }
                            catch (Exception error)
                            {
                                // A failure from the events or the save is logged and shown in a
                                // dialog, and makes the result null instead of faulting the task.
                                current.ToggleApplicationIcon(false);
                                DesktopClientMainViewModel.Logger.Error(error.Message);
                                current._dialogCoordinator.ShowMessageAsync(current, error.Message, Resources.DesktopClientMainViewModel_Save_Composition_Title);
                                this.fileNameResult = null;
                            }

                            this.resultCode = 1;
                        }
                        catch (Exception error)
                        {
                            // Reached only if the handler above throws.
                            this.caughtException = error;
                        }

                        // Runs after the guarded block on every path that got past setup, so the
                        // busy state is ended even when caughtException was set.
                        pendingTask = current._eventAggregator.PublishOnUIThreadAsync(new BusyEndedEvent(false)).GetAwaiter();
                        if (!pendingTask.IsCompleted)
                        {
                            currentState = 3;
                            this.state = 3;
                            this.awaiter = pendingTask;
                            this.builder.AwaitUnsafeOnCompleted(ref pendingTask, ref this);
                            return;
                        }
                    }
                    else
                    {
                        pendingTask = this.awaiter;
                        this.awaiter = default(TaskAwaiter);
                        currentState = -1;
                        this.state = -1;
                    }

                    pendingTask.GetResult();
                    if (this.caughtException != null)
                    {
                        // Rethrows with the original stack trace kept, which then faults the task
                        // through the outer catch.
                        ExceptionDispatchInfo.Capture(this.caughtException).Throw();
                    }

                    if (this.resultCode == 1)
                    {
                        result = this.fileNameResult;
                    }
                    else
                    {
                        this.caughtException = null;
                        this.fileNameResult = null;
                        this.context = null;
                    }
                }
                catch (Exception exception)
                {
                    // Every exit clears the context, whether the task faults or completes.
                    this.state = -2;
                    this.context = null;
                    this.builder.SetException(exception);
                    return;
                }

                this.state = -2;
                this.context = null;
                this.builder.SetResult(result);
            }

            /// <summary>
            /// Hands the boxed machine to the builder so its later MoveNext calls act on that copy.
            /// </summary>
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Works like SaveCompositionStateMachine, but the caller supplies the file names and
        /// thumbnails. It runs SaveThumbnailsFromFiles on the thread pool and returns the file
        /// names, or null when none were given or the save failed. It publishes no busy events and
        /// leaves the application icon alone.
        /// </summary>
        private struct CompositionFileNamesStateMachine : IAsyncStateMachine
        {
            public int state;

            public AsyncTaskMethodBuilder<IList<string>> builder;

            /// <summary>
            /// Null or empty ends the task at once with null.
            /// </summary>
            public IList<string> fileNames;

            public DesktopClientMainViewModel owner;

            public SaveFormat saveFormat;

            public bool imageProcessing;

            /// <summary>
            /// Handed to the closure as it is, without a copy, so the save reads the caller's list.
            /// </summary>
            public List<CompositionThumbnailViewModel> CompositionThumbnails;

            private SaveThumbnailsAsyncClosure context;

            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int currentState = this.state;
                DesktopClientMainViewModel current = this.owner;
                IList<string> result;
                try
                {
                    if (currentState != 0)
                    {
                        this.context = new SaveThumbnailsAsyncClosure();
                        this.context.fileNames = this.fileNames;
                        this.context.owner = this.owner;
                        this.context.saveFormat = this.saveFormat;
                        this.context.imageProcessing = this.imageProcessing;
                        if (this.context.fileNames == null || !this.context.fileNames.Any())
                        {
                            this.state = -2;
                            this.context = null;
                            this.builder.SetResult(null);
                            return;
                        }

                        // Clears the abort flag before each save.
                        current._abortComposition = false;
                    }

                    try
                    {
                        TaskAwaiter saveTask;
                        if (currentState != 0)
                        {
                            this.context.thumbsToSave = this.CompositionThumbnails;
                            // The only suspend point, state 0, waits for SaveThumbnailsFromFiles
                            // on the thread pool.
                            saveTask = Task.Run(new Func<Task>(this.context.SaveThumbnailsFromFiles)).GetAwaiter();
                            if (!saveTask.IsCompleted)
                            {
                                currentState = 0;
                                this.state = 0;
                                this.awaiter = saveTask;
                                this.builder.AwaitUnsafeOnCompleted(ref saveTask, ref this);
                                return;
                            }
                        }
                        else
                        {
                            saveTask = this.awaiter;
                            this.awaiter = default(TaskAwaiter);
                            currentState = -1;
                            this.state = -1;
                        }

                        saveTask.GetResult();
                        // The result is read from the closure after the save, so it is whatever
                        // the closure's fileNames holds at that point.
                        result = this.context.fileNames;
                    }
                    catch (Exception error)
                    {
                        // A failed save is logged and shown, and it produces null rather than
                        // faulting the task.
                        DesktopClientMainViewModel.Logger.Error(error.Message);
                        current._dialogCoordinator.ShowMessageAsync(current, error.Message, Resources.DesktopClientMainViewModel_Save_Composition_Title);
                        result = null;
                    }
                }
                catch (Exception exception)
                {
                    // Only a throw from the catch handler above reaches this point.
                    this.state = -2;
                    this.context = null;
                    this.builder.SetException(exception);
                    return;
                }

                this.state = -2;
                this.context = null;
                this.builder.SetResult(result);
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.builder.SetStateMachine(stateMachine);
            }
        }

        private partial struct CompositionThumbnailsStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// Uses the same capitalised State, Builder and Owner naming as ExportDocumentsState.
            /// </summary>
            public int State;

            public AsyncTaskMethodBuilder Builder;

            public DesktopClientMainViewModel Owner;

            public string fileName;

            public IEnumerable<CompositionThumbnailViewModel> thumbnails;

            public SaveFormat saveFormat;

            public bool imageProcessing;

            private string currentFileName;

            /// <summary>
            /// Awaits a Task&lt;bool&gt;, unlike the plain TaskAwaiter fields of the other machines
            /// here.
            /// </summary>
            private TaskAwaiter<bool> awaiter;
        }
    }
}
