/*
 * Obtains an access token by showing an authentication window modally and returning the address
 * its web view ends on.
 */
using System;
using System.Windows;
using NLog;
using ZallaLor.Client.UserControls.Events;
using AuthWindow = ZallaLor.Client.UserControls.Views.AuthWindow;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class CommonFunctions
    {
        private static readonly NLog.Logger Logger =  LogManager.GetCurrentClassLogger();

        #region Get Access Token  
        public static string GetAccessToken(Window owner, string redirectUrl)
        {
            try
            {
                var authWindow = new AuthWindow(redirectUrl);
                authWindow.ShowDialog();
                // ShowDialog blocks until the window closes, so this reads the final navigated
                // URL.
                return authWindow.Navigation.SourceWebView.Source.ToString();
            }
            catch (Exception ex)
            {
                // Failures are logged with full details, then rethrown wrapped with the original
                // as the inner exception.
                Logger.Error(ex.GetFullExceptionDetails());
                throw new Exception(ex.GetFullExceptionDetails(), ex);
            }
        }
        #endregion
    }
}
