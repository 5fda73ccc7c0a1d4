/*
 * Exception pairing an HTTP status code with the service error body that caused it.
 */
using System;
using System.Net;

namespace Common.Support.ErrorHandling
{
    public class ServiceErrorException : Exception
    {
        public HttpStatusCode StatusCode { get; }
        public ServiceErrorResponse ServiceErrorReponse { get; }
        /// <summary>
        /// Content must not be null, because its Message becomes the exception message.
        /// </summary>
        public ServiceErrorException(HttpStatusCode statusCode, ServiceErrorResponse content) 
            : base(content.Message)
        {
            StatusCode = statusCode;
            ServiceErrorReponse = content;
        }
    }
}
