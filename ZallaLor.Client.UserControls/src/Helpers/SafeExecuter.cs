using System;
using System.Windows;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Shows the dialogs' messages and questions on the UI thread, whichever thread asks.
    /// </summary>
    public static class SafeExecuter
    {
        /// <summary>
        /// The look of a yes/no question.
        /// </summary>
        public static MessageBoxImage QuestionOptions => MessageBoxImage.Question;

        /// <summary>
        /// Asks a yes/no question and runs the action of the answer (either may be null). The standard message box
        /// shows its own Yes/No captions.
        /// </summary>
        public static void ShowQuestion(string caption, string question, Action yes, Action no, MessageBoxImage options, string yesText, string noText)
        {
            OnUiThread(() =>
            {
                var answer = MessageBox.Show(question, caption, MessageBoxButton.YesNo, options);
                (answer == MessageBoxResult.Yes ? yes : no)?.Invoke();
            });
        }

        /// <summary>
        /// Shows a message (a text, or an exception's message) over the owner window when one is given.
        /// </summary>
        public static void ShowMessageBox(string caption, object message, object owner, string okText)
        {
            string text = message is Exception exception ? exception.Message : message?.ToString();
            OnUiThread(() =>
            {
                if (owner is Window window)
                {
                    MessageBox.Show(window, text, caption, MessageBoxButton.OK);
                }
                else
                {
                    MessageBox.Show(text, caption, MessageBoxButton.OK);
                }
            });
        }

        /// <summary>
        /// Asks for a line of text over the owner's window; the answer goes to the callback unless the prompt is
        /// cancelled.
        /// </summary>
        public static void ShowInputPrompt(string caption, string label, string defaultValue, Action<string> onResult, DependencyObject owner, string okText, string cancelText)
        {
            OnUiThread(() => Telerik.Windows.Controls.RadWindow.Prompt(new Telerik.Windows.Controls.DialogParameters
            {
                Header = caption,
                Content = label,
                DefaultPromptResultValue = defaultValue,
                OkButtonContent = okText,
                CancelButtonContent = cancelText,
                Owner = owner == null ? null : Window.GetWindow(owner),
                Closed = (s, e) => { if (e.DialogResult == true) onResult(e.PromptResult); }
            }));
        }

        private static void OnUiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
