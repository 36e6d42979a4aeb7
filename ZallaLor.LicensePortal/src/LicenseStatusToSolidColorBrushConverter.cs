/*
 * Turns a LicenseStatus into one of four brushes set through its properties, for one-way bindings.
 * Values that are not a LicenseStatus, and statuses outside the four listed, fall back to
 * ActiveBrush.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Ubunye.Licensing.Types;

namespace ZallaLor.LicensePortal;

public class LicenseStatusToSolidColorBrushConverter : IValueConverter
{
  public SolidColorBrush ActiveBrush { get; set; }

  public SolidColorBrush ExpiredBrush { get; set; }

  public SolidColorBrush DisabledBrush { get; set; }

  /// <summary>
  /// If any brush is left unset, Convert returns null for its status.
  /// </summary>
  public SolidColorBrush DeactivatedBrush { get; set; }

  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    if (!(value is LicenseStatus))
    {
      return ActiveBrush;
    }
    var licenseStatus = (LicenseStatus)value;
    switch (licenseStatus)
    {
      case LicenseStatus.Active:
        return ActiveBrush;
      case LicenseStatus.Expired:
        return ExpiredBrush;
      case LicenseStatus.Disabled:
        return DisabledBrush;
      case LicenseStatus.Deactivated:
        return DeactivatedBrush;
      default:
        return ActiveBrush;
    }
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // Throws, so a two-way binding through this converter fails when it writes back to the source.
    throw new NotSupportedException();
  }
}
