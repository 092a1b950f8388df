/*
 * Exception that keeps the HTTP status code of a failed request as a property and also in its
 * message.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using System;
    using System.Net;

    public class CustomHttpClientException : Exception
    {
        /// <summary>
        /// The status is concatenated by its enum name, so NotFound with "x" gives
        /// "CustomHttpClientException: Status=NotFound, message=x".
        /// </summary>
        public CustomHttpClientException(HttpStatusCode statusCode, string message) :
            base("CustomHttpClientException: Status=" + statusCode + ", message=" + message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }
}
