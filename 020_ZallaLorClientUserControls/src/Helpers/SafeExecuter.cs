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
