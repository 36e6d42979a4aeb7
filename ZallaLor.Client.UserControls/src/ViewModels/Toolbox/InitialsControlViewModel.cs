/*
 * Toolbox item for the user's initials image. If the cached image file exists, the constructor
 * reads it fully into memory and decodes it into a WPF BitmapImage for the view. It also turns
 * that image into a resized GDI+ bitmap for drawing onto the page. If the file is missing, both
 * images stay null and only deletability and the delete command are set.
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
    public class InitialsControlViewModel : ToolboxItem
    {
        /// <summary>
        /// Null when no initials file existed at construction; it is assigned once and raises no
        /// notification.
        /// </summary>
        public System.Drawing.Bitmap ImageBitmap;


        private System.Windows.Media.Imaging.BitmapImage _bitmapImageSource;

        public static System.Windows.Media.SolidColorBrush ThemeColor => WpfHelper.GetAccentColorBrush(ThemeHelper.DefaultTheme);
        /// <summary>
        /// The cache path is resolved again on every access.
        /// </summary>
        private string ImageSource => SettingsHelper.PortalCachePath("sign-p.png");

        private readonly ICommand _deleteCommand;

        #region Constructors
        public InitialsControlViewModel()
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
                // OnLoad decodes the whole stream during EndInit, which is why the memory stream
                // can be closed right after without breaking the image.
                memBmpImg.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                memBmpImg.StreamSource = memImgStream;
                memBmpImg.EndInit();

                // Goes through the setter, so the view is notified even though this runs inside
                // the constructor.
                this.BitmapImageSource = memBmpImg;

                memImgStream.Close();
                // The GDI+ copy is taken from the already decoded BitmapImage, not from the
                // stream.
                ImageBitmap = SettingsHelper.ResizeImage(System.Windows.Media.Imaging.BitmapImageExtensions.GetSystemBitmap(memBmpImg));
            }

            // Runs whether or not the image was loaded.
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
