using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ZallaLor.Client.Desktop.Views
{
    /// <summary>
    /// A borderless window in the middle of the screen showing a line of text (the file version) while the
    /// client starts; the first loaded screen fades it out or closes it.
    /// </summary>
    public class SplashScreen : Window
    {
        public SplashScreen(string text)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new TextBlock { Text = text, Margin = new Thickness(48, 32, 48, 32) };

            // Neither the main window nor the active one, which the window manager takes as the shell's owner: WPF
            // closes owned windows with their owner, and the splash closes once the workspace has loaded.
            ShowActivated = false;
            Application.Current.MainWindow = null;
        }

        /// <summary>
        /// Fades the window out over half a second and then closes it.
        /// </summary>
        public void SplashScreenFadeOut()
        {
            var fade = new DoubleAnimation(0, TimeSpan.FromMilliseconds(500));
            fade.Completed += (sender, e) => Close();
            BeginAnimation(OpacityProperty, fade);
        }
    }
}
