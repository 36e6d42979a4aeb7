namespace ZallaLor.Client.UserControls.Views.Toolbox
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using NLog;
    using ZallaLor.Client.Networking;
    using ZallaLor.Client.UserControls.Helpers;
    using ZallaLor.Client.UserControls.ViewModels.Toolbox;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.FileDialogs;

    using Brush = System.Windows.Media.Brush;
    using Brushes = System.Windows.Media.Brushes;
    using Image = System.Windows.Controls.Image;
    using Point = System.Windows.Point;
    using Size = System.Windows.Size;

    public partial class SigningView : RadWindow
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Target of the PNG written by Apply; static, so every signing window writes to the same
        /// file and it must be set before Apply is clicked.
        /// </summary>
        public static string Filepath;

        /// <summary>
        /// Define the open file dialog.
        /// </summary>
        /// <remarks>
        /// Use a field instead of creating a new dialog each time the Browse button is clicked
        /// in order to remember the last location. Use also a property instead of crreating the
        /// dialog in initialize component to prevent useless creation if the user don't need to
        /// browse a file.
        /// </remarks>
        private RadOpenFileDialog _dialog;

        public SigningView()
        {
            this.InitializeComponent();

            this.Owner = Application.Current.MainWindow;
        }

        private void RadWindowLoaded(object sender, RoutedEventArgs e)
        {
            var rect = SystemParameters.WorkArea;
            Left = (rect.Width - ActualWidth) / 2;
            Top = (rect.Height - ActualHeight) / 2;
        }

        private void ClearOnClick(object sender, RoutedEventArgs e)
        {
            SignInkCanvas.Strokes.Clear();
            SignInkCanvas.Children.Clear();
        }

        private void ApplyOnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // hide background image
                Background.Visibility = Visibility.Hidden;

                // create the bitmap, the drawing, the drawing context and the visual brush
                var bounds = this.SignInkCanvas.GetDrawingArea();
                // Casting to int truncates the drawing area, so a 200.7 x 80.4 area gives a 200 x
                // 80 bitmap at 96 DPI, one bitmap pixel per device-independent unit.
                var bitmap = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96, 96, PixelFormats.Pbgra32);
                var drawingvisual = new DrawingVisual();
                var drawingcontext = drawingvisual.RenderOpen();

                // The drawing context must be closed before Render below, otherwise the visual has
                // no content and the bitmap stays blank.
                using (System.Windows.Media.DrawingContext drawingcontext1 = drawingcontext)
                {
                    var visualbrush = new VisualBrush(this.SignInkCanvas);
                    // The rectangle starts at the origin with the area's size, so only that
                    // top-left region of the canvas is copied through the visual brush.
                    drawingcontext1.DrawRectangle(visualbrush, null, new Rect(new Point(), bounds.Size));
                }

                bitmap.Render(drawingvisual);

                // create the encode and add the bitmap into it
                var encode = new PngBitmapEncoder();
                encode.Frames.Add(BitmapFrame.Create(bitmap));

                // save the encode into the file
                using (var stm = new MemoryStream())
                {
                    encode.Save(stm);
                    // Encoding to memory first means the file is only touched once the PNG is
                    // complete; an existing file is overwritten, and a locked file raises
                    // IOException.
                    if (File.Exists(Filepath))
                    {
                        ZallaLor.Client.Common.FileHelper.RemoveReadOnly(Filepath);
                    }

                    File.WriteAllBytes(Filepath, stm.ToArray());
                }

                // Cleared after writing so the next Apply can overwrite the file again.
                ZallaLor.Client.Common.FileHelper.RemoveReadOnly(Filepath);

                // reset background image
                Background.Visibility = Visibility.Visible;

                // Without a SigningViewModel as data context the file is still written but nothing
                // reloads it.
                var model = this.DataContext as SigningViewModel;
                model?.SignaturesChanged();

                this.Close();
            }
            catch (IOException)
            {
                // A locked or inaccessible target leaves the window open, and the background image
                // stays hidden because the reset above was skipped.
                SafeExecuter.ShowMessageBox(Application.Current.Resources[Consts.Signing] as string, Application.Current.Resources[Consts.OpenFileLocked] as string, this, null);
            }
            catch (Exception ex)
            {
                // Any other failure is logged and shown with the full exception text; the window
                // stays open.
                Logger.Error(ex.ToString());
                SafeExecuter.ShowMessageBox(Application.Current.Resources[Consts.Signing] as string, Application.Current.Resources[Consts.OpenFileError] + "\n" + ex, this, null);
            }
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

#pragma warning disable VSTHRD100 // Avoid async void methods, event handlers
        private async void ImportOnClick(object sender, RoutedEventArgs e)
#pragma warning restore VSTHRD100 // Avoid async void methods
        {
            var dlg = await this.GetOpenFileDialog();
            // Each entry builds one "*.ext" pattern, e.g. "jpg" gives "jpg <files>|*.jpg", and all
            // entries are also joined as "*.jpeg;*.jpg;..." in the first group.
            string[] filters = new[] { "jpeg", "jpg", "pdf", "bmp", "png", "tif" };

            // Regroup all supported extensions
            dlg.Filter = filters.Aggregate(Application.Current.Resources[Consts.OpenAllSupportedT] + "|", (current, filter) => current + "*." + filter + ";").TrimEnd(';')
                         // Add all filters
                         + "|" + filters.Aggregate("", (current, filter) => current + filter.Split(',').First() + " " + Application.Current.Resources[Consts.OpenFiles] + "|*." + filter + "|").TrimEnd('|');
            dlg.ShowDialog();

            // Only the first selected file is imported even though multiple selection is enabled.
            if (dlg.DialogResult != true || !dlg.FileNames.Any()) return;
            var import = new Image
            {
                Source = new BitmapImage(new Uri(dlg.FileName, UriKind.RelativeOrAbsolute)),
                Width = SignInkCanvas.ActualWidth
            };

            // Imported images are canvas children rather than strokes, so Clear must empty both
            // collections.
            SignInkCanvas.Children.Add(import);
        }

        private async Task<RadOpenFileDialog> GetOpenFileDialog()
        {
            // The dialog is reused so it keeps its last folder across imports.
            if (this._dialog != null)
            {
                return this._dialog;
            }

            this._dialog = new RadOpenFileDialog
            {
                // owner is necessary to be able to set the startup folder
                Owner = this,
                RestoreDirectory = false,
                MultipleSelection = true
            };

            // set filter
            this._dialog.DirectoryRequesting += DialogDirectoryRequesting;
            return this._dialog;
        }

        /// <summary>
        /// Handles the DirectoryRequesting event of the dialog control.
        /// Filters out redirected drive if disabled via ADMX files.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DirectoryRequestingEventArgs"/> instance containing the event data.</param>
        private static void DialogDirectoryRequesting(object sender, DirectoryRequestingEventArgs e)
        {
            // avoid un-necessary string comparison
            if (GroupPolicyDrive.DrivesToFilter == null) return;

            // Replaces the requested folder with the first one outside the filtered drives.
            e.DirectoryInfo = GroupPolicyDrive.GetFirstDirectoryInfoInDrivesNotMatch(GroupPolicyDrive.DrivesToFilter, e.DirectoryInfo.FullName);
        }
    }
}
