/*
 * Helpers for Web API request messages: one finds the ASP.NET context behind a request, and the
 * other turns an exception into an error response. That response's message is the exception's
 * message, with a Details entry from its inner exception when there is one.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Utils.Http
{
    public static class HttpRequestMessageExtender
    {
        public static HttpContextBase GetHttpContext(this HttpRequestMessage requestMessage)
        {
            // The request property is tried first, and HttpContext.Current is consulted only when
            // the property is absent, so a property holding something other than an
            // HttpContextBase yields null.
            if (requestMessage.Properties.ContainsKey("MS_HttpContext"))
            {
                HttpContextBase ctx = requestMessage.Properties["MS_HttpContext"] as HttpContextBase;
                if (ctx != null)
                {
                    return ctx;
                }
            }
            else if (HttpContext.Current != null)
            {
                return new HttpContextWrapper(HttpContext.Current);
            }

            return null;
        }

        public static HttpResponseMessage CreateErrorResponseMessage(
            this HttpRequestMessage request, Exception exception, HttpStatusCode status)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            System.Web.Http.HttpError httpError = new System.Web.Http.HttpError(exception.Message);
            if (exception.InnerException != null)
            {
                httpError.Add("Details", exception.InnerException.Message);
            }

            return request.CreateErrorResponse(status, httpError);
        }
    }
}
