/*
 * Decodes a byte array into a frozen WPF bitmap, and returns null for null or empty input.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class IconHelper
    {
        public static BitmapImage LoadImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0) return null;
            var image = new BitmapImage();
            using (var mem = new MemoryStream(imageData))
            {
                mem.Position = 0;
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // OnLoad makes EndInit read the whole stream, so the bitmap stays valid after the
                // using block disposes it.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = null;
                image.StreamSource = mem;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }
    }
}
