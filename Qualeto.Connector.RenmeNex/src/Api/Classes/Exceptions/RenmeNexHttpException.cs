using System.Net;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Exceptions
{
    /// <summary>
    /// Represents an exception thrown from the client when
    /// the server does not provide a custom error response,
    /// but instead, frustratingly, provides only the simple
    /// HTTP status codes.  This implies there is a problem
    /// outside the purview of the RenmeNex API service itself,
    /// such as an invalid URI, a failure on an upstream
    /// service such as a gateway, load balancer or altogether
    /// nasty exceptions such as a 500 for an undiagnosed,
    /// unspecified server error.
    /// </summary>
    public class RenmeNexHttpException : RenmeNexException
    {
        /// <summary>
        /// Gets the error HTTP status code.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// Constructs the HTTP exception with the specific summary,
        /// message, and HTTP status code detailing the failure as
        /// best as one might (or might not) from the code.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="statusCode">The HTTP status code associated
        /// with this server failure.</param>
        public RenmeNexHttpException(string message, HttpStatusCode statusCode) : base(message)
        {
            StatusCode = statusCode;
        }
    }
}
