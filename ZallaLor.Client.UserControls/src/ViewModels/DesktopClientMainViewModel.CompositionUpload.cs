/*
 * Saves and uploads a composition of page thumbnails, and uploads existing documents. The upload
 * methods build file names and derive metadata from the first selected composition template, then
 * open the upload screen and run the event's callback. When ProcessInBackground is false
 * afterwards, they continue in the "InBackground" methods, which write the pages and hand them to
 * UploadAsync. The per-format save commands go through SaveComposition and the save dialog when
 * thumbnails exist; otherwise they save the queued documents as TIFF and tell the user. File names
 * come from the dialog, the temp directory or the template, and one numbered "_Seite" name is
 * added for each multi-page thumbnail. Dialog calls share _lastPath, and the save and upload paths
 * share Settings.ProcessInBackground.
 */
using Qualeto.Types;
using Caliburn.Micro;
using ZallaLor.Client.Common;
using ZallaLor.Client.Networking;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.WebService.Json.Dto;
using Saraff.Twain;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml.XPath;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;
using Telerik.Windows.Controls.GridView;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        /// <summary>
        /// Gets the rectangle details.
        /// </summary>
        /// <param name="toolboxItem">The toolbox item.</param>
        /// <param name="imageWidth">Width of the image.</param>
        /// <param name="imageHeight">Height of the image.</param>
        private static (double x1, double y1, double x2, double y2) GetRectangleDetails(IToolboxItem toolboxItem, int imageWidth, int imageHeight)
        {
            var x1 = Math.Max(toolboxItem.Left / toolboxItem.Width, toolboxItem.Top / toolboxItem.Width);
            var y1 = Math.Max(toolboxItem.Right / toolboxItem.Width, toolboxItem.Bottom / toolboxItem.Width);
            var y2 = Math.Abs(toolboxItem.Left / toolboxItem.Width - toolboxItem.Top / toolboxItem.Width);
            var x2 = Math.Abs(toolboxItem.Bottom / toolboxItem.Width - toolboxItem.Right / toolboxItem.Width);

            // Only x2 and y2 are capped at the image size. With imageWidth 1000, an x2 of 1200
            // becomes 1000, while x1 and y1 pass through unchanged. Because y2 and x2 are absolute
            // differences, they are never negative.
            x2 = x2 > imageWidth ? imageWidth : x2;
            y2 = y2 > imageHeight ? imageHeight : y2;

            return (x1, y1, x2, y2);
        }

        /// <summary>
        /// Uploads the composition.
        /// </summary>
        private async Task UploadComposition(bool save, SaveFormat saveFormat, bool imageProcessing, SendToServerEvent message)
        {
            // A null list means no base name was obtained, for example when the save dialog is
            // cancelled on the save=true, non-healthcare path. The upload then stops before
            // metadata is built or any screen is shown.
            var fileNames = GetCompositionFileNamesUpload(save, saveFormat);

            if (fileNames == null)
            {
                return;
            }

            #region metadata

            var metadata = new JsonMetadataUploadRequest();
            // Only the first selected composition template is consulted. Without one, the metadata
            // stays a fresh request with every field left unset.
            var template = CompositionTemplates.SelectedCompositionTemplate.FirstOrDefault();

            if (template != null)
            {
                // Properties with no Properties entries are dropped first, so each 1-based Param
                // counts only the remaining ones. For example, a MetadataKeyParam of 2 reads the
                // ValueString of the second kept property. A field gets its default when its Param
                // has no value or no property is kept. A Param of 0, or one above the kept count,
                // makes ElementAt throw.
                var properties = template.MetadataProperty.Where(p => p.Properties?.Length > 0).ToArray();
                metadata = new JsonMetadataUploadRequest
                {
                    Key = template.MetadataKeyParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.MetadataKeyParam.Value - 1)?.ValueString : default,
                    Group = template.MetadataGroupParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.MetadataGroupParam.Value - 1)?.ValueString : default,
                    Sequence = template.MetadataSequenceParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.MetadataSequenceParam.Value - 1)?.ValueString : default,
                    LinkKey = template.LinkMetadataKeyParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.LinkMetadataKeyParam.Value - 1)?.ValueString : default,
                    LinkGroup = template.LinkMetadataGroupParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.LinkMetadataGroupParam.Value - 1)?.ValueString : default,
                    LinkSequence = template.LinkMetadataSequenceParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.LinkMetadataSequenceParam.Value - 1)?.ValueString : default,
                };
            }
            #endregion metadata

            #region upload

            // The upload screen is resolved from the Caliburn IoC container. ToList gives the
            // event and the screen separate list instances with the same names.
            var uploadScreen = IoC.Get<UploadDocumentsViewModel>();
            message.FileNames = fileNames.ToList();
            uploadScreen.FileNames = fileNames.ToList();
            // The screen is navigated to before Handle is awaited, so it is already shown while
            // the event is handled.
            NavigateToSource(uploadScreen);

            await uploadScreen.Handle(message);

            // The authentication area is collapsed only when the app is online and all three
            // partner flags are set. Any other combination leaves it visible.
            uploadScreen.AuthinticationVisibility =
                (AppSettings.IsOnline
                && Settings.Partner.RemoteIntegration
                && Settings.Partner.SignatureRadio
                && Settings.Partner.SignatureFieldsDisplayed)
                ? Visibility.Collapsed
                : Visibility.Visible;

            // The callback receives the screen after Handle and the visibility have been applied.
            // The flag below is read only once the callback has finished.
            await message.Callback.Invoke(uploadScreen);

            // The ?. makes the expression a nullable bool, and the cast throws
            // InvalidOperationException when it is null. The result is stored in the shared
            // Settings object.
            Settings.ProcessInBackground = (bool)(message?.ProcessInBackground);
            // The continuation runs, awaited, only when the flag is false. It receives list copies
            // of the thumbnails and file names, plus the currently selected template.
            if (Settings.ProcessInBackground == false)
                await UploadCompositionInBackground(saveFormat, imageProcessing, message, CompositionThumbnails.ToList(), metadata, SelectedQualetoTemplate, fileNames.ToList(), uploadScreen);
            #endregion upload
        }

        /// <summary>
        /// Uploads the composition in background.
        /// </summary>
        private async Task UploadCompositionInBackground(SaveFormat saveFormat, bool imageProcessing, SendToServerEvent message, List<CompositionThumbnailViewModel> CompositionThumbnails, JsonMetadataUploadRequest metadata, QualetoTemplateBase SelectedQualetoTemplate, IList<string> _fileNames, UploadDocumentsViewModel uploadScreen)
        {
            // These names are built with save=false, so they are fresh temporary paths, and any
            // files already at them are deleted. Here they serve only for the null check; the
            // pages are written to _fileNames.
            var fileNames = GetCompositionFileNamesUploadInBackground(false, saveFormat, CompositionThumbnails, SelectedQualetoTemplate, SelectedQualetoProfile);

            if (fileNames == null)
            {
                return;
            }

            // The composition is written under the names given before they are sent.
            await SaveComposedInBackground(saveFormat, imageProcessing, CompositionThumbnails, _fileNames);

            // The call is not awaited, so this method can return while the upload is still
            // running. It receives the same _fileNames the pages were just written to.
            uploadScreen.UploadAsync(message, CompositionThumbnails, _fileNames.ToList(), metadata);
        }

        /// <summary>
        /// Saves the composed.
        /// </summary>
        /// <param name="save">if set to <c>true</c> [save].</param>
        /// <param name="saveFormat">The save format.</param>
        /// <param name="imageProcessing">if set to <c>true</c> [image processing].</param>
        /// <returns>IList&lt;System.String&gt;.</returns>
        private async Task<IList<string>> SaveComposed(bool save, SaveFormat saveFormat, bool imageProcessing)
        {
            // Names come from the same builder the upload path uses, so with save=false any files
            // already at those names are removed first.
            var fileNames = GetCompositionFileNamesUpload(save, saveFormat);

            // Only thumbnails with a non-zero Rotation are written, each to the next name in
            // order. With three thumbnails where the first and third are rotated, those two go to
            // fileNames[0] and fileNames[1].
            var query = CompositionThumbnails.Where(ctvm => ctvm.Rotation != 0);

            if (query.Any())
            {
                var i = 0;
                foreach (var compositionThumbnailViewModel in query)
                {
                    if (imageProcessing)
                    {
                        compositionThumbnailViewModel.Image.Save(fileNames[i], ImageFormat.Tiff);
                    }
                    else
                    {
                        compositionThumbnailViewModel.Image.Save(fileNames[i], ImageFormat.Tiff);
                    }
                    i++;
                }
            }

            // The whole name list is returned, even when fewer images were written than there are
            // names.
            return fileNames;
        }

        /// <summary>
        /// Saves the composed in background.
        /// </summary>
        /// <param name="saveFormat">The save format.</param>
        /// <param name="imageProcessing">if set to <c>true</c> [image processing].</param>
        /// <returns>IList&lt;System.String&gt;.</returns>
        private async Task<IList<string>> SaveComposedInBackground(SaveFormat saveFormat, bool imageProcessing, List<CompositionThumbnailViewModel> CompositionThumbnails, IList<string> fileNames)
        {
            // The pages go through the workspace's renderer in the chosen format, split at separator
            // pages over the file names.
            await SaveThumbnailsAsync(CompositionThumbnails, fileNames, saveFormat, imageProcessing);
            // The list it received is returned as is, so callers see the same names the pages were
            // written under.
            return fileNames;
        }

        /// <summary>
        /// Clears the answers and documents.
        /// </summary>
        private void ClearAnswersAndDocuments()
        {
            // The clear-answers toolbar event is published only when batch answers exist, and the
            // publish is not awaited.
            if (SendBatchAnswers.Any())
                _eventAggregator.PublishOnUIThreadAsync(new ToolbarButtonEvent(this, ToolbarButtonEvent.Button.ClearAnswers, null));

            SelectAnswerDocument(true);

            // The questions screen is navigated to only when the single-document tab is the
            // selected one.
            if (SelectedAidocumentTab == AidocumentTabs.AITAB_SINGLE)
                NavigateToSource(IoC.Get<IQuestionsScreen>());
        }

        /// <summary>
        /// Uploads the document.
        /// </summary>
        private async Task UploadDocument(List<Document> documents, SendToServerEvent message)
        {
            #region ExistingDocumentMetadataExists

            // Names for the existing documents come from the event. A null result ends the upload
            // before metadata is built or a screen is opened.
            var fileNames = GetExistingCompositionFileNames(message);

            if (fileNames == null)
            {
                return;
            }
            #endregion ExistingDocumentMetadataExists

            #region metadata

            var metadata = new JsonMetadataUploadRequest();
            var template = CompositionTemplates.SelectedCompositionTemplate.FirstOrDefault();

            if (template != null)
            {
                // Same rule as in UploadComposition: each 1-based Param indexes the template
                // properties that have entries, and an absent Param leaves its field at the
                // default.
                var properties = template.MetadataProperty.Where(p => p.Properties?.Length > 0).ToArray();
                metadata = new JsonMetadataUploadRequest
                {
                    Key = template.MetadataKeyParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.MetadataKeyParam.Value - 1)?.ValueString : default,
                    Group = template.MetadataGroupParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.MetadataGroupParam.Value - 1)?.ValueString : default,
                    Sequence = template.MetadataSequenceParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.MetadataSequenceParam.Value - 1)?.ValueString : default,
                    LinkKey = template.LinkMetadataKeyParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.LinkMetadataKeyParam.Value - 1)?.ValueString : default,
                    LinkGroup = template.LinkMetadataGroupParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.LinkMetadataGroupParam.Value - 1)?.ValueString : default,
                    LinkSequence = template.LinkMetadataSequenceParam.HasValue && properties.Length > 0 ?
                        properties?.ElementAt(template.LinkMetadataSequenceParam.Value - 1)?.ValueString : default,
                };
            }
            #endregion metadata

            #region upload

            var uploadScreen = IoC.Get<UploadDocumentsViewModel>();
            // Every document is added with the same metadata object built above.
            documents.ToList().ForEach(d => uploadScreen.AddDocument(d, metadata));
            NavigateToSource(uploadScreen);

            await uploadScreen.Handle(message);

            // The authentication area is hidden only when online with all three partner flags set,
            // as in UploadComposition.
            uploadScreen.AuthinticationVisibility = AppSettings.IsOnline && Settings.Partner.RemoteIntegration && Settings.Partner.SignatureRadio && Settings.Partner.SignatureFieldsDisplayed ? Visibility.Collapsed : Visibility.Visible;

            await message.Callback.Invoke(uploadScreen);

            // The cast throws when ProcessInBackground is null. The continuation below runs only
            // when the value is false.
            Settings.ProcessInBackground = (bool)(message?.ProcessInBackground);
            if (Settings.ProcessInBackground == false)
                await UploadDocumentInBackground(documents, message, SelectedQualetoTemplate, metadata, uploadScreen);
            #endregion upload
        }

        /// <summary>
        /// Uploads the document in background.
        /// </summary>
        private async Task UploadDocumentInBackground(List<Document> documents, SendToServerEvent message, QualetoTemplateBase SelectedQualetoTemplate, JsonMetadataUploadRequest metadata, UploadDocumentsViewModel uploadScreen)
        {
            #region ExistingDocumentMetadataExists

            // The names are recomputed from the event using the template passed in and the view
            // model's current SelectedQualetoProfile.
            var fileNames = GetExistingCompositionFileNamesInBackground(message, SelectedQualetoTemplate, SelectedQualetoProfile);

            if (fileNames == null)
            {
                return;
            }

            #endregion ExistingDocumentMetadataExists

            // The upload is not awaited. The documents and the recomputed names are handed over
            // together with the shared metadata.
            uploadScreen.UploadAsync(message, documents, fileNames, metadata);
        }

        #region

        /// <summary>
        /// Saves the searchable PDF composition.
        /// </summary>
        /// <param name="obj"></param>
        public async void SaveSearchablePdfComposition(object obj)
        {
            #region 

            // While offline, this command is refused in the three listed application modes. In
            // other modes it goes on even when offline.
            if ((!AppSettings.IsOnline) && ((AppSettings.ApplicationMode == EnumApplicationMode.Healthcare) || (AppSettings.ApplicationMode == EnumApplicationMode.Insurance) || (AppSettings.ApplicationMode == EnumApplicationMode.TaxBureau)))
            {
                int intUE_DOCSCANNER_DLG_OCR_WARNING = 946;
                string UE_DOCSCANNER_DLG_OCR_WARNING = "Es wurde keine Verbindung zum jeweiligen Server erkannt.\r\n\r\nDieser Vorgang ist im "+
                            "Offline-Modus nicht möglich!";
                // The number and the literal text go to ResourceReader.GetResourceString, and its
                // result is the text the message box shows.
                UE_DOCSCANNER_DLG_OCR_WARNING = ResourceReader.GetResourceString(intUE_DOCSCANNER_DLG_OCR_WARNING, UE_DOCSCANNER_DLG_OCR_WARNING);

                MessageBox.Show(UE_DOCSCANNER_DLG_OCR_WARNING, "Brightfield Software", MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            // The result is true when no thumbnail has IsBitonal set, and also when there are no
            // thumbnails at all. So an empty composition always ends here, and the later checks
            // only ever see a non-empty list with at least one flagged thumbnail.
            if (CompositionThumbnails.All(ctv => ctv.IsBitonal == false)) // jpeg
            {
                int intUE_DOCSCANNER_DLG_OCR_WARNING = 946;
                string UE_DOCSCANNER_DLG_OCR_WARNING = "Dokumenten im JPEG-Format können nicht importiert werden.\r\n\r\n"+
                    "Voraussetzungen für einen erfolgreichen Import:\r\n1. Das Dokument muss im TIFF-Format vorliegen.\r\n2. Das"+
                    " Dokument muss OCR-fähig sein. Für OCR-fähige Dokumente nutzen Sie bitte den Filter u‌licher; OCR-fähig."+
                    "\r\n3. Ein Upload darf im Dokument keinen Sicherheitsgrad aufweisen.\r\n4. Ein Upload muss ein Bit-Image "+
                    "aufweisen (SW-Bild 1bpp).\r\n3. Für OCR-fähige TIFF-Dateien mit Bit-Image wählen Sie bitte im Kontextmenü "+
                    "des Dokuments die Funktion Original OCR-fähig nach Qualeto importieren...";
                // The same number and lookup are used here as in the offline check, with this text
                // passed instead.
                UE_DOCSCANNER_DLG_OCR_WARNING = ResourceReader.GetResourceString(intUE_DOCSCANNER_DLG_OCR_WARNING, UE_DOCSCANNER_DLG_OCR_WARNING);

                MessageBox.Show(UE_DOCSCANNER_DLG_OCR_WARNING, "Brightfield Software", MessageBoxButton.OK, MessageBoxImage.Information);

                return;
            }

            if (CompositionThumbnails.Any(ctv => ctv.IsBitonal) == false)
            {
                DocumentQueue.Clear();
                NotifyOfPropertyChange(() => InfoMessage);
                // SaveDocuments is started without being awaited, so the message box is shown while the save is still running.
                SaveDocuments(SaveFormat.SearchablePdf);

                int intUE_DOCSCANNER_DLG_OCR_WARNING = 946;
                string UE_DOCSCANNER_DLG_OCR_WARNING = "Es wurde kein OCR-fähiges Originaldokument gefunden.\r\n\r\nDas eingescannte "+
                        "Dokument wurde unter dem Original Dokumentnamen auf Ihrem PC abgelegt.";
                UE_DOCSCANNER_DLG_OCR_WARNING = ResourceReader.GetResourceString(intUE_DOCSCANNER_DLG_OCR_WARNING, UE_DOCSCANNER_DLG_OCR_WARNING);

                MessageBox.Show(UE_DOCSCANNER_DLG_OCR_WARNING, "Brightfield Software", MessageBoxButton.OK, MessageBoxImage.Information);

                return;
            }
            #endregion upload

            #region fileNames

            // With thumbnails present, the composition is saved as a searchable PDF through the
            // save dialog path, and the command ends there.
            if (CompositionThumbnails.Any())
            {
                await SaveComposition(SaveFormat.SearchablePdf);

                return;
            }

            if (CompositionThumbnails.All(ctv => ctv.IsBitonal == false)) // jpeg
            {
                int intUE_DOCSCANNER_DLG_OCR_WARNING = 946;
                string UE_DOCSCANNER_DLG_OCR_WARNING = "Dokumenten im JPEG-Format können nicht importiert werden.\r\n\r\nVoraussetzungen "+
                    "für einen erfolgreichen Import:\r\n1. Das Dokument muss im TIFF-Format vorliegen.\r\n2. Das Dokument muss "+
                    "OCR-fähig sein. Für OCR-fähige Dokumente nutzen Sie bitte den Filter u‌licher; OCR-fähig.\r\n3. Ein Upload "+
                    "darf im Dokument keinen Sicherheitsgrad aufweisen.\r\n4. Ein Upload muss ein Bit-Image aufweisen (SW-Bild 1bpp"+
                    ").\r\n3. Für OCR-fähige TIFF-Dateien mit Bit-Image wählen Sie bitte im Kontextmenü des Dokuments die Funktion "+
                    "Original OCR-fähig nach Qualeto importieren...";
                UE_DOCSCANNER_DLG_OCR_WARNING = ResourceReader.GetResourceString(intUE_DOCSCANNER_DLG_OCR_WARNING, UE_DOCSCANNER_DLG_OCR_WARNING);

                MessageBox.Show(UE_DOCSCANNER_DLG_OCR_WARNING, "Brightfield Software", MessageBoxButton.OK, MessageBoxImage.Information);

                return;
            }

            #endregion fileNames

            // The queue is cleared before InfoMessage's change is raised, so bound views re-read
            // the message after the clear. SaveDocuments is then started without being awaited.
            DocumentQueue.Clear();
            NotifyOfPropertyChange(() => InfoMessage);
            SaveDocuments(SaveFormat.SearchablePdf);
        }

        /// <summary>
        /// Saves the PDF composition.
        /// </summary>
        /// <param name="obj"></param>
        public async void SavePdfComposition(object obj)
        {
            #region fileNames
            // After an awaited save there is no return, so the empty-list check below still runs
            // once the save completes.
            if (CompositionThumbnails.Any())
            {
                await SaveComposition(SaveFormat.Pdf);
            }

            // When there are no thumbnails, the queued documents are saved as TIFF instead of PDF
            // and the user is told so. SaveDocuments is not awaited, so the message can appear
            // while it runs.
            if (!CompositionThumbnails.Any())
            {
                DocumentQueue.Clear();
                NotifyOfPropertyChange(() => InfoMessage);
                SaveDocuments(SaveFormat.Tiff);

                int intUE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_8 = 761;
                string UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_8 = "Das Original Qualeto-Dokument liegt im TIFF-Format vor. "+
                            "\r\n\r\nErstellt wird daher ein TIFF-Dokument.";
                // The lookup receives this command's own number and text, and its result replaces
                // the text shown.
                UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_8 = 
                        ResourceReader.GetResourceString(intUE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_8,
                        UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_8);

                MessageBox.Show(UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_8, "Brightfield Software", 
                    MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }
            #endregion fileNames
        }


        /// <summary>
        /// Saves the docx composition.
        /// </summary>
        /// <param name="obj"></param>
        public async void SaveDocxComposition(object obj)
        {
            #region fileNames

            // With thumbnails, the DOCX save goes through the dialog path, and the command returns
            // once it completes.
            if (CompositionThumbnails.Any())
            {
                await SaveComposition(SaveFormat.Docx);
                return;
            }

            if (!CompositionThumbnails.Any())
            {
                // An empty composition falls back to saving the queued documents as TIFF.
                // InfoMessage is refreshed after the queue is cleared.
                DocumentQueue.Clear();
                NotifyOfPropertyChange(() => InfoMessage);
                SaveDocuments(SaveFormat.Tiff);

                int intUE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_10 = 763;
                string UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_10 = "Das Original Qualeto-Dokument liegt im TIFF-Format "+
                                "vor. \r\n\r\nErstellt wird daher ein TIFF-Dokument.";
                // The resource lookup gets its own number here, paired with the same kind of TIFF
                // notice.
                UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_10 = 
                        ResourceReader.GetResourceString(intUE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_10,
                        UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_10);

                MessageBox.Show(UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_10, "Brightfield Software", 
                    MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }
            #endregion fileNames

            var fileNames = GetCompositionFileNamesUpload(false, SaveFormat.Docx);

            if (fileNames == null)
            {
                return;
            }

            DocumentQueue.Clear();
            NotifyOfPropertyChange(() => InfoMessage);
            SaveDocuments(SaveFormat.Docx);
        }

        /// <summary>
        /// Saves the xlsx composition.
        /// </summary>
        /// <param name="obj"></param>
        public async void SaveXlsxComposition(object obj)
        {
            #region fileNames

            // With thumbnails, the XLSX save goes through the dialog path, and the command returns
            // once it completes.
            if (CompositionThumbnails.Any())
            {
                await SaveComposition(SaveFormat.Xlsx);
                return;
            }

            if (!CompositionThumbnails.Any())
            {
                // Without thumbnails, the queue is cleared and the documents are saved as TIFF,
                // not awaited, before the notice is shown.
                DocumentQueue.Clear();
                NotifyOfPropertyChange(() => InfoMessage);
                SaveDocuments(SaveFormat.Tiff);

                int intUE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_9 = 762;
                string UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_9 = "Das Original Qualeto-Dokument liegt im TIFF-Format "+
                                "vor. \r\n\r\nErstellt wird daher ein TIFF-Dokument.";
                // The resource lookup here uses this command's own number together with the
                // literal notice.
                UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_9 = 
                        ResourceReader.GetResourceString(intUE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_9,
                        UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_9);

                MessageBox.Show(UE_DOCSCANNER_DLG_USERCONTROL_UORIGINAL_BREVURL_WARNING_9, "Brightfield Software",
                    MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }
            #endregion fileNames

            var fileNames = GetCompositionFileNamesUpload(false, SaveFormat.Xlsx);

            if (fileNames == null)
            {
                return;
            }

            DocumentQueue.Clear();
            NotifyOfPropertyChange(() => InfoMessage);
            SaveDocuments(SaveFormat.Xlsx);
        }

        /// <summary>
        /// Saves the composition.
        /// </summary>
        /// <param name="saveFormat">The save format.</param>
        private async Task SaveComposition(SaveFormat saveFormat)
        {
            // GetCompositionFileNames asks for the target in the save dialog, and that choice is the
            // one used for the page names. A cancel, or a blocked drive, aborts.
            var fileNames = GetCompositionFileNames(saveFormat);

            if (fileNames == null)
            {
                return;
            }

            // Image processing is on for every format except Pdf. For example, Docx passes true
            // and Pdf passes false.
            await ProcessSaveComposition(fileNames.ToList(), saveFormat, !saveFormat.Equals(SaveFormat.Pdf));
        }

        /// <summary>
        /// Processes the save composition.
        /// </summary>
        /// <param name="fileNames">The file names.</param>
        /// <param name="saveFormat">The save format.</param>
        /// <param name="imgProcessing">if set to <c>true</c> [img processing].</param>
        private async Task ProcessSaveComposition(IList<string> fileNames, SaveFormat saveFormat, bool imgProcessing)
        {
            // Every save sets the shared flag to true, overwriting whatever value an earlier
            // upload left there.
            Settings.ProcessInBackground = true;
            // A list copy of the thumbnails is passed, so items added to or removed from the
            // collection during the save do not change which pages are written.
            await ProcessSaveCompositionInBackground(fileNames, saveFormat, imgProcessing, CompositionThumbnails.ToList());
        }

        /// <summary>
        /// Processes the save composition in background.
        /// </summary>
        /// <param name="fileNames">The file names.</param>
        /// <param name="saveFormat">The save format.</param>
        /// <param name="imgProcessing">if set to <c>true</c> [img processing].</param>
        private async Task ProcessSaveCompositionInBackground(IList<string> fileNames, SaveFormat saveFormat, bool imgProcessing, List<CompositionThumbnailViewModel> CompositionThumbnails)
        {
            // The result is not used. This call writes the composition to the file names.
            var _fileNames = (await SaveComposedInBackground(saveFormat, imgProcessing, CompositionThumbnails, fileNames)).ToArray();
        }

        /// <summary>
        /// Gets the composition file names.
        /// </summary>
        /// <param name="saveFormat">The save format.</param>
        private IList<string> GetCompositionFileNames(SaveFormat saveFormat)
        {
            // A null or empty name from the dialog becomes a null list, which callers treat as a
            // signal to stop.
            var fileName = GetCompositionFileName(saveFormat);

            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            var fileNames = new List<string>();
            // Each MultiPageZoomedImage thumbnail adds one name, numbered 1 to count+1. For
            // example, report.pdf in folder D with two such thumbnails gives D\report_Seite1.pdf,
            // D\report_Seite2.pdf and D\report_Seite3.pdf. With none, the chosen name is used
            // once, unchanged.
            var multiPageCount = CompositionThumbnails.Count(c => c.Type == ThumbnailType.MultiPageZoomedImage);
            if (multiPageCount == 0)
            {
                fileNames.Add(fileName);
            }
            else
            {
                var directory = Path.GetDirectoryName(fileName);
                // extension holds the file name without its extension, and ext holds the extension
                // with its dot. Both are reused for every numbered name.
                var extension = Path.GetFileNameWithoutExtension(fileName);
                var ext = Path.GetExtension(fileName);
                for (int i = 1; i <= multiPageCount + 1; i += 1)
                {
                    var file = string.Format("{0}_Seite{1}{2}", extension, i, ext);
                    // When the chosen name has no directory part, the bare numbered name is added
                    // without combining.
                    fileNames.Add(string.IsNullOrEmpty(directory) ? file : Path.Combine(directory, file));
                }
            }
            return fileNames;
        }

        /// <summary>
        /// Gets the name of the upload file
        /// </summary>
        /// <returns></returns>
        private string GetUploadFileName(bool save, SaveFormat saveFormat)
        {
            if (IsHealthcareMode(SelectedQualetoTemplate))
            {
                // Without save, the name is the default temp directory, a new GUID and the
                // format's extension, so every call gives a new path. The directory is joined with
                // no separator, so it must already end in one.
                if (!save)
                {
                    return string.Format("{0}{1}{2}", AppSettings.DefaultTempDirectory, 
                        Guid.NewGuid(), GetSaveFormat(saveFormat));
                }

                // With save in healthcare mode, no dialog is shown. The name is UploadDbName, a
                // backslash, UploadTableIndexField, an underscore, a GUID and the extension.
                return string.Format("{0}\\{1}_{2}{3}", SelectedQualetoTemplate.UploadDbName,
                    SelectedQualetoTemplate.UploadTableIndexField, Guid.NewGuid(), GetSaveFormat(saveFormat));
            }
            else
            {
                // The locked default profile directory is created if it is missing, in both the
                // save and no-save branches.
                if (!Directory.Exists(Settings.LockedDefaultProfileDirectory))
                {
                    Directory.CreateDirectory(Settings.LockedDefaultProfileDirectory);
                }

                if (!save)
                {
                    return string.Format("{0}{1}{2}", AppSettings.DefaultTempDirectory, 
                        Guid.NewGuid(), GetSaveFormat(saveFormat));
                }

                // Only this branch shows the save dialog, so only this branch can return null.
                return GetCompositionFileName(saveFormat);
            }
        }

        /// <summary>
        /// Gets the name of the upload file
        /// </summary>
        /// <returns></returns>
        private string GetUploadFileNameInBackground(bool save, SaveFormat saveFormat, QualetoTemplateBase SelectedQualetoTemplate, QualetoProfileBase SelectedQualetoProfile)
        {
            // The branches are the same as in GetUploadFileName, but the template and profile come
            // from the caller instead of the view model.
            if (IsHealthcareMode(SelectedQualetoTemplate))
            {
                if (!save)
                {
                    return string.Format("{0}{1}{2}", AppSettings.DefaultTempDirectory, 
                        Guid.NewGuid(), GetSaveFormat(saveFormat));
                }

                return string.Format("{0}\\{1}_{2}{3}", SelectedQualetoTemplate.UploadDbName,
                    SelectedQualetoTemplate.UploadTableIndexField, Guid.NewGuid(), GetSaveFormat(saveFormat));
            }
            else
            {
                if (!Directory.Exists(Settings.LockedDefaultProfileDirectory))
                {
                    Directory.CreateDirectory(Settings.LockedDefaultProfileDirectory);
                }

                if (!save)
                {
                    return string.Format("{0}{1}{2}", AppSettings.DefaultTempDirectory, 
                        Guid.NewGuid(), GetSaveFormat(saveFormat));
                }

                // The dialog variant used here skips the duplicate-name renaming that
                // GetCompositionFileName performs.
                return GetCompositionFileNameInBackground(saveFormat, SelectedQualetoProfile);
            }
        }

        /// <summary>
        /// Gets the save format.
        /// </summary>
        /// <param name="saveFormat">The save format.</param>
        /// <returns>System.String.</returns>
        private static string GetSaveFormat(SaveFormat saveFormat)
        {
            // Bmp maps to .bmp and Pdf to .pdf. Every other value, Jpeg, Docx and Xlsx included,
            // maps to .tif.
            switch (saveFormat)
            {
                case SaveFormat.Tiff:
                    return ".tif";
                case SaveFormat.Jpeg:
                    return ".tif";
                case SaveFormat.Bmp:
                    return ".bmp";
                case SaveFormat.Pdf:
                    return ".pdf";
                default:
                    return ".tif";
            }
        }

        /// <summary>
        /// Gets the name of the upload file names.
        /// </summary>
        /// <param name="saveFormat">The save format.</param>
        private IList<string> GetCompositionFileNamesUpload(bool save, SaveFormat saveFormat)
        {
            // The base name can come from the temp directory, the template or the dialog,
            // depending on mode and save. Only the dialog can yield null here.
            var fileName = GetUploadFileName(save, saveFormat);

            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            var fileNames = new List<string>();
            // One extra numbered name is added for each multi-page thumbnail, exactly as in
            // GetCompositionFileNames.
            var multiPageCount = CompositionThumbnails.Count(c => c.Type == ThumbnailType.MultiPageZoomedImage);
            if (multiPageCount == 0)
            {
                fileNames.Add(fileName);
            }
            else
            {
                var directory = Path.GetDirectoryName(fileName);
                var extension = Path.GetFileNameWithoutExtension(fileName);
                var ext = Path.GetExtension(fileName);
                for (int i = 1; i <= multiPageCount + 1; i += 1)
                {
                    var file = string.Format("{0}_Seite{1}{2}", extension, i, ext);
                    fileNames.Add(string.IsNullOrEmpty(directory) ? file : Path.Combine(directory, file));
                }
            }
            // For temporary names (save false), any file already at a computed name is deleted
            // before the names are returned. With save true, existing files are left alone here.
            if (!save)
            {
                foreach (var item in fileNames.Where(File.Exists))
                {
                    FileHelpers.DeleteFile(item);
                }
            }
            return fileNames;
        }

        /// <summary>
        /// This works like GetCompositionFileNamesUpload, with the same naming and deletion rules.
        /// It counts multi-page thumbnails in the list it is given, not in the view model's
        /// collection.
        /// </summary>
        private IList<string> GetCompositionFileNamesUploadInBackground(bool save, SaveFormat saveFormat, List<CompositionThumbnailViewModel> CompositionThumbnails, QualetoTemplateBase SelectedQualetoTemplate, QualetoProfileBase SelectedQualetoProfile)
        {
            var fileName = GetUploadFileNameInBackground(save, saveFormat, SelectedQualetoTemplate, SelectedQualetoProfile);

            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            var fileNames = new List<string>();
            var multiPageCount = CompositionThumbnails.Count(c => c.Type == ThumbnailType.MultiPageZoomedImage);
            if (multiPageCount == 0)
            {
                fileNames.Add(fileName);
            }
            else
            {
                var directory = Path.GetDirectoryName(fileName);
                var extension = Path.GetFileNameWithoutExtension(fileName);
                var ext = Path.GetExtension(fileName);
                for (int i = 1; i <= multiPageCount + 1; i += 1)
                {
                    var file = string.Format("{0}_Seite{1}{2}", extension, i, ext);
                    fileNames.Add(string.IsNullOrEmpty(directory) ? file : Path.Combine(directory, file));
                }
            }
            if (!save)
            {
                foreach (var item in fileNames.Where(File.Exists))
                {
                    FileHelpers.DeleteFile(item);
                }
            }
            return fileNames;
        }

        /// <summary>
        /// Gets the name of the composition file.
        /// </summary>
        /// <param name="saveFormat">The save format.</param>
        /// <returns>System.String.</returns>
        private string GetCompositionFileName(SaveFormat saveFormat)
        {
            // Set only when the chosen name clashes with a document to save; it names the old file
            // in the notice.
            string previousFileName = "";

            string fileName = String.Empty;

            // With a profile, the dialog's initial name is _lastPath when PathUnlocked holds for
            // the profile's default folder, and that folder otherwise. Without a profile it starts
            // empty.
            if (SelectedQualetoProfile != null)
                fileName = PathUnlocked(SelectedQualetoProfile.CompositionDefaultFolder) ? _lastPath : SelectedQualetoProfile.CompositionDefaultFolder;

            // The dialog opens at My Computer. DefaultExt follows the format, with every format
            // other than Tiff, Jpeg, Bmp and Pdf falling back to tif.
            var saveFileDialog = new RadSaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer),
                FileName = fileName,
                ExpandToCurrentDirectory = false,
                Filter = "TIF (*.tif)|*.tif|JPG (*.jpg)|*.jpg|BMP (*.bmp)|*.bmp|PDF (*.pdf)|*.pdf|DOCX (*.docx)|*.docx|XLSX (*.xlsx)|*.xlsx",
                DefaultExt = saveFormat == SaveFormat.Tiff ? "tif" : saveFormat == SaveFormat.Jpeg ? "jpg" : saveFormat == SaveFormat.Bmp ? "bmp" : saveFormat == SaveFormat.Pdf ? "pdf" : "tif"
            };

            // While the dialog is open, this handler cancels navigation into any directory whose
            // name is in the filter list.
            saveFileDialog.DirectoryRequesting += Dialog_DirectoryRequesting;

            var result = saveFileDialog.ShowDialog();

            // A null or false dialog result counts as a cancel and yields null.
            if (!result.HasValue || result == false)
            {
                return null;
            }

            string directoryName = Path.GetDirectoryName(saveFileDialog.FileName);

            // After the dialog, the chosen directory is refused with a warning when it starts with
            // any filtered entry. This is a prefix match, unlike the exact match in the navigation
            // handler.
            if (ZallaLor.Client.UserControls.Helpers.GroupPolicyDrive.DrivesToFilter.Any(directoryName.StartsWith))
            {
                MessageBox.Show(FS_SaveFailed, ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }

            // A clash means the name is already in DocumentToSave. The name is then rebuilt as
            // base, an opening bracket and position, with position counted from matching files
            // that contain a bracket. For example, scan.tif with scan.tif and scan(1.tif on disk
            // gives position 2 and the name scan(2.tif.
            if (DocumentToSave.Any(p => p.Path == saveFileDialog.FileName))
            {
                int position = 1;
                string fileNameShort = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
                bool hasPosition = fileNameShort.Contains("(");
                // A name that already contains a bracket is cut at the first one, so scan(2 yields
                // the base scan.
                string baseName = hasPosition ? fileNameShort.Split(new[] { "(" }, StringSplitOptions.None)[0] : fileNameShort;

                string[] directoryFiles = Directory.GetFiles(directoryName, string.Concat(baseName, "*", Path.GetExtension(saveFileDialog.FileName)));

                for (int i = 0; i < directoryFiles.Length; i++)
                {
                    if (Path.GetFileNameWithoutExtension(directoryFiles[i]).Contains("("))
                    {
                        position++;
                    }
                }

                previousFileName = Path.GetFileName(saveFileDialog.FileName);

                saveFileDialog.FileName = string.Concat(directoryName, "\\", baseName, "(", position.ToString(), Path.GetExtension(saveFileDialog.FileName));

                MessageBox.Show(string.Format(FS_FileExists, previousFileName, Path.GetFileName(saveFileDialog.FileName)), ProductName);
            }
            // The directory is remembered for the next dialog, where it can become the initial
            // name.
            _lastPath = directoryName;

            var selectedFileName = saveFileDialog.FileName;

            // An existing file at the final name is deleted before the name is returned, so the
            // caller writes to a free path.
            if (File.Exists(selectedFileName))
            {
                FileHelpers.DeleteFile(selectedFileName);
            }

            return selectedFileName;
        }

        /// <summary>
        /// Gets the name of the composition file.
        /// </summary>
        /// <param name="saveFormat">The save format.</param>
        /// <returns>System.String.</returns>
        private string GetCompositionFileNameInBackground(SaveFormat saveFormat, QualetoProfileBase SelectedQualetoProfile)
        {
            // Like GetCompositionFileName, but the profile is a parameter and there is no renaming
            // against DocumentToSave.
            string fileName = string.Empty;

            if (SelectedQualetoProfile != null)
                fileName = PathUnlocked(SelectedQualetoProfile.CompositionDefaultFolder) ? _lastPath : SelectedQualetoProfile.CompositionDefaultFolder;

            var saveFileDialog = new RadSaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer),
                FileName = fileName,
                ExpandToCurrentDirectory = false,
                Filter = "TIF (*.tif)|*.tif|JPG (*.jpg)|*.jpg|BMP (*.bmp)|*.bmp|PDF (*.pdf)|*.pdf|DOCX (*.docx)|*.docx|XLSX (*.xlsx)|*.xlsx",
                DefaultExt = saveFormat == SaveFormat.Tiff ? "tif" : saveFormat == SaveFormat.Jpeg ? "jpg" : saveFormat == SaveFormat.Bmp ? "bmp" : saveFormat == SaveFormat.Pdf ? "pdf" : "tif"
            };

            saveFileDialog.DirectoryRequesting += Dialog_DirectoryRequesting;

            var result = saveFileDialog.ShowDialog();

            if (!result.HasValue || result == false)
            {
                return null;
            }

            string directoryName = Path.GetDirectoryName(saveFileDialog.FileName);

            // The same prefix check as the foreground dialog runs here; a match is refused with a
            // warning and yields null.
            if (ZallaLor.Client.UserControls.Helpers.GroupPolicyDrive.DrivesToFilter.Any(directoryName.StartsWith))
            {
                MessageBox.Show(FS_SaveFailed, ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }

            // This writes the same _lastPath field the foreground dialog reads.
            _lastPath = directoryName;

            var selectedFileName = saveFileDialog.FileName;

            if (File.Exists(selectedFileName))
            {
                FileHelpers.DeleteFile(selectedFileName);
            }

            return selectedFileName;
        }

        /// <summary>
        /// Handles the DirectoryRequesting event of the Dialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DirectoryRequestingEventArgs"/> instance containing the event data.</param>
        private static void Dialog_DirectoryRequesting(object sender, DirectoryRequestingEventArgs e)
        {
            // Without a filter list, no directory is blocked.
            if (ZallaLor.Client.UserControls.Helpers.GroupPolicyDrive.DrivesToFilter == null)
            {
                return;
            }

            // Navigation is cancelled only when the directory's Name exactly equals a filtered
            // entry.
            e.Cancel = ZallaLor.Client.UserControls.Helpers.GroupPolicyDrive.DrivesToFilter.Contains(e.Directory.Name);
        }

        /// <summary>
        /// Occurs when the <see cref="T:Caliburn.Micro.Screen" /> is deactivated.
        /// </summary>
        public override event EventHandler<DeactivationEventArgs> Deactivated
        {
            // Handlers are passed straight to the base Screen event, unchanged.
            add { base.Deactivated += value; }
            remove { base.Deactivated -= value; }
        }
        #endregion

        public void LoadDock(string fileName)
        {
            // Without a dock control, nothing is loaded.
            if (_dock == null)
            {
                return;
            }

            try
            {
                // A missing layout file is skipped silently, leaving the current layout in place.
                if (!File.Exists(fileName))
                {
                    return;
                }

                // The stream is opened with FileMode.Open and disposed after LoadLayout returns or
                // throws.
                using (var file = new FileStream(fileName, FileMode.Open))
                {
                    _dock.LoadLayout(file);
                }
            }
            catch (Exception exception)
            {
                // Any failure is logged as a warning and shown in full to the user, and the method
                // returns normally.
                Logger.Warn(exception.ToString());
                MessageBox.Show(exception.ToString(), null, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        public void SelectDefaultProfile()
        {
            // Picks the first profile whose name equals "Standard" by ordinal, case-sensitive
            // comparison. If none matches, the selection becomes null.
            SelectedQualetoIndexProfile = _profilesSettings.QualetoProfiles.FirstOrDefault(x => string.Equals(x.ProfileName, "Standard"));
        }
    }
}
