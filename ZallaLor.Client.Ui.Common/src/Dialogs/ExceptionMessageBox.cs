/*
 * Builds an error dialog in code, with no XAML. The dialog shows the exception's message as
 * wrapped text, then a Details expander holding the exception's full text in a scrolling read-only
 * box, then an OK button. The window is 560 wide and cannot be resized. Its height follows its
 * content, and the owner, if given, decides where it opens.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZallaLor.Client.Ui.Common.Dialogs
{
    /// <summary>
    /// Dialog that shows an exception's message, with the full details (inner exceptions and stack
    /// trace) in a read-only box below it.
    /// </summary>
    public class ExceptionMessageBox : Window
    {
        public ExceptionMessageBox(Window owner, Exception exception)
        {
            Title = "Error";
            Width = 560;
            // Because the height is sized to the content, opening Details makes the window taller,
            // while the width stays fixed.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            // A null owner is accepted, and the dialog then opens centred on the screen instead.
            if (owner != null)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // The button is both default and cancel, so Enter and Escape each press it, and
            // pressing it closes the dialog.
            var close = new Button { Content = "OK", IsDefault = true, IsCancel = true, MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += (sender, e) => Close();

            var panel = new StackPanel { Margin = new Thickness(12) };
            // The null-conditional reads leave the message and the details empty for a null
            // exception.
            panel.Children.Add(new TextBlock { Text = exception?.Message, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new Expander
            {
                Header = "Details",
                Margin = new Thickness(0, 8, 0, 8),
                Content = new TextBox
                {
                    Text = exception?.ToString(),
                    IsReadOnly = true,
                    Height = 200,
                    TextWrapping = TextWrapping.NoWrap,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                }
            });
            panel.Children.Add(close);
            Content = panel;
        }
    }
}
