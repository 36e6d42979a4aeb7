using System;
using System.Reflection;
using System.Windows;
using NLog;
using Telerik.Windows.Controls;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// The source an error is logged under when no window is at hand: the running program.
    /// </summary>
    public static class ErrorContext
    {
        public static string Current => (Assembly.GetEntryAssembly() ?? typeof(ErrorContext).Assembly).GetName().Name;
    }

    /// <summary>
    /// Logs an error; with a window as its source it is also shown there under the title passed.
    /// </summary>
    public static class Logger2
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void LogError(object source, string message, object title, Exception exception)
        {
            Logger.Error(exception, "{0}: {1}", source, message);
            if (source is Window owner)
                RadWindow.Alert(new DialogParameters { Header = title, Content = message, Owner = owner });
        }
    }
}
