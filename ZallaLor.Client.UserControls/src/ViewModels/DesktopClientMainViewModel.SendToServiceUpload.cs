using Caliburn.Micro;
using Braravik.Engine.Standard;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.WebService.Json.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ZallaLor.Client.UserControls.ViewModels
{
	public partial class DesktopClientMainViewModel
	{
		/// <summary>
		/// Composition pages are sent first, then the plain documents, both onto the same upload
		/// screen so one progress view covers the whole batch.
		/// </summary>
		private async Task CompositionSendToService(
			Guid token,
			QualetoTemplateBase SelectedQualetoTemplate,
			bool imgProcessing,
			SendToServerEvent message,
			List<CompositionThumbnailViewModel> CompositionThumbnailsList,
			JsonMetadataUploadRequest metadata,
			IList<string> fileNames,
			List<Document> Documents,
			IOutputSettings outputSettings,
			DocumentManager _documentManager)
		{
			EventAggregator uploadEventAggregator = new EventAggregator();
			uploadEventAggregator.Subscribe(this);
			UploadDocumentsViewModel uploadScreen = new UploadDocumentsViewModel(uploadEventAggregator, _webService, token);

			// Held across both sends so another upload cannot slip in between the composition part
			// and the document part.
			await Semaphore.WaitAsync();

			try
			{
				await UploadCompositionInBackground(
					ConvertOutputType(SelectedQualetoTemplate),
					imgProcessing,
					message,
					CompositionThumbnailsList,
					metadata,
					SelectedQualetoTemplate,
					fileNames,
					uploadScreen);

				await SendDocumentsToOutput(
					message,
					Documents,
					imgProcessing,
					SelectedQualetoTemplate,
					metadata,
					uploadScreen);
			}
			finally
			{
				// Released before cleanup, so a queued upload may start while this batch's originals
				// are still being removed.
				Semaphore.Release();
			}

			FinishUploadViewModel(uploadScreen);

			await RemoveDocuments(uploadScreen,
				SelectedQualetoTemplate,
				outputSettings,
				CreateDocumentDiagnosticsFor(_documentManager),
				Documents,
				false);
		}

		/// <summary>
		/// Public templates take each document as it is; otherwise every document is converted to
		/// the template's format next to its original (in the client's temporary folder when it is
		/// in that format already), and the new file is queued in its place.
		/// </summary>
		private async Task SendDocumentsToOutput(
			SendToServerEvent message,
			List<Document> documents,
			bool imgProcessing,
			QualetoTemplateBase SelectedQualetoTemplate,
			JsonMetadataUploadRequest metadata,
			UploadDocumentsViewModel uploadScreen)
		{
			SaveFormat SelectedFormat = ConvertOutputType(SelectedQualetoTemplate);

			List<Document> DocumentsToRemove = new List<Document>();
			// A document that fails to save is left out and the others go on; an unlisted format
			// returns at once, so no document in this call reaches RemoveUploadItem.
			foreach (Document doc in documents)
			{
				if (SelectedQualetoTemplate.IsPublic)
				{
					DocumentsToRemove.Add(doc);
				}
				else
				{
					DocumentProcessor processor = new DocumentProcessor();
					processor.Config = DesktopClientMainViewModel._configure;
					processor.AddInputFile(doc.Path, string.Empty, false);

					switch (SelectedFormat)
					{
						case SaveFormat.SearchablePdf:
							// The output shares the original's path with only the extension
							// swapped, e.g. C:\scan\a.tif becomes C:\scan\a.pdf; a source that is
							// already a .pdf gets the same name in the client's temporary folder.
							string sPdfFileName = GetOutputFileName(doc.Path, ".pdf");
							// The save runs on a pool thread so the UI thread stays responsive
							// during conversion.
							if (await Task.Run(() => processor.Save(sPdfFileName)))
							{
								DocumentsToRemove.Add(new Document(sPdfFileName));
							}
							else
							{
								break;
							}
							break;
						case SaveFormat.Pdf:
							string pdfFileName = GetOutputFileName(doc.Path, ".pdf");
							if (await Task.Run(() => processor.Save(pdfFileName)))
							{
								DocumentsToRemove.Add(new Document(pdfFileName));
							}
							else
							{
								break;
							}
							break;
						case SaveFormat.Docx:
							string docxFileName = GetOutputFileName(doc.Path, ".docx");
							if (await Task.Run(() => processor.Save(docxFileName)))
							{
								DocumentsToRemove.Add(new Document(docxFileName));
							}
							else
							{
								break;
							}
							break;
						case SaveFormat.Xlsx:
							string xlsxFileName = GetOutputFileName(doc.Path, ".xlsx");
							if (await Task.Run(() => processor.Save(xlsxFileName)))
							{
								DocumentsToRemove.Add(new Document(xlsxFileName));
							}
							else
							{
								break;
							}
							break;
						// These formats produce no file here, so the document is dropped from the
						// upload list and the loop moves on.
						case SaveFormat.SearchablePdfA:
						case SaveFormat.PdfA:
						case SaveFormat.Tiff:
						case SaveFormat.Jpeg:
							break;
						default:
							return;
					}
					// Reached only after a break; the unlisted-format return above leaves the
					// processor undisposed.
					processor?.Dispose();
				}
			}

			// Nothing is handed on when every document was skipped or the list was empty.
			if (DocumentsToRemove.Count() > 0)
			{
				await RemoveUploadItem(DocumentsToRemove, message, SelectedQualetoTemplate, metadata, uploadScreen);
			}
		}

		/// <summary>
		/// The converted file's path: the original's with the extension swapped, or the same name in
		/// the client's temporary folder where that would be the original itself.
		/// </summary>
		private static string GetOutputFileName(string path, string extension)
		{
			string outputFileName = Path.ChangeExtension(path, extension);
			return string.Equals(outputFileName, path, StringComparison.OrdinalIgnoreCase) ? GetTempFileName(path, extension) : outputFileName;
		}

		/// <summary>
		/// Same conversion as SendDocumentsToOutput, but it adds a taskbar entry per converted
		/// document and reads the template from fields rather than parameters.
		/// </summary>
		private async Task CompositionSendToServicePdfA(
			SendToServerEvent message,
			BindableCollection<Document> documents,
			bool imgProcessing)
		{
			SaveFormat SelectedFormat = ConvertOutputType(_selectedQualetoTemplate);

			List<Document> DocumentsToRemove = new List<Document>();
			foreach (Document doc in documents)
			{
				if (SelectedQualetoTemplate.IsPublic)
				{
					DocumentsToRemove.Add(doc);
				}
				else
				{
					await _eventAggregator.PublishOnUIThreadAsync(new AddTaskbarEvent(true, new DocumentTaskbarItem(doc.Path)));

					DocumentProcessor processor = new DocumentProcessor();
					processor.Config = DesktopClientMainViewModel._configure;
					processor.AddInputFile(doc.Path, string.Empty, false);

					switch (SelectedFormat)
					{
						case SaveFormat.SearchablePdf:
							string sPdfFileName = GetOutputFileName(doc.Path, ".pdf");
							if (await Task.Run(() => processor.Save(sPdfFileName)))
							{
								DocumentsToRemove.Add(new Document(sPdfFileName));
							}
							else
							{
								break;
							}
							break;
						case SaveFormat.Pdf:
							string pdfFileName = GetOutputFileName(doc.Path, ".pdf");
							if (await Task.Run(() => processor.Save(pdfFileName)))
							{
								DocumentsToRemove.Add(new Document(pdfFileName));
							}
							else
							{
								break;
							}
							break;
						case SaveFormat.Docx:
							string docxFileName = GetOutputFileName(doc.Path, ".docx");
							if (await Task.Run(() => processor.Save(docxFileName)))
							{
								DocumentsToRemove.Add(new Document(docxFileName));
							}
							else
							{
								break;
							}
							break;
						case SaveFormat.Xlsx:
							string xlsxFileName = GetOutputFileName(doc.Path, ".xlsx");
							if (await Task.Run(() => processor.Save(xlsxFileName)))
							{
								DocumentsToRemove.Add(new Document(xlsxFileName));
							}
							else
							{
								break;
							}
							break;
						case SaveFormat.SearchablePdfA:
						case SaveFormat.PdfA:
						case SaveFormat.Tiff:
						case SaveFormat.Jpeg:
							break;
						default:
							return;
					}
					processor?.Dispose();
				}
			}

			// Published before the hand-off, and skipped entirely when the format is unlisted,
			// since that path returns first.
			await _eventAggregator.PublishOnUIThreadAsync(new UploadFinishedEvent(null, isCompositionFailed: false));

			if (DocumentsToRemove.Count() > 0)
			{
				await RemoveCompositionUploadItem(DocumentsToRemove, message);
			}
		}
	}
}
