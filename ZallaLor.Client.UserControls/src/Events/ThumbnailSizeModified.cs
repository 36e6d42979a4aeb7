namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Published by the main view when the thumbnails' scale is set.
    /// </summary>
    public class ThumbnailSizeModified
    {
        public ThumbnailSizeModified(int scale)
        {
            Scale = scale;
        }

        public int Scale { get; }
    }
}
