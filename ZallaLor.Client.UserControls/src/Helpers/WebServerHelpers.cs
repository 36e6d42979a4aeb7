/*
 * Turns an exception into a warning message box and status bar updates. A WebServiceException with
 * status 503 sets the given status slot to "no connection" and shows the 503 text. Other web
 * statuses are matched against header names in the message before falling back to logging and
 * showing the message chain. Any other exception resets slot 1 to ready, logs, and shows the
 * chain.
 */
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Events;
using ServiceStack;
using System;
using System.Text;
using System.Windows;

namespace ZallaLor.Client.UserControls.Helpers
{
    using NLog;

    public class WebServerHelpers
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void HandleException(IEventAggregator eventAggregator, int statusbarIndex, Exception e)
        {
            if (e is WebServiceException x)
            {
                // Non-503 web errors leave the status bar unchanged.
                if (x.StatusCode != 503)
                {
                    // The checks run in this order and the first match wins. These three cases are
                    // not logged.
                    if (e.Message.Contains("X-Activation"))
                    {
                        MessageBox.Show(Language.Instance.MainWindow2SessionTimeOut, LanguageWindowsCommon.Instance.WarningError, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (e.Message.Contains("X-Token"))
                    {
                        MessageBox.Show(LanguageWindowsCommon.Instance.SessionLogoutError, LanguageWindowsCommon.Instance.WarningError, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (e.Message.Contains("X-Service-Mode"))
                    {
                        MessageBox.Show(LanguageWindowsCommon.Instance.WarningServiceMode, LanguageWindowsCommon.Instance.WarningError, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    Logger.Error(e.Message);
                    MessageBox.Show(GetMessage(e), LanguageWindowsCommon.Instance.WarningError, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                
                ShowWebServiceException(eventAggregator, statusbarIndex);
                return;
            }

            // Slot 1 is fixed here; statusbarIndex is only used on the 503 path.
            UpdateStatusBar(eventAggregator, 1, Language.Instance.CommonStatusReady);
            Logger.Error(e.Message);
            string message = GetMessage(e);
            MessageBox.Show(message, LanguageWindowsCommon.Instance.WarningError, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Produces one line per exception down the inner chain. An outer "A" wrapping "B" gives
        /// "A" and "B" on separate lines, each ended with Environment.NewLine.
        /// </summary>
        private static string GetMessage(Exception e)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception ex = e; ex != null; ex = ex.InnerException)
            {
                sb.AppendLine(ex.Message);
            }

            return sb.ToString();
        }

        private static void ShowWebServiceException(IEventAggregator eventAggregator, int statusbarIndex)
        {
            UpdateStatusBar(eventAggregator, 1, Language.Instance.CommonStatusReady);
            // If statusbarIndex is 1, this update replaces the ready text set just before.
            UpdateStatusBar(eventAggregator, statusbarIndex, LanguageWindowsCommon.Instance.StatusNoConnectionToServer);
            MessageBox.Show(Language.Instance.CommonErrStatusCode503, LanguageWindowsCommon.Instance.WarningError, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private static void UpdateStatusBar(IEventAggregator eventAggregator, int index, string caption, string value = null)
        {
            // The publish is not awaited, so the caller continues before the update is handled.
            eventAggregator.PublishOnUIThreadAsync(new StatusBarUpdateEvent(index, caption, value));
        }
    }
}
