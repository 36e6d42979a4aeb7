using System;
using System.Linq;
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

        public static string GetElementValue(this System.Xml.Linq.XElement element) => element.Value;

        /// <summary>
        /// The connector's settings as XML.
        /// </summary>
        public static System.Xml.Linq.XElement GetConnectorSettingsXElement(this Qualeto.Connectors.IConnector connector)
        {
            return System.Xml.Linq.XElement.Parse(connector.Settings);
        }

        /// <summary>
        /// The address the connector's settings name (a BaseUrl, ServerUrl or Url element), else its name.
        /// </summary>
        public static string BaseUrl(this Qualeto.Connectors.IConnector connector)
        {
            string url = null;
            if (!string.IsNullOrWhiteSpace(connector.Settings))
            {
                url = connector.GetConnectorSettingsXElement().Descendants()
                    .FirstOrDefault(e => e.Name.LocalName.Equals("BaseUrl", StringComparison.OrdinalIgnoreCase)
                                         || e.Name.LocalName.Equals("ServerUrl", StringComparison.OrdinalIgnoreCase)
                                         || e.Name.LocalName.Equals("Url", StringComparison.OrdinalIgnoreCase))?.Value;
            }

            return url ?? connector.Name ?? string.Empty;
        }

        /// <summary>
        /// Every question answered as it must be: required ones not blank, patterns and minimum lengths met.
        /// </summary>
        public static bool CanSubmit(this Interfaces.IQuestionScreen[] questions)
        {
            return questions.All(q => (!q.IsRequired || !string.IsNullOrWhiteSpace(q.Value)) && q.RegexMatches && q.MinLengthMatches);
        }

        /// <summary>
        /// There is something to upload.
        /// </summary>
        public static bool CanSubmit(this Interfaces.IFileRepository fileRepository) => fileRepository.AnyFilesToUpload;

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
