/*
 * The shared base of the image read providers: a page count and an image-added event.
 */
using System;
using ZallaLor.Ui.Common.Virtualization.Providers.Helpers;

namespace ZallaLor.Ui.Common.Virtualization.Providers.Interfaces
{
    public interface IImageReadProviderBase
    {
        int PageCount { get; }
        event EventHandler<BitmapImageEventArgs> ImageAddedEvent;
    }
}
