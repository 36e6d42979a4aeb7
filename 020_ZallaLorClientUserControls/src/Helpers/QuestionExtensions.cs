using System;
using System.Runtime.InteropServices;
using System.Security;
using Caliburn.Micro;
using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// The question rules the view models read from a server question, and the string checks they call as extensions.
    /// </summary>
    public static class QuestionExtensions
    {
        public static bool IsMandatory(this JsonQuestion question) => question.Required;

        public static int GetMinLength(this JsonQuestion question) => question.Minimum;

        public static int GetMaxLength(this JsonQuestion question) => question.Maximum;

        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsNotNullOrEmpty(this string value) => !string.IsNullOrEmpty(value);

        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        public static string GetValue(this System.Xml.Linq.XElement element) => element.Value;

        /// <summary>
        /// Logs a failure of a view model's background work under the view model's name.
        /// </summary>
        public static void HandleViewModelException(this IEventAggregator eventAggregator, string source, Exception exception)
        {
            NLog.LogManager.GetLogger(source).Error(exception);
        }

        /// <summary>
        /// The characters of a SecureString as a plain string.
        /// </summary>
        public static string AsPlainText(this SecureString value)
        {
            IntPtr bstr = Marshal.SecureStringToBSTR(value);
            try
            {
                return Marshal.PtrToStringBSTR(bstr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(bstr);
            }
        }
    }
}
