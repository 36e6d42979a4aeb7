// Stand-in for ServiceStack.WebServiceException (ServiceStack's client is not served).
// Here JsonHttpClient throws it for an HTTP error status, with the status code and the reply body.
using System;

namespace ServiceStack
{
    public class WebServiceException : Exception
    {
        public WebServiceException()
        {
        }

        public WebServiceException(string message) : base(message)
        {
        }

        public WebServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public int StatusCode { get; set; }

        public string StatusDescription { get; set; }

        public string ResponseBody { get; set; }
    }
}
