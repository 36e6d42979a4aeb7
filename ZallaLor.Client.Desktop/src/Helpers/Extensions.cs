using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ZallaLor.Client.Desktop
{
    public static class Extensions
    {
        /// <summary>
        /// The message of the exception and of each inner exception, one per line.
        /// </summary>
        public static string FullMessage(this Exception exception)
        {
            var message = exception.Message;

            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                message += Environment.NewLine + inner.Message;
            }

            return message;
        }

        /// <summary>
        /// An image of the named resource file of the application (pack://application:,,,/name).
        /// </summary>
        public static Image LoadImage(this string resourceName)
        {
            return new Image { Source = new BitmapImage(new Uri("pack://application:,,,/" + resourceName)) };
        }
    }
}
