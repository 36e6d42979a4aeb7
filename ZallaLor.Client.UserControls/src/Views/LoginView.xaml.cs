/*
 * Code-behind for the login view that builds its XAML content and offers the theme color as a
 * brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZallaLor.Client.UserControls.Views
{
    public partial class LoginView
    {
        /// <summary>
        /// A new brush is built from the current theme color on every read.
        /// </summary>
        public static SolidColorBrush ThemeColor => new SolidColorBrush(ThemeColorSource.GetThemeColor());

        public LoginView()
        {
            InitializeComponent();
        }
    }
}
