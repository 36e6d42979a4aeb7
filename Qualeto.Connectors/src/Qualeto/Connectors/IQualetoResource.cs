/*
 * Supplies optional WPF bitmap icons for the active and disabled states.
 */
using System.Windows.Media.Imaging;

namespace Qualeto.Connectors;

public interface IQualetoResource
{
    #region Instance Properties

    BitmapSource? ActiveIcon { get; }
    BitmapSource? DisabledIcon { get; }

    #endregion
}
