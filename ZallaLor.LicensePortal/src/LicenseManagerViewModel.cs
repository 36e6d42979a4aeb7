/*
 * Backs the license manager window: it builds one LicenseManagerUserControl for the owner at
 * construction and exposes it, along with the localized close caption, as read-only properties.
 */
using System.Windows;
using System.Windows.Controls;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace ZallaLor.LicensePortal;

public class LicenseManagerViewModel : ViewModelBase
{
  private readonly ContentControl licenseManagerContentControl;
  /// <summary>
  /// Chains to the other constructor with a null owner.
  /// </summary>
  public LicenseManagerViewModel()
   : this(null)
  {
  }

  public LicenseManagerViewModel(Window owner)
   : base(owner)
  {
    licenseManagerContentControl = new LicenseManagerUserControl(owner);
  }

  public ContentControl LicenseManagerContentControl
  {
    get { return licenseManagerContentControl; }
  }

  public string CloseCaption
  {
    get
    {
      return Portal.Resources.PortalResources.BtnClose;
    }
  }
}
