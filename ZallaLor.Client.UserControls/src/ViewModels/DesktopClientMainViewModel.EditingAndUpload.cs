/*
 * Handles composition page editing, switching the annotation toolbox, and the send paths that
 * upload documents or write them to a local folder. Page edits insert or remove blank thumbnails
 * in CompositionThumbnails and then persist state through DocumentManager. Each send method runs a
 * validation pass first, which can throw. It then either uploads through an upload view model when
 * TriggerUploadAfterSettings is set, or shows a folder dialog and writes files there. Finally it
 * clears or deselects what was sent, and most of these methods hand any exception to
 * HandleUploadException. GetMetadata builds the request metadata that the upload paths share, and
 * ApplyImageAnnotations burns toolbox items into a bitmap.
 */
using System;
using Guid = System.Guid;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using ZallaLor.PdfToolkit;
using NLog;
using Saraff.Twain;
using ZallaLor.Client.Common;
using ZallaLor.Client.Networking.Exceptions;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.ViewModels.Toolbox;
using ZallaLor.Common;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Path = System.IO.Path;
using ZallaLor.WebService.Json.Dto;
using Telerik.Windows.Controls;
using Qualeto.Settings;
using Qualeto.Settings.Sql;
using Qualeto.Types;
using Cursor = System.Windows.Input.Cursor;
using WinForms = System.Windows.Forms;


namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        /// <summary>
        /// Adds a splitter page after every qualifying blank page. The whole body is one delegate
        /// passed to CallOnDispatcherThread, so the inserts, the state clearing and the save all
        /// happen in that order inside it.
        /// </summary>
        public void InsertSplitterPage()
        {
            CallOnDispatcherThread(() =>
            {
                // The blank pages are copied to a list before the last two filters, so inserting
                // into CompositionThumbnails during the loop does not disturb the enumeration. A
                // blank page qualifies only when its ImageAddSource is not 1 and it is not already
                // a splitter. For [A blank, B, C blank splitter], only A gets a splitter after it.
                var toBeSplitted = CompositionThumbnails.Where(t => t.IsBlank).ToList().Where(thumbNail => thumbNail.ImageAddSource != 1).Where(thumbNail => thumbNail.CompositionType != CompositionType.Splitter);
                // The new splitters are not in the snapshot, so they are never revisited even
                // though they are also blank.
                foreach (var thumbnail in toBeSplitted)
                {
                    // Each splitter is placed directly after its blank page, which shifts every
                    // later thumbnail down by one.
                    InsertPage(thumbnail, CompositionType.Splitter);
                }
                // Composed state is cleared on OpenedThumbnails here, while DeleteBlankPages
                // clears it on CompositionThumbnails.
                DocumentManager.ClearCurrentlyComposedState(OpenedThumbnails);
                SaveCompositionThumbnails();
                UiThreadClearComposeStatus();
            });
        }

        /// <summary>
        /// Inserts a new blank thumbnail of the given type directly after the given one. The new
        /// page's number is its one-based position: for a thumbnail at index 2, the new one goes to
        /// index 3 with number 4. If the thumbnail is not in the collection, IndexOf gives -1, so
        /// the new page goes to index 0 with number 1.
        /// </summary>
        public void InsertPage(CompositionThumbnailViewModel thumbnail, CompositionType compositionType)
        {
            // The existing page becomes deletable, while the new blank page starts out not
            // deletable.
            thumbnail.BlankPageIsDeletable = true;
            var currentIndex = CompositionThumbnails.IndexOf(thumbnail);
            var newIndex = currentIndex + 1;
            // The height is 47 scaled by _thumbnailScale. The second and last arguments are both
            // the one-based page number.
            var newThumbnail = new CompositionThumbnailViewModel(null, newIndex + 1, 47 * _thumbnailScale, _eventAggregator, newIndex + 1)
            {
                IsBlank = true,
                CompositionType = compositionType,
                BlankPageIsDeletable = false
            };
            CompositionThumbnails.Insert(newIndex, newThumbnail);
        }

        /// <summary>
        /// Removes every inserted blank page one by one and shows progress as it goes. It then
        /// persists the result. The compose screen is disabled for the duration and re-enabled in
        /// finally, even if a removal or the save throws.
        /// </summary>
        public void DeleteBlankPages()
        {
            // The abort flag is reset first so that an abort left over from an earlier run does
            // not end this loop after the first page.
            _abortComposition = false;
            _bulkOperation = true;

            UiThreadDisableComposeScreen(false);

            try
            {
                // The list is copied before filtering so that removing from CompositionThumbnails
                // inside the foreach does not break the enumerator. Only InsertedBlankPage items
                // are picked, so splitters added by InsertSplitterPage survive.
                var toBeDeleted = CompositionThumbnails.ToList().Where(p => p.CompositionType == CompositionType.InsertedBlankPage).ToList();
                var totalCount = toBeDeleted.Count();
                var i = 1;

                foreach (var thumbNail in toBeDeleted)
                {
                    // The post-increment makes the first label read 1 / N. For 5 pages, the labels
                    // run from 1 / 5 to 5 / 5.
                    UiThreadSetThumbnailButtonText($"Composition Double Click {i++} / {totalCount}");

                    // An InsertedBlankPage item that is no longer blank is kept, but it still
                    // advances the counter.
                    if (thumbNail.IsBlank)
                    {
                        CompositionThumbnails.Remove(thumbNail);
                    }

                    // The abort check runs after the current page is handled, so that page is
                    // already removed and the rest stay.
                    if (_abortComposition)
                    {
                        break;
                    }
                }
                // This also runs after an abort, so a partial deletion is cleared and saved to the
                // XML with the current timestamp.
                DocumentManager.ClearCurrentlyComposedState(CompositionThumbnails);
                DocumentManager.SaveCompositionThumbnailsXml(CompositionThumbnails, _documentManager.TimeStamp);
            }
            finally
            {
                UiThreadEnableComposeScreen(true);
                _bulkOperation = false;
            }
        }

        /// <summary>
        /// The setter is private. Each assignment raises a change notification, so a bound view
        /// picks up the new cursor.
        /// </summary>
        public Cursor DesignerCursor
        {
            get => _designerCursor;
            private set
            {
                _designerCursor = value;
                NotifyOfPropertyChange(() => DesignerCursor);
            }
        }

        /// <summary>
        /// Each toolbox method below replaces ToolboxViewModel with a fresh instance before setting
        /// the type, so settings from the previous toolbox are not kept. The object argument is
        /// ignored.
        /// </summary>
        public void SelectionToolbox(object o)
        {
            ToolboxViewModel = GetNewToolboxViewModel();
            SelectedToolboxType = ToolboxType.Select;
        }

        /// <summary>
        /// Mask and highlight both use the upload toolbox factory, and only SelectedToolboxType
        /// tells them apart.
        /// </summary>
        public void MaskToolbox(object o)
        {
            ToolboxViewModel = GetNewUploadToolboxViewModel();
            SelectedToolboxType = ToolboxType.Mask;
        }

        public void HighlightToolbox(object o)
        {
            ToolboxViewModel = GetNewUploadToolboxViewModel();
            SelectedToolboxType = ToolboxType.HighLight;
        }

        /// <summary>
        /// Annotation is the only toolbox built by the document panel annotation factory.
        /// </summary>
        public void AnnotationToolbox(object o)
        {
            ToolboxViewModel = GetNewDocumentPanelAnnotationToolboxViewModel();
            SelectedToolboxType = ToolboxType.Annotation;
        }

        /// <summary>
        /// Stamp, signature and initials use the same generic toolbox as selection and differ only
        /// in SelectedToolboxType.
        /// </summary>
        private void StampToolbox(object o)
        {
            ToolboxViewModel = GetNewToolboxViewModel();
            SelectedToolboxType = ToolboxType.Stamp;
        }

        private void SignatureToolbox(object o)
        {
            ToolboxViewModel = GetNewToolboxViewModel();
            SelectedToolboxType = ToolboxType.Signature;
        }

        private void InitialsToolbox(object o)
        {
            ToolboxViewModel = GetNewToolboxViewModel();
            SelectedToolboxType = ToolboxType.Initials;
        }

        #region Handle

        /// <summary>
        /// 1st pass to check if doc is valid
        /// 2nd pass to upload
        /// </summary>
        /// <param name="message"></param>
        /// <param name="documents"></param>
        /// <param name="imgProcessing"></param>
        /// <returns></returns>
        private async Task UploadAllDocuments(SendToServerEvent message, List<Document> documents, bool imgProcessing, QualetoTemplateBase SelectedQualetoTemplate, JsonMetadataUploadRequest metadata, DocumentManager _documentManager, IOutputSettings outputSettings)
        {
            // Every failure below, whether from validation, the upload, the folder writes or the
            // final clear, ends in the catch at the bottom.
            try
            {
                {
                    // PASS #1 validation
                    foreach (var aDocument in documents)
                    {
                        // A debugger or the Sign permission allows annotations but forbids a
                        // template with image processing enabled. Anyone else is refused as soon
                        // as one document has annotations. The template check does not depend on
                        // the document, so it throws on the first document. An empty list skips
                        // validation entirely.
                        if (Debugger.IsAttached || SessionManager.CurrentSession.SessionVm.HasAccess(Permissions.Sign))
                        {
                            if (SelectedQualetoTemplate?.ImageProcessingEnabled == true)
                            {
                                throw new ApplicationException("Electronic signature support disabled when image processing is enabled");
                            }
                        }
                        else
                        {
                            // A document that is null, or whose annotation collection is null or
                            // empty, passes this check.
                            if (aDocument != null && aDocument.AnnotationsToolboxCollection != null && aDocument.AnnotationsToolboxCollection.Count > 0)
                            {

                                throw new ApplicationException("Electronic signing capabilities is not available - please contact your ZallaLor administrator");
                            }
                        }
                    }
                }

                //Create repository template
                List<RepositoryFile> templateFiles = new List<RepositoryFile>();

                // Every document is registered with the same metadata before either branch runs.
                // The folder branch later reads this screen's TimeStamp when it builds annotation
                // and PDF metadata.
                var uploadScreen = new UploadDocumentsViewModel(_eventAggregator, _webService);
                documents.ForEach(d => uploadScreen.AddDocument(d, metadata));

                // PASS #2 uploading
                if (message.TriggerUploadAfterSettings )
                {
                    // The direct path hands the whole list to the upload screen, and nothing below
                    // inside this if runs.
                    await uploadScreen.StartUploadAsync(SelectedQualetoTemplate, outputSettings, _documentManager, documents);
                }
                else
                {
                    // The conversation is started before the file list is shown to the upload
                    // activity. The code that follows, the folder dialog included, resumes on the
                    // UI thread.
                    await ConnectorProvider.GetInstance().UploadFilesActivity.StartConversationAsync();
                    // templateFiles is still the empty list created above when it is passed here.
                    await ConnectorProvider.GetInstance().UploadFilesActivity.ShowFilesAsync(documents.Select(d => d.Path).ToList(), metadata.TemplateQuestions, SelectedQualetoTemplate, templateFiles);

                    // If the dialog is cancelled, nothing is written, but the grid selection
                    // update at the end of this using block still runs.
                    using (WinForms.FolderBrowserDialog folderBrowserDialog = new WinForms.FolderBrowserDialog())
                    {
                        WinForms.DialogResult result = folderBrowserDialog.ShowDialog();

                        if (result == WinForms.DialogResult.OK)
                        {

                            // Any failure while writing a document stops the remaining documents
                            // and is rethrown as an ApplicationException that keeps the original
                            // as its inner exception.
                            try
                            {
                                foreach (Document document in documents)
                                {
                                    // ModifyDocument runs before ImageBitmap is read, so the
                                    // bitmap passed on reflects the image-processing choice.
                                    document.ModifyDocument(imgProcessing);

                                    string fileName = System.IO.Path.GetFileNameWithoutExtension(document.Path);
                                    string extension = document.OriginalExtension;
                                    string targetPath = folderBrowserDialog.SelectedPath;

                                    bool isPdf = document.LoadedDocumentInformation.IsPdf;
                                    System.Drawing.Bitmap image = document.ImageBitmap;
                                    // Only the first annotation supplies the JSON metadata. The
                                    // PDF branch still draws every annotation.
                                    IToolboxItem annotation = document.AnnotationsToolboxCollection?.FirstOrDefault();
                                    if (annotation != null)
                                    {
                                        // A non-PDF annotated document is saved under its base
                                        // name plus "__EDITED" with its original extension. For
                                        // example, "c:\in\scan.png" becomes "scan__EDITED" with
                                        // ".png". The last argument is true here and false in the
                                        // PDF branches.
                                        if (!isPdf)
                                        {
                                            await document.UploadEditedSaveImage(
                                                fileName + "__EDITED",
                                                extension,
                                                targetPath,
                                                image,
                                                annotation.GetJsonMetadata(SelectedQualetoTemplate?.TemplateName, _webService.Session.SessionId, uploadScreen.TimeStamp),
                                                true
                                            );
                                        }
                                        else
                                        {
                                            // For an annotated PDF, only page 1 is rendered into
                                            // memory, and the result is saved as one JPEG.
                                            using (MemoryStream annotatedStream = new MemoryStream())
                                            {
                                                PdfToolkit.PdfToolkit toolkit = new PdfToolkit.PdfToolkit(document.LoadedDocumentInformation.File);
                                                toolkit.GetNthPage(annotatedStream, 1);
                                                // The source PDF stream is rewound after rendering
                                                // so that the original-PDF save below reads it from
                                                // the start.
                                                document.LoadedDocumentInformation.File.Position = 0;
                                                // The rendered bitmap is disposed when this block
                                                // ends, after the annotated image has been saved.
                                                using (var annotatedBitmap = new System.Drawing.Bitmap(annotatedStream))
                                                {
                                                    // All annotations are drawn, using the
                                                    // image-processing flag to decide on greyscale
                                                    // conversion.
                                                    image = ApplyImageAnnotations(annotatedBitmap, document.AnnotationsToolboxCollection, imgProcessing, isPdf);

                                                    // The annotated page keeps the plain base name with
                                                    // ".jpg". For example, "report.pdf" gives "report"
                                                    // with ".jpg".
                                                    await document.UploadEditedSaveImage(
                                                        fileName,
                                                        ".jpg",
                                                        targetPath,
                                                        image,
                                                        annotation.GetJsonMetadata(SelectedQualetoTemplate?.TemplateName, _webService.Session.SessionId, uploadScreen.TimeStamp),
                                                        false
                                                    );
                                                }
                                            }

                                            // Save original pdf

                                            var originalMetadata = await new ConnectorMetadataGeneration(uploadScreen.TimeStamp, templateFiles,_webService.Session.SessionId, _documentManager.Id).GetMetadata(SelectedQualetoTemplate?.TemplateName, null, null, 0);

                                            // The untouched PDF is saved as well, under the same
                                            // base name with ".pdf", using metadata generated
                                            // fresh for this document. An annotated PDF therefore
                                            // yields two outputs, "report.jpg" and "report.pdf".
                                            await document.UploadEditedSaveImage(
                                                fileName,
                                                ".pdf",
                                                targetPath,
                                                document.LoadedDocumentInformation.File,
                                                originalMetadata,
                                                false
                                            );
                                        }
                                    }
                                    else
                                    {
                                        // Without annotations, image processing or a non-PDF
                                        // extension gives an "__EDITED" image with null metadata;
                                        // otherwise the original PDF is saved. The extension is
                                        // lower-cased first, so ".PDF" counts as a PDF.
                                        if (imgProcessing || document.OriginalExtension.ToLower() != ".pdf")
                                        {
                                            await document.UploadEditedSaveImage(
                                                fileName + "__EDITED",
                                                extension,
                                                targetPath,
                                                image,
                                                null,
                                                true
                                            );
                                        }
                                        else
                                        {
                                            // Save original pdf
                                            metadata = await new ConnectorMetadataGeneration(uploadScreen.TimeStamp, templateFiles, _webService.Session.SessionId, _documentManager.Id).GetMetadata(SelectedQualetoTemplate?.TemplateName, null, null, 0);

                                            // The generated metadata is assigned to the metadata
                                            // parameter before this call, so the parameter now
                                            // holds it.
                                            await document.UploadEditedSaveImage(
                                                fileName,
                                                ".pdf",
                                                targetPath,
                                                document.LoadedDocumentInformation.File,
                                                metadata,
                                                false
                                            );
                                        }
                                    }
                                }
                            }
                            catch (Exception inner)
                            {
                                // The wrapped exception reaches the outer catch and from there
                                // HandleUploadException.
                                throw new ApplicationException("Upload Document to Qualeto Failed, Please try again later!", inner);
                            }

                        }


                        // The grid re-selects the thumbnail screens currently marked IsSelected,
                        // whatever the dialog result was.
                        GridViewModel.ActiveViewsSelectItems(ThumbnailScreensGrid.ThumbnailScreens.Where(x => x.IsSelected).ToList());
                    }
                }

                // This runs after both the direct upload and the folder path. It either closes the
                // sent documents or only clears their selection.
                if (message.ClearCompositionAfterSending)
                {
                    RepositoryViewModel.DocumentRepositoryViewModel.Close(documents, false);
                }
                else
                {
                    RepositoryViewModel.DocumentRepositoryViewModel.ClearSelected(documents);
                }
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown, so callers see a completed task after the handler
                // has run.
                await HandleUploadException(e);
            }
        }

        /// <summary>
        /// 1st pass to check if doc is valid and generate metadata
        /// 2nd pass to save files into temp folder
        /// </summary>
        /// <param name="message"></param>
        /// <param name="imgProcessing"></param>
        /// <param name="CompositionThumbnailsList"></param>
        /// <param name="fileNames"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task UploadComposedDocuments(SendToServerEvent message, bool imgProcessing, QualetoTemplateBase SelectedQualetoTemplate, JsonMetadataUploadRequest metadata, DocumentManager _documentManager, IOutputSettings outputSettings, List<CompositionThumbnailViewModel> CompositionThumbnailsList, IList<string> fileNames, Guid token)
        {
            // Validation does not check annotations here, unlike UploadAllDocuments. Instead,
            // every file must open as a PDF and render page 1.
            try
            {
                // PASS #1 validation
                foreach (var aFilename in fileNames)
                {
                    // The template check does not depend on the file, so a debugger or Sign
                    // session with image processing enabled fails on the first file.
                    if (Debugger.IsAttached || SessionManager.CurrentSession.SessionVm.HasAccess(Permissions.Sign))
                    {
                        if (SelectedQualetoTemplate?.ImageProcessingEnabled == true)
                        {
                            throw new ApplicationException("Electronic signature support disabled when image processing is enabled");
                        }
                    }

                    // The rendered bitmap is not kept. A file that fails to open or render throws
                    // here, before anything is uploaded or written.
                    using (PdfDocument pvwPdf = new PdfDocument(aFilename))
                    {
                        await pvwPdf.GetSectionBitmapAsync(PdfSection.Media, 1, 75);
                    };
                }

                //Create repository template
                List<RepositoryFile> templateFiles = new List<RepositoryFile>();

                // The upload screen gets the thumbnail list and a fresh, empty templateFiles list.
                var uploadScreen = new UploadToQualetoViewModel(
                   SelectedQualetoTemplate, metadata, _documentManager, imgProcessing, outputSettings, CompositionThumbnailsList,templateFiles);

                if (message.TriggerUploadAfterSettings)
                {
                    await uploadScreen.StartUploadAsync();
                }
                else
                {
                    using (WinForms.FolderBrowserDialog folderBrowserDialog = new WinForms.FolderBrowserDialog())
                    {
                        WinForms.DialogResult result = folderBrowserDialog.ShowDialog();

                        if (result == WinForms.DialogResult.OK)
                        {
                            // The composed PDF is expected in the temp folder. For example,
                            // ComposedFileName "Scan1" gives <temp>\Scan1.pdf.
                            var DocumentPath= Path.Combine(Path.GetTempPath(), message.ComposedFileName + ".pdf");

                            // The output goes under a ZallaLorScans subfolder named after the
                            // composition. For example, "Scan1" gives
                            // <folder>\ZallaLorScans\Scan1.
                            var targetPath = Path.Combine(folderBrowserDialog.SelectedPath, @"ZallaLorScans", Path.GetFileNameWithoutExtension(DocumentPath));
                            // CreateDirectory does nothing if the folder already exists, so
                            // sending the same composition again writes into the same folder.
                            Directory.CreateDirectory(targetPath);

                            // With image processing enabled, the whole PDF is copied as one file.
                            // DeleteOnClose removes the temp file once this stream is closed.
                            if (SelectedQualetoTemplate?.ImageProcessingEnabled == true)
                            {
                                FileStream fileStream = new FileStream(DocumentPath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
                                string fileNameWithExt = Path.GetFileName(DocumentPath);
                                // For "Scan1", the copy goes to
                                // <folder>\ZallaLorScans\Scan1\Scan1.pdf.
                                string path = @Path.Combine(targetPath, fileNameWithExt);
                                await Task.Run(() => SaveFileStreamToFile(fileStream, path));
                            }
                            else
                            {
                                // The page streams come from the CompositionThumbnails property,
                                // not from the CompositionThumbnailsList parameter.
                                var viewModel = new ComposeImageSaveToFolderModel(DocumentPath, CompositionThumbnails.ToList());


                                List<Stream> streams = viewModel.ComposeStream();


                                // Each stream becomes its own file named with a one-based prefix.
                                // The third stream for "Scan1" becomes "3_Scan1.pdf".
                                for (int z = 0; z < streams.Count; z++)
                                {
                                    // The stream is rewound so CopyTo starts at the first byte,
                                    // wherever ComposeStream left the position.
                                    streams[z].Position = 0;
                                    string pageNumber = (z + 1).ToString();
                                    string fileName = pageNumber + "_" + Path.GetFileName(DocumentPath);
                                    string path = Path.Combine(targetPath, fileName);

                                    FileStream fileStream = new FileStream(path, FileMode.Create);

                                    // The copy is awaited before z changes, so the lambda always
                                    // sees the current index.
                                    await Task.Run(() => streams[z].CopyTo(fileStream));
                                    // The source is closed before the file, and both close before
                                    // the next page starts.
                                    streams[z].Close();
                                    fileStream.Close();

                                }
                            }
                        }
                    }
                 }

                // Clearing runs after either the direct upload or the folder branch, including a
                // cancelled dialog.
                if (message.ClearCompositionAfterSending)
                {
                    ClearComposition();
                }
            }
            catch (Exception e)
            {
                // The handler receives any exception from validation, the upload or the file
                // writes.
                await HandleUploadException(e);
            }
        }

        /// <summary>
        /// 1st pass to check if doc is valid and generate metadata
        /// 2nd pass to save files into temp folder
        /// </summary>
        /// <param name="message"></param>
        /// <param name="imgProcessing"></param>
        /// <param name="CompositionThumbnailsList"></param>
        /// <param name="fileNames"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task UploadAllAndComposedDocuments(SendToServerEvent message,List<Document> Documents, bool imgProcessing, QualetoTemplateBase SelectedQualetoTemplate, JsonMetadataUploadRequest metadata, DocumentManager _documentManager, IOutputSettings outputSettings, List<CompositionThumbnailViewModel> CompositionThumbnailsList, IList<string> fileNames, Guid token)
        {
            // This follows UploadComposedDocuments step by step and also copies every source
            // document into the same output folder.
            try
            {
                // PASS #1 validation
                foreach (var aFilename in fileNames)
                {
                    // The template check does not depend on the file, so a debugger or Sign
                    // session with image processing enabled fails on the first file.
                    if (Debugger.IsAttached || SessionManager.CurrentSession.SessionVm.HasAccess(Permissions.Sign))
                    {
                        if (SelectedQualetoTemplate?.ImageProcessingEnabled == true)
                        {
                            throw new ApplicationException("Electronic signature support disabled when image processing is enabled");
                        }
                    }

                    // Opening the file and rendering page 1 only checks that it is a readable PDF;
                    // the rendered result is not kept.
                    using (PdfDocument pvwPdf = new PdfDocument(aFilename))
                    {
                        await pvwPdf.GetSectionBitmapAsync(PdfSection.Media, 1, 75);
                    };
                }

                //Create repository template
                List<RepositoryFile> templateFiles = new List<RepositoryFile>();

                // The upload screen takes the thumbnail list and an empty templateFiles list, just
                // as in UploadComposedDocuments.
                var uploadScreen = new UploadToQualetoViewModel(
                  SelectedQualetoTemplate, metadata, _documentManager, imgProcessing, outputSettings, CompositionThumbnailsList, templateFiles);

                if (message.TriggerUploadAfterSettings)
                {
                    await uploadScreen.StartUploadAsync();
                }
                else
                {
                    using (WinForms.FolderBrowserDialog folderBrowserDialog = new WinForms.FolderBrowserDialog())
                    {
                        WinForms.DialogResult result = folderBrowserDialog.ShowDialog();

                        if (result == WinForms.DialogResult.OK)
                        {
                            // For example, ComposedFileName "Scan1" gives <temp>\Scan1.pdf.
                            var DocumentPath= Path.Combine(Path.GetTempPath(), message.ComposedFileName + ".pdf");


                            // This path is <folder>\ZallaLorScans\<composed name>.
                            var targetPath = Path.Combine(folderBrowserDialog.SelectedPath, @"ZallaLorScans", Path.GetFileNameWithoutExtension(DocumentPath));
                            Directory.CreateDirectory(targetPath);



                            if (SelectedQualetoTemplate?.ImageProcessingEnabled == true)
                            {
                                // DeleteOnClose removes the temp PDF once the stream is closed.
                                FileStream fileStream = new FileStream(DocumentPath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
                                string fileNameWithExt = Path.GetFileName(DocumentPath);
                                string path = @Path.Combine(targetPath, fileNameWithExt);

                                await Task.Run(() => SaveFileStreamToFile(fileStream, path));

                                // This path is built exactly like targetPath, so the source
                                // documents land next to the composed output.
                                var TargetPathForRestDocs = Path.Combine(folderBrowserDialog.SelectedPath, @"ZallaLorScans", Path.GetFileNameWithoutExtension(DocumentPath));
                                foreach (Document document in Documents) {

                                    // The source file is passed with its base name, without the
                                    // extension. For "c:\in\scan.tif", that is "scan".
                                    string fileName =   System.IO.Path.GetFileNameWithoutExtension(document.Path);
                                    string FilePath = document.Path;
                                    // The source file is opened read-only with FileShare.Read, so
                                    // other readers can keep it open during the copy.
                                    FileStream fileStreamDocs = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                                    await Task.Run(() => SaveDocumentStreamToFile(fileStreamDocs, TargetPathForRestDocs, fileName));

                                }

                            }
                            else
                            {
                                // The pages come from the CompositionThumbnails property.
                                var viewModel = new ComposeImageSaveToFolderModel(DocumentPath, CompositionThumbnails.ToList());


                                List<Stream> streams = viewModel.ComposeStream();


                                // The page files are named "1_Scan1.pdf", "2_Scan1.pdf" and so on,
                                // one per stream.
                                for (int z = 0; z < streams.Count; z++)
                                {
                                    // The stream is rewound so CopyTo starts at the first byte.
                                    streams[z].Position = 0;
                                    string pageNumber = (z + 1).ToString();
                                    string fileName = pageNumber + "_" + Path.GetFileName(DocumentPath);
                                    string path = Path.Combine(targetPath, fileName);

                                    FileStream fileStreamComposed = new FileStream(path, FileMode.Create);

                                    // The copy is awaited before z advances, so the lambda sees
                                    // the current index.
                                    await Task.Run(() => streams[z].CopyTo(fileStreamComposed));
                                    streams[z].Close();
                                    fileStreamComposed.Close();

                                }

                                // As in the branch above, the source documents are copied after
                                // the page files, into the same folder.
                                var TargetPathForRestDocs = Path.Combine(folderBrowserDialog.SelectedPath, @"ZallaLorScans", Path.GetFileNameWithoutExtension(DocumentPath));
                                foreach (Document document in Documents)
                                {

                                    string fileName = System.IO.Path.GetFileNameWithoutExtension(document.Path);
                                    string FilePath = document.Path;
                                    FileStream fileStreamDocs = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                                    await Task.Run(() => SaveDocumentStreamToFile(fileStreamDocs, TargetPathForRestDocs, fileName));

                                }
                            }
                        }
                    }
                }

                // Clearing runs after either the direct upload or the folder branch.
                if (message.ClearCompositionAfterSending)
                {
                    ClearComposition();
                }
            }
            catch (Exception e)
            {
                // The handler receives any exception from validation, the upload or the file
                // copies.
                await HandleUploadException(e);
            }
        }

        /// <summary>
        /// Retry the composition with new settings
        /// </summary>
        public async Task RetryComposition()
        {
            // If the thumbnails are dirty, the composition is rebuilt from scratch. Otherwise the
            // existing composition is applied again with the stored timestamp and the last save
            // format.
            if (await UiThreadIsThumbnailDirty())
            {
                await UiThreadClearThumbnails();
                await ComposeImages();
            }
            else
            {
                await ApplyComposition(_documentManager.TimeStamp, true, _currentlyComposedSaveFormat);
            }
        }

        /// <summary>
        /// Reverting only restores the thumbnails on the UI thread and awaits nothing.
        /// </summary>
        public async Task RevertComposition()
        {
            UiThreadRevertThumbnails();
        }

        /// <summary>
        /// Remove currenty viewed composition
        /// </summary>
        public async Task RemoveComposition()
        {
            // The temporary data is deleted before the status is cleared. The thumbnail
            // collections are left as they are.
            _documentManager.DeleteTmpData();
            UiThreadClearComposeStatus();
        }

        /// <summary>
        /// The view, the composition thumbnails (if the collection exists) and the TWAIN toolbox
        /// are cleared, in that order.
        /// </summary>
        private void ClearPaneForUploadInBackground()
        {
            UiThreadSetDocumentView(null);
            CompositionThumbnails?.Clear();
            UiThreadClearTwainDocumentToolbox();
        }

        /// <summary>
        /// 1st pass to check if doc is valid and generate metadata
        /// 2nd pass to upload
        /// </summary>
        /// <param name="message"></param>
        /// <param name="imgProcessing"></param>
        /// <returns></returns>
        private async Task UploadCompositionFiles(SendToServerEvent message, bool imgProcessing)
        {
            // uploadFileName is assigned only in the "File" and "Image" cases. Those are the only
            // places it is read.
            string uploadFileName;
            // For ComposedFileName "Scan1", the temp file is "Scan1.pdf" under the temp folder.
            var tmpFilename = message.ComposedFileName + ".pdf";

            try
            {
                // check if connection exists
                await _webService.TestMetaData(null);

                // Get metaData and save the configured answers
                var metadata = GetMetadata(message);

                // A SelectedRadioButton value that matches none of these cases skips straight to
                // the metadata check after the switch.
                switch (message.SelectedRadioButton)
                {
                    // This case uploads the temp PDF through the web service with a progress
                    // callback that does nothing.
                    case "RenmeNex":
                        // Upload Documents
                        await _webService.UploadAsync(Path.Combine(Path.GetTempPath(), tmpFilename), metadata, (sender, total, sent) => { });

                        // composition export done by timer
                        break;

                    // With image processing, the whole PDF goes out as one stream and one success
                    // message. DeleteOnClose removes the file once that stream is closed.
                    case "File":
                        uploadFileName = Path.Combine(Path.GetTempPath(), tmpFilename);
                        if (SelectedQualetoTemplate?.ImageProcessingEnabled == true)
                        {
                            FileStream upload = new FileStream(uploadFileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
                            await Task.Run(() => PublishReadyToQmlEvent(upload, UploadMessageState.UploadSucceed)); // send ready message to QML
                        }
                        else
                        {
                            // Without image processing, the composed file is split into several
                            // streams, which are sent in order.
                            List<Stream> streams = GetComposedFileStream(uploadFileName); // create Stream

                            for (int y = 0; y < streams.Count; y++)
                            {
                                streams[y].Position = 0; // checked, this is ok.
                                // Only the last stream is marked succeeded; the others mean "next
                                // step". With 3 streams, the states are NextStep, NextStep,
                                // Succeed.
                                UploadMessageState state = y == streams.Count-1 ? UploadMessageState.UploadSucceed : UploadMessageState.UploadNextStep;
                                // The event is awaited before y advances, so the lambda always
                                // reads the current stream.
                                await Task.Run(() => PublishReadyToQmlEvent(streams[y], state)); // send ready message to QML
                                streams[y].Close();
                            }
                        }
                        // The format message is published after all streams have been sent.
                        PublishOutputFormatMessage("PDF");

                        // composition export done by timer
                        break;

                    // The image path publishes the same streams as the file path, but marks each
                    // of them succeeded.
                    case "Image":
                        uploadFileName = Path.Combine(Path.GetTempPath(), tmpFilename);
                        if (SelectedQualetoTemplate?.ImageProcessingEnabled == true)
                        {
                            FileStream upload = new FileStream(uploadFileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose); // this will not upload more then once
                            await Task.Run(() => PublishReadyToQmlEvent(upload, UploadMessageState.UploadSucceed));
                        }
                        else
                        {
                            List<Stream> streams = GetComposedFileStream(uploadFileName); // get Stream

                            for (int y = 0; y < streams.Count; y++)
                            {
                                streams[y].Position = 0; // checked, this is ok.
                                // The event is awaited before y advances, so the lambda reads the
                                // current stream.
                                await Task.Run(() => PublishReadyToQmlEvent(streams[y], UploadMessageState.UploadSucceed)); // Events for Converting pdf file(memory) to jpg(memory) using QML
                                streams[y].Close();
                            }
                        }
                        PublishOutputFormatMessage("JPEG");

                        // composition export done by timer
                        break;
                }

                // After the switch, the template answers are checked against the server again. The
                // result is not used, but a failure still reaches the handler.
                var metadataList = new List<IDictionary<string, string>> { metadata.TemplateQuestions };
                var isConnectionAvailable = await _webService.TestMetaData(metadataList);
            }
            catch (Exception e)
            {
                await HandleUploadException(e);
            }
        }

        /// <summary>
        /// 1st pass to check if doc is valid
        /// 2nd pass to upload
        /// </summary>
        /// <param name="message"></param>
        /// <param name="documents"></param>
        /// <param name="imgProcessing"></param>
        /// <returns></returns>
        private async Task UploadAllOrSelected(SendToServerEvent message, BindableCollection<Document> documents, bool imgProcessing)
        {
            // There is no try block here, so exceptions reach the caller. OutputSettingsCache must
            // have an entry at index 0.
            var templateQuestions = new Dictionary<string, string>();
            _webService.TemplateQuestions.Clear();

            QualetoTemplateBase SelectedQualetoTemplate = _qualetoTemplatesSettings.SelectedTemplate;
            var lastSelectedTemplate = OutputSettingsCache[0].LastTemplateSelected;
            // "Default" stands in as the template name when no template is selected.
            string SelectedTemplateName = "Default";
            if (SelectedQualetoTemplate != null)
            {
                SelectedTemplateName = SelectedQualetoTemplate.TemplateName;
            }

            var SelectedGroupsName = OutputSettingsCache[0].GroupType.ToString();
            // The three keys are written when either name is non-blank. The indexer overwrites any
            // earlier value.
            if (!string.IsNullOrWhiteSpace(SelectedTemplateName) || !string.IsNullOrWhiteSpace(SelectedGroupsName))
            {
                templateQuestions["SelectedTemplateName"] = SelectedTemplateName;
                templateQuestions["LastTemplateSelected"] = lastSelectedTemplate.ToString();
                templateQuestions["SelectedGroupsName"] = SelectedGroupsName;
            }

            // Connector answers are added with Add, so a connector question whose key is already
            // present throws ArgumentException. ConnectorName uses the indexer and overwrites
            // instead.
            var (connectorMetadata, connectorName) = GetConnectorMetadata(message);
            if (connectorMetadata != null && !string.IsNullOrWhiteSpace(connectorName))
            {
                foreach (var kvp in connectorMetadata)
                {
                    templateQuestions.Add(kvp.Key, kvp.Value);
                }
                templateQuestions["ConnectorName"] = connectorName;
            }

            // Only the scalar fields of this metadata are used below. Its own question dictionary
            // is replaced by templateQuestions.
            var metadata = GetMetadata(message);

            if (metadata.Files != null)
            {
                // Each repository file is numbered from zero: "0_Filename", "1_Filename", and so
                // on.
                for (int i = 0; i < metadata.Files.Length; i++)
                {
                    templateQuestions.Add("" + i + "_Filename", metadata.Files[i].FileName);
                }
            }

            // Pairs from the config files are added only in composition mode 0, and a duplicate
            // key throws.
            if (OutputSettingsCache[0].CompositionMode == 0)
            {
                AddMetadataFromFiles(templateQuestions);
            }

            // The new request combines the session fields from GetMetadata with the questions
            // collected here and the session's id and token.
            metadata = new JsonMetadataUploadRequest(metadata.Category, _webService.Session.SessionId, metadata.Department, metadata.TimeStamp, metadata.ClientPid, metadata.DocumentStatus, templateQuestions, _webService.Session.Token);

            // Remove returns false when the key is absent, so this is harmless if no template file
            // was loaded.
            metadata.TemplateQuestions.Remove("LastLoadedTemplateFile");
            var outputsettings = OutputSettingsCache[0];
            // The flags are masked with MethodUpload and compared to MethodWatch. Only when they
            // match are the documents uploaded and exported; otherwise the method ends with
            // nothing sent.
            if ((outputsettings.UploadingMethod & UploadingMethod.MethodUpload) == UploadingMethod.MethodWatch)
            {
                UploadDocumentsViewModel uploadScreen = new UploadDocumentsViewModel(_eventAggregator, _webService);
                foreach (var d in documents) uploadScreen.AddDocument(d, metadata);
                // No template is passed, and the upload covers every document in the collection.
                await uploadScreen.StartUploadAsync(null, outputsettings, _documentManager, documents.ToList());
                ExportDocuments();
            }
        }

        /// <summary>
        /// 1st pass to check if doc is valid
        /// 2nd pass to upload
        /// </summary>
        /// <param name="message"></param>
        /// <param name="documents"></param>
        /// <param name="imgProcessing"></param>
        /// <returns></returns>
        private async Task UploadAllOrSelectedInBackground(SendToServerEvent message, List<Document> documents, bool imgProcessing, QualetoTemplateBase SelectedQualetoTemplate, JsonMetadataUploadRequest metadata, UploadDocumentsViewModel uploadScreen)
        {
            // Only the two server checks run. If TestTemplate throws, TestMetaData is skipped and
            // the handler receives the first failure.
            try
            {
                // test for connectivity and check if all templates are existing on server
                await _webService.TestTemplate(SelectedQualetoTemplate);
                // check if connection exists and if all metadata is available
                await _webService.TestMetaData(new List<IDictionary<string, string>> { metadata.TemplateQuestions });
            }
            catch (Exception e)
            {
                await HandleUploadException(e);
            }
        }

        /// <summary>
        /// Returns a copy of the connector answers, which is an empty dictionary when
        /// ConnectorQuestions is null. It also returns the Value of the first
        /// DVFolderConnectorQuestions entry as the connector name, which both branches read the
        /// same way.
        /// </summary>
        private static (Dictionary<string, string>, string) GetConnectorMetadata(SendToServerEvent message)
        {
            Dictionary<string, string> connectorMetadata = new Dictionary<string, string>();

            if (message.ConnectorQuestions == null)
            {
                return (connectorMetadata, message.DVFolderConnectorQuestions.FirstOrDefault().Value);
            }

            foreach (var kvp in message.ConnectorQuestions)
            {
                connectorMetadata.Add(kvp.Key, kvp.Value);
            }
            return (connectorMetadata, message.DVFolderConnectorQuestions.FirstOrDefault().Value);
        }

        /// <summary>
        /// Builds the request from the current session. DocumentStatus falls back to the
        /// upper-cased incoming status when the web service has none, whether null or empty.
        /// </summary>
        private JsonMetadataUploadRequest GetMetadata(SendToServerEvent message)
        {
            var metadata = new JsonMetadataUploadRequest
            {
                Category = _webService.Session.Category,
                SessionId = _webService.Session.SessionId,
                Department = _webService.Session.Department,
                TimeStamp = _webService.Session.TimeStamp,
                ClientPid = StringResources.GetString(35951),
                Files = RepositoryViewModel.RepositoryFilesPath(),
                DocumentStatus = !string.IsNullOrEmpty(_webService.DocumentStatus) ? _webService.DocumentStatus : Document.StatusIncoming.ToUpper(),
                Token = _webService.Session.Token,
                OperatorName = _webService.Session.OperatorName
            };

            // A new GUID is added under a resource key and formatted with a resource format
            // string, then upper-cased. The message answers below can overwrite it.
            metadata.TemplateQuestions.Add(StringResources.GetString(35972), Guid.NewGuid().ToString(StringResources.GetString(35998)).ToUpperInvariant());

            // Message answers overwrite existing keys, so the last value for a key wins.
            foreach (var kvp in message.TemplateQuestions)
            {
                if (metadata.TemplateQuestions.ContainsKey(kvp.Key))
                {
                    metadata.TemplateQuestions[kvp.Key] = kvp.Value;
                }
                else
                {
                    metadata.TemplateQuestions.Add(kvp.Key, kvp.Value);
                }
            }
            // Annotations are added after the message answers, and the global questions go into
            // the separate menu dictionary.
            AddAnnotationsToMetadata(metadata.TemplateQuestions);

            foreach (var kvp in message.GlobalQuestions)
            {
                if (metadata.MenuTemplateQuestions.ContainsKey(kvp.Key))
                {
                    metadata.MenuTemplateQuestions[kvp.Key] = kvp.Value;
                }
                else
                {
                    metadata.MenuTemplateQuestions.Add(kvp.Key, kvp.Value);
                }
            }
            return (metadata);
        }

        /// <summary>
        /// Add metadata from the loaded config files to the template
        /// </summary>
        /// <param name="templateQuestions"></param>
        private void AddMetadataFromFiles(IDictionary<string, string> templateQuestions)
        {
            // Only repository files flagged IsMetadataFile are read, in repository order. A key
            // repeated across files throws.
            foreach (var selectedTemplateFile in _fileRepository.Files.Where(f => f.IsMetadataFile))
            {
                AddMetadataFromFile(templateQuestions, selectedTemplateFile.FileName);
            }
        }

        /// <summary>
        /// Add metadata from the given config file to the template
        /// </summary>
        /// <param name="templateQuestions"></param>
        /// <param name="fileName"></param>
        private static void AddMetadataFromFile(IDictionary<string, string> templateQuestions, string fileName)
        {
            // The file is read as UTF-8 with byte-order-mark detection and a 40-byte buffer. Every
            // line must parse; a repeated key throws ArgumentException from Add.
            using (var file = File.OpenRead(fileName))
            using (var stream = new StreamReader(file, Encoding.UTF8, true, 40))
            {
                string line;
                while ((line = stream.ReadLine()) != null)
                {
                    templateQuestions.Add(GetPair(line));
                }
            }
        }

        /// <summary>
        /// Parse the line to create a KVP
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private static KeyValuePair<string, string> GetPair(string line)
        {
            // The line is split on ":{". The key is what comes before it, and the value is the
            // Base64 text up to any second ":{". For example, "Name:{SGk=" gives key "Name" and
            // value "Hi". A line without ":{", including an empty line, has no splits[1], so it
            // throws IndexOutOfRangeException.
            var splits = line.Split(new string[] { ":{" }, StringSplitOptions.None);
            return new KeyValuePair<string, string>(splits[0], FromBase64(splits[1]));
        }

        /// <summary>
        /// Convert json string metadata answer from base64 to string
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static string FromBase64(string text)
        {
            // Null passes through as null. Text that is not valid Base64 throws FormatException.
            if (text == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        /// <summary>
        /// Save the layout
        /// </summary>
        /// <param name="fileName"></param>
        private void SaveLayout(string fileName)
        {
            try
            {
                // FileMode.Create truncates any existing layout file, and FileShare.None locks it
                // while the dock writes.
                using (var strm = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    _dock.SaveLayout(strm);
                }
            }
            catch
            {
                //important here we dont want to interupt the application behavior if the save doesnt work, data will be restored next time it is loaded.
            }
        }

        #endregion

        #region composite handling

        /// <summary>
        /// UndoPositions is reset only when opened thumbnails existed. That check must run before
        /// OpenedThumbnails is set to null below.
        /// </summary>
        public void ClearComposition()
        {
            if (OpenedThumbnails != null && OpenedThumbnails.Count > 0)
            {
                UndoPositions = null;
            }
            CompositionThumbnails?.Clear();
            OpenedThumbnails = null;

            UiThreadClearComposeStatus();
        }



        /// <summary>
        /// Save the composition to the given file, set the save format
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="thumbnails"></param>
        /// <param name="saveFormat"></param>
        private async Task SaveComposition(string fileName, IEnumerable<CompositionThumbnailViewModel> thumbnails, SaveFormat saveFormat, bool imageProcessing)
        {
            // The busy status is set before saving. Completed is set after the try/catch, so it is
            // reached whether the save succeeds or fails.
            UiThreadSetCompositeStatus(CompositeStatus.Busy);

            try
            {
                // GetTempFileName creates an empty temp file, and the target extension is appended
                // to its name. For example, "tmpA1.tmp" plus ".pdf" gives "tmpA1.tmp.pdf".
                var tmpFileName = Path.GetTempFileName() + Path.GetExtension(fileName);

                if (await SaveCompositionToTemp(tmpFileName, fileName, thumbnails, saveFormat, imageProcessing))
                {
                    // Only a successful render records the thumbnails, both as OpenedThumbnails
                    // and in the document manager's open composition.
                    OpenedThumbnails = new BindableCollection<CompositionThumbnailViewModel>(thumbnails);
                    _documentManager.OpenComposition.AddRange(thumbnails);
                }
            }
            catch (Exception e)
            {
                // A failure is logged with the exception type name and not rethrown.
                Logger.Error(e, ErrorList.SaveImageFailed(e.GetType().Name));
            }

            UiThreadSetCompositeStatus(CompositeStatus.Completed);
        }

        /// <summary>
        /// Save the composition to the given argument
        /// </summary>
        /// <param name="tmpFileName"></param>
        /// <param name="fileName"></param>
        /// <param name="thumbnails"></param>
        /// <param name="saveFormat"></param>
        /// <returns>Success</returns>
        private async Task<bool> SaveCompositionToTemp(string tmpFileName, string fileName, IEnumerable<CompositionThumbnailViewModel> thumbnails, SaveFormat saveFormat, bool imageProcessing)
        {
            // A null thumbnail sequence reports failure without rendering anything.
            if (thumbnails == null)
            {
                return false;
            }

            // The pages are rendered and written through the engine (RenderPagesAsync).
            return await RenderPagesAsync(tmpFileName, fileName, thumbnails, saveFormat, imageProcessing);
        }

        #endregion

        /// <summary>
        /// Collects the IToolboxItem data contexts of the UserControl elements, in order. Other
        /// element types are skipped, and a data context that is not an IToolboxItem is added as
        /// null.
        /// </summary>
        private static IEnumerable<IToolboxItem> GetToolboxItemData(IEnumerable<UIElement> toolboxItems)
        {
            var toolboxData = new List<IToolboxItem>();

            foreach (UIElement t in toolboxItems)
            {
                var item = t as UserControl;
                if (item == null)
                {
                    continue;
                }
                // DataContext is a dependency property, so it is read through the control's own
                // dispatcher with a synchronous Invoke.
                item.Dispatcher.Invoke(() =>
                {
                    toolboxData.Add(item.DataContext as IToolboxItem);
                });
            }
            return toolboxData;
        }

        /// <summary>
        /// Draws every non-deleted toolbox item onto a copy of the image and returns the copy.
        /// Locations are computed against the source size and truncated to whole pixels.
        /// </summary>
        private static Bitmap ApplyImageAnnotations(Bitmap image, IEnumerable<IToolboxItem> toolboxData, bool isImageProcessing, bool isPdf)
        {
            Bitmap returndBmp = new Bitmap(image.Width, image.Height, image.PixelFormat);
            returndBmp.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            // The clone keeps the source's size, pixel format and resolution, and the caller's
            // bitmap is left untouched.
            returndBmp = (Bitmap)image.Clone();

            // The copy is turned grey when image processing is on, or when the source is an 8bpp
            // indexed image.
            if (isImageProcessing || image.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                returndBmp = DocumentViewerFunctions.GreyColoringImage(returndBmp);
            }

            foreach (var item in toolboxData)
            {
                // Deleted items are skipped without being drawn.
                if (item.IsDeleted)
                {
                    continue;
                }

                // The tuple order is top, left, width, height; the Rectangle below takes left as x
                // and top as y. For example, 10.7, 20.9, 100.2, 50.5 gives Rectangle(20, 10, 100,
                // 50).
                var (top, left, width, height) = item.GetAnnotationGraphicLocation(image.Width, image.Height);

                switch (item)
                {
                    // Signatures, initials and stamps are each drawn as their own bitmap, with the
                    // item's rotation and opacity.
                    case SignatureControlViewModel signature:

                        returndBmp = BitmapHelpers.PerformDrawing(returndBmp, signature.ImageBitmap, new Rectangle((int)left, (int)top, (int)width, (int)height), item.RotationAngle, item.Opacity);

                        break;

                    case InitialsControlViewModel initials:

                        returndBmp = BitmapHelpers.PerformDrawing(returndBmp, initials.ImageBitmap, new Rectangle((int)left, (int)top, (int)width, (int)height), item.RotationAngle, item.Opacity);
                        break;

                    case StampControlViewModel stamp:

                        returndBmp = BitmapHelpers.PerformDrawing(returndBmp, stamp.ImageBitmap, new Rectangle((int)left, (int)top, (int)width, (int)height), item.RotationAngle, item.Opacity);
                        break;

                    // A highlight fills the rectangle with its color, using the item's opacity.
                    case HighlightControlViewModel highlight:

                        returndBmp = BitmapHelpers.PerformDrawing(returndBmp, highlight.Color, new Rectangle((int)left, (int)top, (int)width, (int)height), item.RotationAngle, item.Opacity);
                        break;

                    // A mask always fills with black, whatever the item's color is.
                    case MaskControlViewModel mask:

                        returndBmp = BitmapHelpers.PerformDrawing(returndBmp, System.Drawing.Color.Black, new Rectangle((int)left, (int)top, (int)width, (int)height), item.RotationAngle, item.Opacity);
                        break;

                    case AnnotationControlViewModel annotation:

                        // The annotation text is drawn with its font color and em size over its
                        // background color.
                        returndBmp = BitmapHelpers.PerformDrawingAnnotation(returndBmp, annotation.TextContent, annotation.FontColor, annotation.FontSizeEm, annotation.Color, new Rectangle((int)left, (int)top, (int)width, (int)height), item.RotationAngle, item.Opacity);

                        break;

                    default:
                        // An item of any other type ends the method at once and returns the input
                        // bitmap, not the copy.
                        return image;
                }
            }

            return returndBmp;
        }
    }
}
