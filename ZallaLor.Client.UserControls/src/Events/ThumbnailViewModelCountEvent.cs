namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Published by the main view when its thumbnail list changed; HasThumbnails tells whether any are left.
    /// </summary>
    public class ThumbnailViewModelCountEvent
    {
        public ThumbnailViewModelCountEvent(bool hasThumbnails)
        {
            HasThumbnails = hasThumbnails;
        }

        public bool HasThumbnails { get; }
    }
}
