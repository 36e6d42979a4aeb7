/*
 * Runs the capture-with-classification send. A private event aggregator subscribed to this view
 * model drives an upload screen, and SendDocumentsToOutput converts and queues the documents while
 * Semaphore is held. Afterwards the screen is finished and the documents are removed.
 */
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.WebService.Json.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZallaLor.Client.UserControls.ViewModels
{
	public partial class DesktopClientMainViewModel
	{
		private async Task SendToCaptureWithClassification(
			SendToServerEvent message,
			List<Document> documents,
			bool imgProcessing,
			QualetoTemplateBase SelectedQualetoTemplate,
			JsonMetadataUploadRequest metadata,
			IOutputSettings outputSettings,
			DocumentManager _documentManager)
		{
			EventAggregator uploadEventAggregator = new EventAggregator();
			uploadEventAggregator.Subscribe(this);
			UploadDocumentsViewModel uploadScreen = new UploadDocumentsViewModel(uploadEventAggregator, _webService, default(Guid));

			await Semaphore.WaitAsync();

			try
			{
				await SendDocumentsToOutput(
					message,
					documents,
					imgProcessing,
					SelectedQualetoTemplate,
					metadata,
					uploadScreen);
			}
			finally
			{
				// Releasing in finally means an exception from SendDocumentsToOutput cannot leave
				// the semaphore held against later sends.
				Semaphore.Release();
			}

			// Finishing and removal run after the release, so they do not hold the semaphore.
			FinishUploadViewModel(uploadScreen);

			await RemoveDocuments(uploadScreen, SelectedQualetoTemplate, outputSettings, CreateDocumentDiagnosticsFor(_documentManager), documents, true);
		}
	}
}
