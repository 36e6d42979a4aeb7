/*
 * Caliburn screen that shows a source bitmap beside a result bitmap. On view load it gives the
 * hosting window a resize grip and takes its title from resources. When it is deactivated with
 * close, it disposes both GDI+ bitmaps and clears them, and the clearing notifies the view. The
 * icon is built anew on each read from a packed application resource and is null if loading fails.
 */
using System;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Interfaces;
using Telerik.Windows.Controls;
using ZallaLor.Client.UserControls.Properties;

namespace ZallaLor.Client.UserControls.ViewModels.Toolbox
{
    public class CompareViewModel : Screen, ICompareScreen
    {
        public CompareViewModel()
        {
        }

        protected override void OnViewLoaded(object view)
        {
            // The `as` cast yields null when the view is not a ContentControl; only a Window
            // ancestor found by the upward search gets the grip.
            var parent = (view as ContentControl).ParentOfType<System.Windows.Window>();
            if (parent != null)
                parent.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;

            DisplayName = Resources.Toolbox_Compare;
        }

        protected override void OnDeactivate(bool close)
        {
            // Deactivation without close keeps both bitmaps, so the screen can be shown again with
            // the same images.
            if (close)
            {
                SourceBitmap?.Dispose();
                ResultBitmap?.Dispose();

                // Assigning null after Dispose raises notifications, so bound views stop referring
                // to the disposed bitmaps.
                SourceBitmap = null;
                ResultBitmap = null;
            }
        }

        /// <summary>
        /// Each read creates a new Image element; any exception while loading is swallowed and null
        /// is returned to the binding.
        /// </summary>
        public System.Windows.Controls.Image Icon
        {
            get
            {
                try
                {
                    var image = new BitmapImage(new Uri(@"pack://application:,,,/ZallaLor.Client.UserControls;Component/Resources/Images/Tools/Compare_16.png", UriKind.Absolute));
                    var result = new System.Windows.Controls.Image();
                    result.Source = image;

                    return result;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        private Bitmap _sourceBitmap;
        public Bitmap SourceBitmap
        {
            get => _sourceBitmap;
            set
            {
                _sourceBitmap = value;
                NotifyOfPropertyChange(() => SourceBitmap);
            }
        }

        private Bitmap _resultBitmap;
        public Bitmap ResultBitmap
        {
            get => _resultBitmap;
            set
            {
                _resultBitmap = value;
                NotifyOfPropertyChange(() => ResultBitmap);
            }
        }

        public string OriginalCaption
        {
            get => Resources.Compare_Original;
        }

        public string ResultCaption
        {
            get => Resources.Compare_Result;
        }

    }
}
