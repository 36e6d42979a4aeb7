/*
 * Attaches a bool property to a window. While the property is true, each move clamps the window's
 * left and top so that the whole window stays inside the desktop's work area.
 */
using System;
using System.Windows;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// IsRestricted keeps a window inside the desktop's work area when it is moved.
    /// </summary>
    public static class WindowBehaviors
    {
        public static readonly DependencyProperty IsRestrictedProperty = DependencyProperty.RegisterAttached(
            "IsRestricted", typeof(bool), typeof(WindowBehaviors), new PropertyMetadata(false, OnIsRestrictedChanged));

        public static bool GetIsRestricted(Window window) => (bool)window.GetValue(IsRestrictedProperty);

        public static void SetIsRestricted(Window window, bool value) => window.SetValue(IsRestrictedProperty, value);

        private static void OnIsRestrictedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (Window)d;
            // The handler is removed first, so setting true again adds no second handler, and
            // setting false leaves none attached.
            window.LocationChanged -= KeepInWorkArea;
            if ((bool)e.NewValue)
            {
                window.LocationChanged += KeepInWorkArea;
            }
        }

        private static void KeepInWorkArea(object sender, EventArgs e)
        {
            var window = (Window)sender;
            var area = SystemParameters.WorkArea;
            // This clamps Left to the range from area.Left to area.Right minus the width. For
            // example, with an area of 0–1920, a width of 800 and Left 1500, Left becomes 1120. A
            // window wider than the area goes to area.Left, because Max is applied last.
            window.Left = Math.Max(area.Left, Math.Min(window.Left, area.Right - window.ActualWidth));
            window.Top = Math.Max(area.Top, Math.Min(window.Top, area.Bottom - window.ActualHeight));
        }
    }
}
