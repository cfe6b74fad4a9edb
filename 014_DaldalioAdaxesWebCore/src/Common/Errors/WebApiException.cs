/*
 * An exception that carries the HTTP status to report. The constructors that take only a message
 * or an inner exception set the status to 500 Internal Server Error. The message-and-status
 * constructor sets the status it is given but takes no inner exception.
 */
using System;
using System.Net;

namespace Daldalio.Adaxes.Web.Core.Common.Errors
{
    public class WebApiException : Exception
    {
        private readonly HttpStatusCode status;

        public WebApiException()
            : this(null) { }

        public WebApiException(string message)
            : this(message, null)
        { }

        public WebApiException(string message, Exception innerException)
            : base(message, innerException)
        {
            status = HttpStatusCode.InternalServerError;
        }

        public WebApiException(string message, HttpStatusCode status)
            : base(message)
        {
            this.status = status;
        }

        public HttpStatusCode Status => status;
    }
}
