/*
 * Gathers one-line adapters that route the main view model's image, thumbnail, preview, dialog,
 * login and busy-event calls onto members the class or its libraries already hold. Most adapters
 * are static nested classes that take the view model as an argument and read or set one of its
 * properties, so callers reach state such as PreviewImage or CompositionThumbnails through them. A
 * few hold logic of their own: the rectangle scaling, the colour-matrix inversion and contrast,
 * and the in-memory copy of a page image file. The auto-properties declared here keep the camera
 * check, preview scale and selection for the rest of the class.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Caliburn.Micro;
using NLog;
using Qualeto.ConcurrentLicense;
using Qualeto.ConcurrentLicense.Dto;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.SystemTypes.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.ViewModels
{
    // The one-expression helpers .AsyncLoading, .Startup and .CompareAndSaveFiles call, each written from its callers over the members the class holds.
    public partial class DesktopClientMainViewModel
    {
        // Camera check of the drop/compose paths: they go on only while the camera view is closed.
        private bool IsCameraViewShowing { get; set; }
        /// <summary>
        /// Returns the view model itself, so camera settings are read from the same instance that
        /// holds IsCameraViewShowing.
        /// </summary>
        private DesktopClientMainViewModel CameraSettings => this;
        private DesktopClientMainViewModel GetCameraSettings() => this;
        /// <summary>
        /// Returns an already completed task, so awaiting it never yields. The result is the
        /// negation of IsCameraViewShowing, e.g. false while the camera view is showing.
        /// </summary>
        private Task<bool> CheckCameraAsync() => Task.FromResult(!IsCameraViewShowing);
        /// <summary>
        /// Static form of GetCameraSettings for callers that hold the view model as an argument; it
        /// hands back the same instance.
        /// </summary>
        private static class CameraSettingsProvider { public static DesktopClientMainViewModel GetCameraSettings(DesktopClientMainViewModel vm) => vm; }
        /// <summary>
        /// Static form of CheckCameraAsync; the result comes from the given view model's
        /// IsCameraViewShowing, not from any camera device.
        /// </summary>
        private static class BoolTaskFactory { public static Task<bool> CheckCameraAsync(DesktopClientMainViewModel vm) => vm.CheckCameraAsync(); }

        // Bitmaps and pages.
        private static class BitmapWidthProvider { public static int GetWidth(Image image) => image.Width; }
        /// <summary>
        /// Reads Image.Height in pixels, matching BitmapWidthProvider; the image's resolution does
        /// not change the value.
        /// </summary>
        private static class BitmapHeightProvider { public static int GetHeight(Image image) => image.Height; }
        /// <summary>
        /// Creates a bitmap of the given size and pixel format; the caller owns it and must dispose
        /// it.
        /// </summary>
        private static class BlankBitmapFactory { public static Bitmap Create(int width, int height, PixelFormat format) => new Bitmap(width, height, format); }
        /// <summary>
        /// The Graphics draws onto the given image and must be disposed by the caller.
        /// </summary>
        private static class GraphicsFactory { public static Graphics FromImage(Image image) => Graphics.FromImage(image); }
        /// <summary>
        /// Returns the same Document it was given; no separate renderer object is made.
        /// </summary>
        private static class DocumentRendererFactory { public static Document Create(Document document) => document; }
        /// <summary>
        /// Loads the page through Document.GetBitmapImageAsync with the page number as given and
        /// returns that task.
        /// </summary>
        private static class PageBitmapLoader { public static Task<Bitmap> LoadPageAsync(Document document, int pageNumber, bool original) => document.GetBitmapImageAsync(pageNumber); }
        /// <summary>
        /// Same call as PageBitmapLoader, so both loaders yield the bitmap GetBitmapImageAsync
        /// returns.
        /// </summary>
        private static class OriginalPageLoader { public static Task<Bitmap> LoadPageAsync(Document document, int pageNumber) => document.GetBitmapImageAsync(pageNumber); }
        /// <summary>
        /// Converts selection rectangles from preview to bitmap coordinates, with separate
        /// horizontal and vertical factors.
        /// </summary>
        private static class RectangleScaler
        {
            // Maps a rectangle drawn on the preview (previewHeight x previewWidth) onto the bitmap's own size.
            public static Rectangle ScaleToImage(Rectangle area, int height, int width, float previewHeight, float previewWidth)
            {
                // Each factor is bitmap size over preview size, in floating point because the
                // preview sizes are floats. A zero or negative preview size leaves that axis at 1.
                // Example: width 2000 over previewWidth 500 gives sx 4, and height 1500 over
                // previewHeight 500 gives sy 3.
                double sx = previewWidth > 0 ? width / previewWidth : 1, sy = previewHeight > 0 ? height / previewHeight : 1;
                // The int casts truncate each coordinate, then the result is clipped to the bitmap
                // bounds, so nothing lies outside the image. With sx 4 and sy 3, area (10, 20,
                // 100, 50) becomes (40, 60, 400, 150); an area wholly outside gives
                // Rectangle.Empty.
                return Rectangle.Intersect(new Rectangle((int)(area.X * sx), (int)(area.Y * sy), (int)(area.Width * sx), (int)(area.Height * sy)), new Rectangle(0, 0, width, height));
            }
        }

        // A page's processing flags applied to its image: DoProcessing (.ImageProcessing) under the names .ImageProcessing/.OptionsAndIcons call.
        private static Bitmap ProcessFlags(Bitmap image, CompositionThumbnailViewModel thumbnail) => DoProcessing(image, thumbnail);
        /// <summary>
        /// Static entry points for image work: the processing call forwards to the class's
        /// DoProcessing, and the other methods build new bitmaps.
        /// </summary>
        private static class ImageHelper
        {
            /// <summary>
            /// Same result as ProcessFlags; both pass the image and the page's thumbnail to
            /// DoProcessing.
            /// </summary>
            public static Bitmap ApplyImageProcessingFeatures(Bitmap image, CompositionThumbnailViewModel thumbnail) => DoProcessing(image, thumbnail);
            /// <summary>
            /// Scales the whole source into a new bitmap of the requested size. The double sizes
            /// are truncated, e.g. 120.9 x 80.4 becomes 120 x 80.
            /// </summary>
            public static Bitmap CreateThumbnail(Image source, double width, double height) => new Bitmap(source, (int)width, (int)height);

            // The compare window's processed side: the page inverted when its rendering is inverted, its contrast
            // raised when asked; a page whose resolution is not set is shown at 96 dpi.
            public static Bitmap InvertAndOrApplyHighContrastForImageEditor(Bitmap image, bool inverted, bool highContrast, bool isDpiSet)
            {
                // Each colour channel c becomes c * scale + offset. Inverted only: scale -1 and
                // offset 1, so 0.2 becomes 0.8. Contrast only: scale 1.5 and offset -0.25, so 0.2
                // becomes 0.05 and 0.8 becomes 0.95. Both: scale -1.5 and offset 1.25, so 0.2
                // becomes 0.95. Mid-grey 0.5 stays fixed in every case, and neither flag leaves
                // the colours unchanged.
                float scale = (highContrast ? 1.5f : 1f) * (inverted ? -1f : 1f), offset = (inverted ? 1f : 0f) + (highContrast ? -0.25f * (inverted ? -1 : 1) : 0f);
                // The output is 32-bit ARGB at the source's pixel size, whatever the source's
                // format.
                var result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
                result.SetResolution(isDpiSet ? image.HorizontalResolution : 96, isDpiSet ? image.VerticalResolution : 96);
                // The Graphics and the attributes are disposed when the method returns, after
                // drawing has finished; only the result bitmap goes back to the caller.
                using var graphics = Graphics.FromImage(result);
                using var attributes = new ImageAttributes();
                // GDI+ treats colours as row vectors. The first three diagonal entries scale red,
                // green and blue, the fourth keeps alpha unchanged, and the last row adds the
                // offset to each colour channel.
                attributes.SetColorMatrix(new ColorMatrix(new[]
                {
                    new[] { scale, 0, 0, 0, 0 },
                    new[] { 0, scale, 0, 0, 0 },
                    new[] { 0, 0, scale, 0, 0 },
                    new[] { 0f, 0, 0, 1, 0 },
                    new[] { offset, offset, offset, 0, 1 }
                }));
                // The source rectangle is in pixels and matches the destination, so the page is
                // drawn 1:1 with only the colour matrix applied. The source bitmap is not changed
                // and stays the caller's to dispose.
                graphics.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
                return result;
            }
        }

        // A page image read into memory, so its file stays free.
        private static class ImageIOQualeto
        {
            public static Bitmap LoadNewImage(string path, bool keepFileOpen)
            {
                // A Bitmap built from a path keeps that file open for its lifetime, so this one is
                // disposed as soon as the copy is made.
                using var file = new Bitmap(path);
                // The copy holds its own pixels in memory and stays usable after the file-backed
                // bitmap is disposed; the caller must dispose it.
                return new Bitmap(file);
            }
        }

        /// <summary>
        /// File.Delete treats a missing file as no error; other failures throw to the caller.
        /// </summary>
        private static class FileHelpers { public static void DeleteFile(string path) => File.Delete(path); }

        // Thumbnails and the composition.
        private static class ThumbnailPageReader { public static Document GetDocument(ThumbnailViewModelBase t) => t.Document; public static Document GetPage(ThumbnailViewModelBase t) => t.Document; }
        /// <summary>
        /// Reads the document a thumbnail belongs to; this reader and the next two differ only in
        /// the thumbnail type they accept.
        /// </summary>
        private static class ThumbnailDocumentReader { public static Document GetDocument(ThumbnailViewModelBase t) => t.Document; }
        private static class CompositionDocumentReader { public static Document GetDocument(CompositionThumbnailViewModel t) => t.Document; }
        private static class CompositionThumbnailDocumentReader { public static Document GetDocument(CompositionThumbnailViewModel t) => t.Document; }
        /// <summary>
        /// A null thumbnail gives page number 0 instead of throwing.
        /// </summary>
        private static class PageNumberReader { public static int GetPageNumber(ThumbnailViewModelBase t) => t?.PageNumber ?? 0; }
        /// <summary>
        /// Composition pages report their display position, and other thumbnails their page in the
        /// source document. The thumbnail must not be null, because the fallback reads
        /// t.PageNumber.
        /// </summary>
        private static class DisplayPageNumberReader { public static int GetDisplayPageNumber(ThumbnailViewModelBase t) => (t as CompositionThumbnailViewModel)?.DisplayPageNumber ?? t.PageNumber; }
        /// <summary>
        /// The composition index is the page's DisplayPageNumber, the same number
        /// SplitterPageReader returns.
        /// </summary>
        private static class CompositionIndexReader { public static int GetIndex(CompositionThumbnailViewModel t) => t.DisplayPageNumber; }
        /// <summary>
        /// Returns the document's whole Path, not just its last segment; PageNumberFormatter is the
        /// one that strips the folders.
        /// </summary>
        private static class DocumentNameProvider { public static string GetFileName(Document document) => document.Path; }
        /// <summary>
        /// A null collection counts as 0 pages, as in ThumbnailsCountReader.
        /// </summary>
        private static class CompositionPageCounter { public static int GetCount(ICollection<CompositionThumbnailViewModel> thumbnails) => thumbnails?.Count ?? 0; }
        private static class ThumbnailsCountReader { public static int GetCount(ICollection<ThumbnailViewModel> thumbnails) => thumbnails?.Count ?? 0; }
        /// <summary>
        /// Each call makes a new, empty collection. BindableCollection raises change notifications
        /// for the view's bindings to follow.
        /// </summary>
        private static class CompositionThumbnailListFactory { public static BindableCollection<CompositionThumbnailViewModel> Create() => new BindableCollection<CompositionThumbnailViewModel>(); }
        private static class CompositionDocumentSource { public static BindableCollection<CompositionThumbnailViewModel> GetCompositionThumbnails(DesktopClientMainViewModel vm) => vm.CompositionThumbnails; }
        /// <summary>
        /// Replaces the collection reference rather than its items, so anything still holding the
        /// old collection keeps seeing the old pages.
        /// </summary>
        private static class CompositionThumbnailsWriter { public static void SetCompositionThumbnails(DesktopClientMainViewModel vm, BindableCollection<CompositionThumbnailViewModel> thumbnails) => vm.CompositionThumbnails = thumbnails; }
        /// <summary>
        /// Returns the view model's live selection collection, so changes made through it change
        /// the selection itself.
        /// </summary>
        private static class SelectedThumbnailsSource { public static BindableCollection<ThumbnailViewModel> GetSelectedThumbnails(DesktopClientMainViewModel vm) => vm.SelectedThumbnails; }
        private static class SelectedCompositionThumbnailsSource { public static BindableCollection<CompositionThumbnailViewModel> GetSelectedCompositionThumbnails(DesktopClientMainViewModel vm) => vm.SelectedCompositionThumbnails; }
        private static class CompositionBusyChecker { public static bool IsBusy(DesktopClientMainViewModel vm) => vm.IsCompositionBusy; }
        /// <summary>
        /// Each call makes a fresh CompositionChangedEvent message for the event aggregator.
        /// </summary>
        private static class CompositionChangedEventFactory { public static CompositionChangedEvent Create() => new CompositionChangedEvent(); }

        // Preview and status: the scale the view shows the page at, the page and composition item shown.
        public double PreviewZoomScale { get; set; } = 1;
        /// <summary>
        /// No placeholder image is kept, so an empty preview is null and EmptyPreviewSource yields
        /// null.
        /// </summary>
        private Bitmap NoDocumentImage => null;
        /// <summary>
        /// Holds the page number as a boxed int, which SelectedPageSetter writes.
        /// </summary>
        private object SelectedPage { get; set; }
        private int SelectedCompositionIndex { get; set; }
        private static class PreviewScaleReader { public static double GetScale(DesktopClientMainViewModel vm) => vm.PreviewZoomScale; }
        /// <summary>
        /// PreviewImageSetter and ProgressUpdater both set PreviewImage, so a progress update
        /// replaces the preview exactly as a page selection does.
        /// </summary>
        private static class PreviewImageSetter { public static void SetPreviewImage(DesktopClientMainViewModel vm, Bitmap image) => vm.PreviewImage = image; }
        private static class ProgressUpdater { public static void Update(DesktopClientMainViewModel vm, Bitmap image) => vm.PreviewImage = image; }
        private static class EmptyPreviewSource { public static Bitmap GetEmptyPreview(DesktopClientMainViewModel vm) => vm.NoDocumentImage; }
        /// <summary>
        /// The caption is stored in PreviewCaption.
        /// </summary>
        private static class ImageSelectionNotifier { public static void SetStatus(DesktopClientMainViewModel vm, string caption) => vm.PreviewCaption = caption; }
        private static class StatusMessageSource { public static string GetDefaultMessage() => string.Empty; }
        /// <summary>
        /// Joins the parts as they are, with no separator added: "a" and "b.png" give "ab.png", so
        /// any separator must be part of the inputs.
        /// </summary>
        private static class PathCombiner { public static string Combine(params string[] parts) => string.Concat(parts); }
        /// <summary>
        /// Returns only the last path segment: "x\y.pdf" gives "y.pdf".
        /// </summary>
        private static class PageNumberFormatter { public static string Format(string fileName) => Path.GetFileName(fileName); }
        private static class SelectedPageSetter { public static void SetSelectedPage(DesktopClientMainViewModel vm, int page) => vm.SelectedPage = page; }
        private static class SelectedCompositionIndexSetter { public static void SetIndex(DesktopClientMainViewModel vm, int index) => vm.SelectedCompositionIndex = index; }
        /// <summary>
        /// Records the thumbnail whose preview was shown last in _lastPreviewImageVm.
        /// </summary>
        private static class LastPreviewSetter { public static void SetLastPreview(DesktopClientMainViewModel vm, ThumbnailViewModelBase last) => vm._lastPreviewImageVm = last; }
        /// <summary>
        /// Returns the loading task without awaiting it; the caller awaits it to see completion or
        /// failures.
        /// </summary>
        private static class PageLoader { public static Task LoadAsync(DesktopClientMainViewModel vm, Document document, int page, int displayPage) => vm.LoadPageAsync(document, page, displayPage); }
        /// <summary>
        /// Same pattern for a composition page: the task from LoadEditedPageAsync is handed back
        /// unawaited.
        /// </summary>
        private static class EditedPageLoader { public static Task LoadAsync(DesktopClientMainViewModel vm, CompositionThumbnailViewModel t) => vm.LoadEditedPageAsync(t); }
        // A page is edited once annotation controls stand on it.
        private static class CompositionThumbnailEditState { public static bool IsEdited(CompositionThumbnailViewModel t) => t.Children.Count > 0; }
        /// <summary>
        /// Maps the crop flag to a mode number: CropEnabled true gives 0 and false gives 1.
        /// </summary>
        private static class CropModeReader { public static int GetCropMode(DesktopClientMainViewModel vm) => vm.CropEnabled ? 0 : 1; }

        // Questions and messages through SafeExecuter (on the UI thread, over the window when one is given).
        private static string YesLabel => Properties.Resources.Yes;
        /// <summary>
        /// Both button labels are read from the resources on each access, so they follow the
        /// current UI culture.
        /// </summary>
        private static string NoLabel => Properties.Resources.No;
        private static class DialogShower
        {
            /// <summary>
            /// A null caption falls back to the application title. The two actions and button texts
            /// go to SafeExecuter.ShowQuestion along with its QuestionOptions.
            /// </summary>
            public static void ShowConfirmation(object owner, string question, Action yes, Action no, string caption, string yesText, string noText) =>
                SafeExecuter.ShowQuestion(caption ?? Properties.Resources.ApplicationTitle, question, yes, no, SafeExecuter.QuestionOptions, yesText, noText);
        }
        /// <summary>
        /// Sealed, with one shared Instance created the first time the type is used.
        /// </summary>
        private sealed class MessageService
        {
            public static MessageService Instance { get; } = new MessageService();
            /// <summary>
            /// Unlike MessageBoxNotify, a null caption here falls back to the application title.
            /// </summary>
            public void ShowMessage(string message, string caption, object owner) => SafeExecuter.ShowMessageBox(caption ?? Properties.Resources.ApplicationTitle, message, owner, null);
        }
        private static class MessageBoxNotify
        {
            /// <summary>
            /// Passes the exception itself, so SafeExecuter builds the text from it. The caption is
            /// passed on unchanged, null included.
            /// </summary>
            public static void Error(string caption, Exception exception, string details, object owner) => SafeExecuter.ShowMessageBox(caption, exception, owner, null);
            public static void Error(string caption, string message, string details, object owner) => SafeExecuter.ShowMessageBox(caption, message, owner, null);
        }
        private static class LogUtility
        {
            /// <summary>
            /// Writes through the class's Logger at Info level.
            /// </summary>
            public static void Info(string message) => Logger.Info(message);
            /// <summary>
            /// Uses the logger's placeholder formatting, so source "Load" and message "done" are
            /// logged as "Load: done".
            /// </summary>
            public static void Info(string source, string message) => Logger.Info("{0}: {1}", source, message);
        }

        // Login to the concurrent licence server (Qualeto.ConcurrentLicense's ConcurrentLicenseApi) with the screen's or the stored credentials.
        private static class LoginRequestBuilder { public static (string UserName, string Password) BuildLoginRequest(string userName, string password) => (userName, password); }
        /// <summary>
        /// Starts the server login with the pair's two parts and returns its task unawaited; the
        /// caller awaits the LoginResponse.
        /// </summary>
        private static class LoginTaskFactory { public static Task<LoginResponse> StartLogin((string UserName, string Password) request) => ConcurrentLicenseApi.LoginAsync(request.UserName, request.Password); }
        /// <summary>
        /// Expects a non-null response and reads its Success flag.
        /// </summary>
        private static class LoginResponseChecker { public static bool IsSuccessful(LoginResponse response) => response.Success; }
        /// <summary>
        /// Turns the secure password into an ordinary string through AsPlainText for the login
        /// call.
        /// </summary>
        private static class PasswordConverter { public static string ConvertPassword(SecureString password) => password.AsPlainText(); }
        /// <summary>
        /// This accessor and ConcurrentSessionChecker return the user name and the password stored
        /// in the concurrent-session settings, in that order.
        /// </summary>
        private static class ConcurrentSessionAccessor { public static string GetConcurrentSessionSettings(IConcurrentSessionSettings settings) => settings.Username; }
        private static class ConcurrentSessionChecker { public static string GetConcurrentSessionId(IConcurrentSessionSettings settings) => settings.Password; }
        private static class AuthenticationValidator
        {
            /// <summary>
            /// Shows the login screen with the domain field, remember-me option and failed-login
            /// flag as given, and returns the screen's own answer.
            /// </summary>
            public static bool ValidateAuthentication(IAuthenticationScreen screen, bool showDomain, bool showRememberMe, bool isFailedLogin) => screen.ShowLogin(showDomain, showRememberMe, isFailedLogin);
        }

        // Busy messages to the main window (SetShowBusyEvent) and the view's wait (ViewBusyEvent).
        private static class EventArgsFactory { public static SetShowBusyEvent CreateEventArgs(bool isBusy) => new SetShowBusyEvent(isBusy); }
        /// <summary>
        /// Variant of EventArgsFactory whose message also carries text to show with the busy state.
        /// </summary>
        private static class EventMessageFactory { public static SetShowBusyEvent Create(bool isBusy, string content) => new SetShowBusyEvent(isBusy, content); }
        /// <summary>
        /// Each call makes a new ViewBusyEvent that carries no data.
        /// </summary>
        private static class ViewAwaitArgsFactory { public static ViewBusyEvent CreateArgs() => new ViewBusyEvent(); }
        /// <summary>
        /// Joins the message and file name with one space: "A" and "b.pdf" give "A b.pdf".
        /// </summary>
        private static class EventMessageBuilder { public static string Build(string message, string fileName) => $"{message} {fileName}"; }
        private static class DocumentProcessorSource { public static string GetSavingMessage() => Properties.Resources.SaveDocumentMessage; }
        /// <summary>
        /// Opens the screen as a non-modal window through Caliburn.Micro's window manager, passing
        /// the given context and settings.
        /// </summary>
        private static class SigningDialogLauncher { public static void ShowWindow(IWindowManager windowManager, object screen, object context, IDictionary<string, object> settings) => windowManager.ShowWindow(screen, context, settings); }
        private static class SplitterPageReader { public static int GetPageIndex(CompositionThumbnailViewModel t) => t.DisplayPageNumber; }

        // Messages and logging.
        private static class ExceptionFormatter { public static string GetMessage(Exception e) => e.Message; public static string FormatException(LoginResponse response) => response?.Message; }
        /// <summary>
        /// Logs at Error level through the logger passed in, not through the class's Logger.
        /// </summary>
        private static class LogWriter { public static void Error(ILogger logger, string message) => logger.Error(message); }
        /// <summary>
        /// nameof yields the constant string "DesktopClientMainViewModel".
        /// </summary>
        private static class ActionBuilder { public static string Build() => nameof(DesktopClientMainViewModel); }
        /// <summary>
        /// Both methods return the application title; GetOptions just calls GetDefault.
        /// </summary>
        private static class DialogOptionsProvider { public static string GetDefault() => Properties.Resources.ApplicationTitle; public static string GetOptions() => GetDefault(); }
        private static class SelectionHintProvider { public static string GetMessage() => Properties.Resources.NoCaptureAreaSelected; }
        /// <summary>
        /// Publishes on the UI thread through Caliburn.Micro's aggregator; the returned task lets
        /// the caller await the publication.
        /// </summary>
        private static class EventPublisher { public static Task Publish(IEventAggregator aggregator, object message) => aggregator.PublishOnUIThreadAsync(message); }
        /// <summary>
        /// Same call as EventPublisher: it publishes at once and returns that task.
        /// </summary>
        private static class EventPublisherFactory { public static Task CreatePublishAction(IEventAggregator aggregator, object message) => aggregator.PublishOnUIThreadAsync(message); }
    }
}
