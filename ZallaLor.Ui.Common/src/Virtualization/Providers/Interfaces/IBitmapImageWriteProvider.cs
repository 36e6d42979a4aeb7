/*
 * A contract for a sink that takes Bitmap images one at a time.
 */
using System.Drawing;

namespace ZallaLor.Ui.Common.Virtualization.Providers.Interfaces
{
    public interface IBitmapImageWriteProvider
    {
        void Add(Bitmap image);
    }
}
