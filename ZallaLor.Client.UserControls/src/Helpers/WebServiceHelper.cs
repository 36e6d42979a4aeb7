using System.Threading;
using ServiceStack;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// The web service address the settings pages last found.
    /// </summary>
    public static class UrlHelper
    {
        public static string WebServiceBaseUrl { get; set; }
    }

    public static class WebServiceHelper
    {
        /// <summary>
        /// The web service address the info settings hold (null or empty when none is set).
        /// </summary>
        public static string GetWebServiceString(IInfoSettings infoSettings)
        {
            return infoSettings?.ServerAddress;
        }

        /// <summary>
        /// A client of the web service at UrlHelper.WebServiceBaseUrl that waits for a reply as long as it takes,
        /// until the caller sets its Timeout.
        /// </summary>
        public static JsonHttpClient GetServiceStackWebServiceWithoutTimeout()
        {
            return new JsonHttpClient(UrlHelper.WebServiceBaseUrl) { Timeout = Timeout.InfiniteTimeSpan };
        }

        /// <summary>
        /// The address of the product authorization (update) service the server names, without a closing "/";
        /// null when it names none.
        /// </summary>
        public static string ReadProductAuthorization(this JsonServerInformationResponse serverInformation)
        {
            return serverInformation?.ProductAuthorization?.TrimEnd('/');
        }
    }
}
