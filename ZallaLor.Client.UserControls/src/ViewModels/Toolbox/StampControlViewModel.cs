/*
 * Toolbox item for a stamp image. When the cached stamp file exists, the constructor copies it
 * into memory and decodes it into a WPF BitmapImage for the view. It then converts that image into
 * a resized GDI+ bitmap for drawing onto the page. A static Instance, built by this same
 * constructor, is the shared stamp item. A missing file leaves both images null.
 */
using System;
using System.ComponentModel;
using ZallaLor.Client.Ui.Common;
using System.Windows.Input;
using ZallaLor.Client.UserControls.Toolbox;
using ZallaLor.Client.Common;
using System.Windows.Media;
using ZallaLor.Client.Settings;
using System.IO;
using Caliburn.Micro;
using System.Drawing;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.ViewModels.Toolbox
{
    public class StampControlViewModel : ToolboxItem
    {
        /// <summary>
        /// Null if the stamp file was absent at construction; not notified on assignment.
        /// </summary>
        public System.Drawing.Bitmap ImageBitmap;

        #region Private members

        private System.Windows.Media.Imaging.BitmapImage _bitmapImageSource;
        /// <summary>
        /// The cache path is worked out again each time it is read.
        /// </summary>
        private string ImageSource => SettingsHelper.PortalCachePath("stamp.png");

        public static System.Windows.Media.SolidColorBrush ThemeColor => WpfHelper.GetAccentColorBrush(ThemeHelper.DefaultTheme);
        private readonly ICommand _deleteCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// The one stamp item the stamp controls share.
        /// </summary>
        public static StampControlViewModel Instance { get; } = new StampControlViewModel();

        /// <summary>
        /// Also runs once for the static Instance when the class is first used, so that instance
        /// reflects the stamp file as it stood then. Later instances read the file again.
        /// </summary>
        public StampControlViewModel()
        {
            if (File.Exists(ImageSource)) //implemented for traversing an image from file stream, preventing 'being used in another process'
            {
                MemoryStream memImgStream = new MemoryStream();
                using (FileStream fs = File.Open(ImageSource, FileMode.Open, FileAccess.Read))
                {
                    fs.CopyTo(memImgStream);
                    fs.Close();
                }

                System.Windows.Media.Imaging.BitmapImage memBmpImg = new System.Windows.Media.Imaging.BitmapImage();
                memBmpImg.BeginInit();
                // Decoding happens fully at EndInit under OnLoad, so closing the memory stream
                // afterwards does not break the image.
                memBmpImg.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                memBmpImg.StreamSource = memImgStream;
                memBmpImg.EndInit();

                // Assigned through the setter, which raises a notification even during
                // construction.
                this.BitmapImageSource = memBmpImg;

                memImgStream.Close();
                // The GDI+ bitmap comes from the decoded image via the resize helper, not from the
                // closed stream.
                ImageBitmap = SettingsHelper.ResizeImage(System.Windows.Media.Imaging.BitmapImageExtensions.GetSystemBitmap(memBmpImg));
            }

            // Set on every construction, with or without a stamp file.
            IsDeletable = IsToolboxAvailable;
            _deleteCommand = new DelegateCommand(SetDeleted);
        }
        #endregion
        public System.Windows.Media.Imaging.BitmapImage BitmapImageSource
        {
            get => _bitmapImageSource;
            set
            {
                _bitmapImageSource = value;
                OnPropertyChanged(nameof(BitmapImageSource));
            }
        }

        public ICommand DeleteCommand => _deleteCommand;
    }
}
