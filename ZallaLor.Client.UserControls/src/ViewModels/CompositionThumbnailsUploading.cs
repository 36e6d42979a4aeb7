/*
 * Holds one composition upload and works out its progress. CompositionThumbnailsUploading bundles
 * the same values that UploadFiles takes as parameters (token, template, flags, event, metadata,
 * file names, output settings, document manager), together with retry flags and the page
 * thumbnails. The GetProgressState extension turns the statuses of those pages into a single
 * ProgressState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Ui.Common.Types;
using ZallaLor.WebService.Json.Dto;


namespace ZallaLor.Client.UserControls.ViewModels
{
    public class CompositionThumbnailsUploading
    {
        /// <summary>
        /// Leaves every reference property null and the thumbnail list empty, so callers must set
        /// the properties themselves.
        /// </summary>
        public CompositionThumbnailsUploading()
        {
        }

        /// <summary>
        /// Only stores the arguments. TokenGuid, CanRetry, IsRetry and UploadState keep their
        /// default values, and CompositionThumbnailsList stays empty until it is filled.
        /// </summary>
        public CompositionThumbnailsUploading(QualetoTemplateBase selectedQualetoTemplate, IOutputSettings outputSettings, bool imgProcessing, SendToServerEvent message, JsonMetadataUploadRequest metadata, IList<string> fileNames, DocumentManager documentManager)
        {
            SelectedQualetoTemplate = selectedQualetoTemplate;
            OutputSettings = outputSettings;
            ImgProcessing = imgProcessing;
            Message = message;
            Metadata = metadata;
            FileNames = fileNames;
            DocumentManager = documentManager;
        }

        public Guid TokenGuid { get; set; }

        public bool CanRetry { get; set; }

        public bool IsRetry { get; set; }

        /// <summary>
        /// Starts as an empty list so that HasValue can read Count without a null check, unless a
        /// caller assigns null.
        /// </summary>
        public List<CompositionThumbnailViewModel> CompositionThumbnailsList { get; set; } = new List<CompositionThumbnailViewModel>();

        /// <summary>Whether a composition upload is being tracked (it has pages).</summary>
        public bool HasValue => CompositionThumbnailsList.Count > 0;

        public ProgressState UploadState { get; set; }

        public QualetoTemplateBase SelectedQualetoTemplate { get; set; }

        public IOutputSettings OutputSettings { get; set; }

        public bool ImgProcessing { get; set; }

        public SendToServerEvent Message { get; set; }

        public JsonMetadataUploadRequest Metadata { get; set; }

        public IList<string> FileNames { get; set; }

        public DocumentManager DocumentManager { get; set; }
    }

    public static class CompositionThumbnailsProgress
    {
        /// <summary>The upload progress of the pages: done once every page is sent, running while one is being sent.</summary>
        public static ProgressState GetProgressState(this IList<CompositionThumbnailViewModel> pages)
        {
            // The Count guard is needed because All returns true on an empty list. Without it,
            // zero pages would report UploadDone instead of NotStarted.
            if (pages.Count > 0 && pages.All(p => p.Status == CompositionStatus.Sent))
                return ProgressState.UploadDone;
            // Example: statuses Sent, Sent, Sending give InProgress. Sent plus any non-Sent page,
            // with none Sending, falls back to NotStarted.
            return pages.Any(p => p.Status == CompositionStatus.Sending) ? ProgressState.InProgress : ProgressState.NotStarted;
        }
    }
}
