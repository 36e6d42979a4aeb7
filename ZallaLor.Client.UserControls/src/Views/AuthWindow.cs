using System;
using System.Windows;
using System.Windows.Controls;

namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// The sign-in window CommonFunctions.GetAccessToken shows: a web view opened on the given address. It closes itself
    /// once the service redirects back with a code or token, so the address it ended on carries them.
    /// </summary>
    public class AuthWindow : Window
    {
        public AuthNavigation Navigation { get; }

        public AuthWindow(string url)
        {
            Navigation = new AuthNavigation();
            Navigation.SourceWebView.Navigated += (sender, e) =>
            {
                var address = e.Uri?.ToString() ?? string.Empty;
                if (address.Contains("code=") || address.Contains("access_token="))
                {
                    Close();
                }
            };
            Content = Navigation.SourceWebView;
            Navigation.SourceWebView.Navigate(new Uri(url));
        }
    }

    public class AuthNavigation
    {
        public WebBrowser SourceWebView { get; } = new WebBrowser();
    }
}
