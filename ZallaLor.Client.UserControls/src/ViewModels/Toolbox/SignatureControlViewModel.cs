/*
 * Toolbox item for the user's signature image. When the cached signature file is present, the
 * constructor copies its bytes into memory and decodes them into a WPF BitmapImage for display. It
 * then derives a resized GDI+ bitmap from that image for drawing onto the page. Without the file,
 * neither image is set, and only deletability and the delete command are initialised.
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
    public class SignatureControlViewModel : ToolboxItem
    {
        /// <summary>
        /// Stays null when no signature file was found; set once at construction without
        /// notification.
        /// </summary>
        public System.Drawing.Bitmap ImageBitmap;

        #region Private members

        private System.Windows.Media.Imaging.BitmapImage _bitmapImageSource;

        public static System.Windows.Media.SolidColorBrush ThemeColor => WpfHelper.GetAccentColorBrush(ThemeHelper.DefaultTheme);
        /// <summary>
        /// Resolved from the portal cache on every read.
        /// </summary>
        private string ImageSource => SettingsHelper.PortalCachePath("sign.png");

        private readonly ICommand _deleteCommand;


        #endregion

        #region Constructors

        public SignatureControlViewModel()
        {
            if (File.Exists(ImageSource)) //implemented for traversing an image from file stream, preventing 'being used in another process'
            {
                MemoryStream memImgStream = new MemoryStream();
                // The file is only opened for reading and its handle is closed once its bytes are
                // in memory, so the file is not held while the image is in use.
                using (FileStream fs = File.Open(ImageSource, FileMode.Open, FileAccess.Read))
                {
                    fs.CopyTo(memImgStream);
                    fs.Close();
                }

                System.Windows.Media.Imaging.BitmapImage memBmpImg = new System.Windows.Media.Imaging.BitmapImage();
                memBmpImg.BeginInit();
                // With OnLoad the image is fully decoded at EndInit, so closing the memory stream
                // below leaves the image intact.
                memBmpImg.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                memBmpImg.StreamSource = memImgStream;
                memBmpImg.EndInit();

                this.BitmapImageSource = memBmpImg;

                memImgStream.Close();
                // Built from the decoded BitmapImage and passed through the resize helper, so the
                // page drawing uses the resized copy while the view shows the original.
                ImageBitmap = SettingsHelper.ResizeImage(System.Windows.Media.Imaging.BitmapImageExtensions.GetSystemBitmap(memBmpImg));
            }

            // Set whether or not a signature file was found.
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
