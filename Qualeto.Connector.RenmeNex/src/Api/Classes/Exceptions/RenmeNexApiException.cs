using Qualeto.Connector.RenmeNex.Api.Classes.Models;
using System.Linq;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Exceptions
{
    /// <summary>
    /// Represents an exception volunteered by the RenmeNex service as a custom
    /// error code, message and description.
    /// </summary>
    public class RenmeNexApiException : RenmeNexException
    {
        readonly ApiError _apiError;

        /// <summary>
        /// Gets the main error exception code provided by the API
        /// service.
        /// </summary>
        public string ErrorKey => _apiError.ErrorKey;

        /// <summary>
        /// Gets the HTTP code / error or success code returned by the API.
        /// </summary>
        public int StatusCode => _apiError.StatusCode;

        /// <summary>
        /// Gets the main error message returned by the API service.
        /// This may, hopefully, be translated to the client's preferred
        /// language if desired.
        /// </summary>
        public string Summary => _apiError.Summary;

        /// <summary>
        /// Gets a reference URL provided by the API service in its
        /// custom exception model that supplies more information
        /// about this exception.
        /// </summary>
        public string DescriptionUrl => _apiError.DescriptionUrl;

        /// <summary>
        /// Constructs the exception from the error returned by the API service.
        /// </summary>
        /// <param name="apiError">The error returned by the API service.</param>
        public RenmeNexApiException(ApiError apiError)
        {
            _apiError = apiError;
        }
    }
}
