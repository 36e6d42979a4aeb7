/*
 * Builds the compare view for the selected thumbnail and writes composition thumbnails out to one
 * or more files. The compare path renders an editable image of the selected item, plus an inverted
 * or high-contrast copy for composition thumbnails, runs the comparison on a worker thread and
 * then opens the compare window. Both save paths use the same splitting rule: the thumbnail list
 * is cut at each separator thumbnail, and each group before a separator goes to the next file
 * name, sorted by page index. UpdateComparePage and SaveFilesAsync publish a busy event through
 * the event aggregator and publish a cleared event in their finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Qualeto.ConcurrentLicense;
using Qualeto.Types;
using Caliburn.Micro;
using Braravik.Engine.Standard;
using ZallaLor.Client.Common;
using ZallaLor.Client.Networking;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Properties;
using ZallaLor.Client.UserControls.ViewModels.Toolbox;
using ZallaLor.WebService.Json.Dto;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        /// <summary>
        /// Runs as async void, so callers cannot await it; every early return still reaches the
        /// finally block, which publishes the cleared event, disposes any images built so far and
        /// resets IsBusy.
        /// </summary>
        private async void UpdateComparePage()
        {
            var compareState = new CompareBitmapState();
            IsBusy = true;
            compareState.image = null;
            compareState.modified = null;

            try
            {
                await EventPublisherFactory.CreatePublishAction(_eventAggregator,
                    EventMessageFactory.Create(true, DesktopClientMainScreen.PreparingCompare));

                // With no selection the method returns before building anything, so the finally
                // block has no images to dispose.
                if (SelectedItem == null)
                {
                    return;
                }

                // Composition thumbnails already in Sent status are not compared; the
                // CompareWithSentFiles message is reported instead.
                if (SelectedItem is CompositionThumbnailViewModel viewModel &&
                    viewModel.Status == CompositionStatus.Sent)
                {
                    Logger2.LogError(ActionBuilder.Build(),
                        DesktopClientMainScreen.CompareWithSentFiles,
                        DialogOptionsProvider.GetOptions(), null);

                    return;
                }
                // The compare screen is resolved from the Caliburn IoC container, and the
                // comparison is abandoned if it is not a CompareViewModel.
                compareState.comparePage = IoC.Get<ICompareScreen>() as CompareViewModel;
                if (compareState.comparePage == null)
                {
                    return;
                }

                // Composition thumbnails render from their Document, other items from the page
                // read for them; both use the item's thumbnail settings.
                if (SelectedItem is CompositionThumbnailViewModel view)
                {
                    compareState.image = await LinearProcessingHelper.GenerateEditableImage(ImageSourceHelper.GetImageSource(view.Document), ThumbnailSettingsReader.GetSettings(SelectedItem), true);
                }
                else
                {
                    compareState.image = await LinearProcessingHelper.GenerateEditableImage(ImageSourceHelper.GetImageSource(ThumbnailPageReader.GetPage(SelectedItem)), ThumbnailSettingsReader.GetSettings(SelectedItem), true);
                }

                var isDpiSet = false;

                // isDpiSet is true only when the composition document matches a fixed string
                // resource value, and it is passed on to the contrast step below.
                if (SelectedItem is CompositionThumbnailViewModel documentItem && documentItem.Document != null)
                {
                    isDpiSet = DocumentValueComparer.Matches(DocumentWrapperFactory.Create(documentItem.Document), StringResources.GetString(38266));
                }

                // Only composition thumbnails get a modified image: a second editable image is
                // inverted and/or given high contrast according to InvertText; for other items
                // modified stays null.
                if (SelectedItem is CompositionThumbnailViewModel compositionThumbnail)
                {
                    compareState.modified = ImageHelper.InvertAndOrApplyHighContrastForImageEditor(
                        BitmapHandlerFactory.Create(await LinearProcessingHelper.GenerateEditableImage(ImageSourceHelper.GetImageSource(compositionThumbnail.Document), ThumbnailSettingsReader.GetSettings(SelectedItem), true), compositionThumbnail),
                        RenderingHelper.GetRendering(compositionThumbnail.InvertText), true, isDpiSet);
                }
                else
                {
                    compareState.modified = null;
                }

                // Rendering runs on a thread-pool thread, and the compare window is shown only
                // after it completes, back on the awaiting context.
                await Task.Run(compareState.RenderComparison);
                SigningDialogLauncher.ShowWindow(_windowManager, compareState.comparePage, null, null);
            }
            finally
            {
                await EventPublisherFactory.CreatePublishAction(_eventAggregator, EventArgsFactory.CreateEventArgs(false));
                compareState.image?.Dispose();
                compareState.modified?.Dispose();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Cuts the composition thumbnails into groups at each separator and saves one group per
        /// file name. Example: thumbnails [A, B, S, C, D] with names [f1, f2]: f1 receives A and B
        /// sorted by page index, the list shrinks to [C, D], and f2, finding no separator, receives
        /// C and D; the loop then breaks, so any further names are ignored.
        /// </summary>
        private async Task SaveFilesAsync(IList<string> fileNames, SaveFormat saveFormat, bool imgProcessing)
        {
            try
            {
                try
                {
                    // ToList makes a copy, so the RemoveRange calls below do not alter the source.
                    var thumbnails = CompositionDocumentSource.GetCompositionThumbnails(this).ToList();

                    foreach (var fileName in fileNames)
                    {
                        await EventPublisherFactory.CreatePublishAction(_eventAggregator,
                            EventMessageFactory.Create(true, EventMessageBuilder.Build(DocumentProcessorSource.GetSavingMessage(), fileName)));

                        var separator = thumbnails.FirstOrDefault(t => ThumbnailStateReader.GetState(t) == ThumbnailState.Separator);
                        if (separator == null)
                        {
                            await SaveCompositionThumbnailsAsync(fileName, thumbnails, saveFormat, imgProcessing);
                            break;
                        }

                        // Removing index + 1 items drops the group together with its separator, so
                        // the next pass searches from the following group; a separator at index 0
                        // yields an empty group.
                        var index = thumbnails.IndexOf(separator);
                        var filePages = thumbnails.Take(index).OrderBy(t => SplitterPageReader.GetPageIndex(t)).ToList();
                        thumbnails.RemoveRange(0, index + 1);
                        await SaveCompositionThumbnailsAsync(fileName, filePages, saveFormat, imgProcessing);
                    }

                    // IsSaving is cleared on both the success and the failure path.
                    IsSaving = false;
                    if (saveFormat != SaveFormat.Pdf || saveFormat != SaveFormat.None)
                    {
                        Logger2.LogError(ActionBuilder.Build(), DesktopClientMainScreen.SaveFinished, DialogOptionsProvider.GetOptions(), null);
                    }
                }
                catch (Exception e)
                {
                    // Any exception stops the remaining files; the processed exception is written
                    // to Logger and also passed to Logger2.LogError.
                    IsSaving = false;
                    Logger.Error(e.ProcessException());
                    Logger2.LogError(ActionBuilder.Build(), e.ProcessException(), DialogOptionsProvider.GetOptions(), null);
                }
            }
            finally
            {
                // The cleared event is published even when saving fails.
                await EventPublisherFactory.CreatePublishAction(_eventAggregator, EventArgsFactory.CreateEventArgs(false));
            }
        }

        /// <summary>
        /// Applies the same separator split as SaveFilesAsync to a caller-supplied list, without
        /// progress events and without changing IsSaving.
        /// </summary>
        private async Task SaveThumbnailsAsync(List<CompositionThumbnailViewModel> CompositionThumbnails, IList<string> fileNames, SaveFormat saveFormat, bool imgProcessing)
        {
            try
            {
                // Copied, so the caller's list keeps its entries when groups are removed.
                var thumbnails = CompositionThumbnails.ToList();

                foreach (var fileName in fileNames)
                {
                    var separator = thumbnails.FirstOrDefault(t => ThumbnailStateReader.GetState(t) == ThumbnailState.Separator);
                    if (separator == null)
                    {
                        await SaveCompositionThumbnailsAsync(fileName, thumbnails, saveFormat, imgProcessing);
                        break;
                    }

                    var index = thumbnails.IndexOf(separator);
                    var filePages = thumbnails.Take(index).OrderBy(t => SplitterPageReader.GetPageIndex(t)).ToList();
                    thumbnails.RemoveRange(0, index + 1);
                    await SaveCompositionThumbnailsAsync(fileName, filePages, saveFormat, imgProcessing);
                }

                if (saveFormat != SaveFormat.Pdf || saveFormat != SaveFormat.None)
                {
                    Logger2.LogError(ActionBuilder.Build(), DesktopClientMainScreen.SaveFinished, DialogOptionsProvider.GetOptions(), null);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and reported rather than rethrown, so the returned task
                // completes normally.
                Logger.Error(e.ProcessException());
                Logger2.LogError(ActionBuilder.Build(), e.ProcessException(), DialogOptionsProvider.GetOptions(), null);
            }
        }
    }
}
