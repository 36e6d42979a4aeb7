using System.Drawing;

namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Published by the main view with the image the viewer shows (null: the viewer shows nothing).
    /// </summary>
    public class ImageToViewerMessage
    {
        public ImageToViewerMessage(Bitmap image)
        {
            Image = image;
        }

        public Bitmap Image { get; }
    }
}
