/*
 * Hosts the license manager in a window whose data context is a LicenseManagerViewModel. The
 * static ShowLicenseManager creates and shows such a window, logging and displaying any exception
 * it raises. The loaded and closing handlers restore and save the window's size and position
 * through the user preferences store.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using NLog;
using ZallaLor.Client.Ui.Common.Dialogs;
using ZallaLor.Client.Ui.Common.Settings;

namespace ZallaLor.LicensePortal;

public partial class LicenseManagerWindow : IComponentConnector
{
  private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

  /// <summary>
  /// Set only while ShowLicenseManager is running, so a second call made in that span returns at
  /// once.
  /// </summary>
  private static LicenseManagerWindow _licenseManagerWindow;

  public LicenseManagerWindow()
  {
    InitializeComponent();
    // With no owner given, the window itself is passed to the view model as its owner.
    DataContext = new LicenseManagerViewModel(this);
  }

  public LicenseManagerWindow(Window owner)
  {
    InitializeComponent();
    Owner = owner;
    DataContext = new LicenseManagerViewModel(owner);
  }

  private void BtnCloseClick(object sender, RoutedEventArgs e)
  {
    DialogResult = true;
  }

  public static void ShowLicenseManager()
  {
    if (_licenseManagerWindow != null)
    {
      return;
    }
    try
    {
      _licenseManagerWindow = new LicenseManagerWindow();
      ApplicationHelper.ShowApplicationWindow(_licenseManagerWindow);
      return;
    }
    catch (Exception exception)
    {
      Logger.Error(exception);
      new ExceptionMessageBox(null, exception).ShowDialog();
      return;
    }
    finally
    {
      // Runs after success and after a handled exception alike, so the next call can open a new
      // window.
      _licenseManagerWindow = null;
    }
  }

  /// <summary>
  /// Any failure is swallowed: properties assigned before the failure keep their new values, and
  /// the rest keep their current ones.
  /// </summary>
  private void LoadSettings()
  {
    try
    {
      var userPreferences = UserPreferences.GetApplicationPreferences();
      Width = userPreferences.GetApplicationLicensePortalSetting(XmlConstants.WidthAttributeName);
      Height = userPreferences.GetApplicationLicensePortalSetting(XmlConstants.HeightAttributeName);
      Top = userPreferences.GetApplicationLicensePortalSetting(XmlConstants.TopAttributeName);
      Left = userPreferences.GetApplicationLicensePortalSetting(XmlConstants.LeftAttributeName);
    }
    catch
    {
    }
  }

  private void SaveSettings()
  {
    try
    {
      var userPreferences = UserPreferences.GetApplicationPreferences();
      userPreferences.SetApplicationLicensePortalSetting(XmlConstants.WidthAttributeName, Width);
      userPreferences.SetApplicationLicensePortalSetting(XmlConstants.HeightAttributeName, Height);
      userPreferences.SetApplicationLicensePortalSetting(XmlConstants.TopAttributeName, Top);
      userPreferences.SetApplicationLicensePortalSetting(XmlConstants.LeftAttributeName, Left);
      // Stores Normal no matter what the current WindowState is.
      userPreferences.SetApplicationLicensePortalSetting(XmlConstants.WindowingState, WindowState.Normal);
      userPreferences.Save();
    }
    catch
    {
    }
  }

  private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
  {
    SaveSettings();
  }

  private void WindowLoaded(object sender, RoutedEventArgs e)
  {
    LoadSettings();
  }
}
