/*
 * Exception that carries the raw HTTP response text alongside the message and exposes it through
 * HttpResponse; the text is stored as passed, null included.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Utils
{
    [Serializable]
    public class HttpSmsSenderException : Exception
    {
        readonly string httpResponse;

        public HttpSmsSenderException(string message, string httpResponse)
            : base(message)
        {
            this.httpResponse = httpResponse;
        }
        protected HttpSmsSenderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string HttpResponse => this.httpResponse;
    }
}
