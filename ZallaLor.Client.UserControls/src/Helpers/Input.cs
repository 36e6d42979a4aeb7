using System;
using System.Windows;
using Telerik.Windows.Controls;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Asks the user for a line of text over the given view's window; the answer goes to the callback
    /// unless the prompt is cancelled.
    /// </summary>
    public static class Input
    {
        public static void PromptEx(DependencyObject owner, string header, string defaultValue, Action<string> onResult)
        {
            RadWindow.Prompt(new DialogParameters
            {
                Header = header,
                Content = header,
                DefaultPromptResultValue = defaultValue,
                Owner = owner == null ? null : Window.GetWindow(owner),
                Closed = (s, e) => { if (e.DialogResult == true) onResult(e.PromptResult); }
            });
        }
    }
}
