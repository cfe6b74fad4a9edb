/*
 * Extension helpers for HttpRequestMessage. One finds the ASP.NET HttpContext behind a Web API
 * request; the other builds an error response from an exception's message, adding the inner
 * exception's message as Details.
 */
using System;
using System.Web;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.Core.Http
{
	public static class HttpRequestMessageExtender
	{
		public static HttpContextBase GetHttpContext(this HttpRequestMessage requestMessage)
		{
			if ((object)requestMessage == null)
				throw new ArgumentNullException("requestMessage");

			// Prefers the context the host stores under 'MS_HttpContext'. HttpContext.Current is
			// wrapped only when that key is absent, and null is returned when neither gives a
			// context.
			if (requestMessage.Properties.ContainsKey("MS_HttpContext"))
			{
				var context = requestMessage.Properties["MS_HttpContext"] as HttpContextBase;
				if ((object)context != null)
					return context;
			}
			else if (HttpContext.Current != null)
			{
				return new HttpContextWrapper(HttpContext.Current);
			}

			return null;
		}

		public static HttpResponseMessage CreateErrorResponseMessage(
			this HttpRequestMessage request,
			Exception exception,
			HttpStatusCode status)
		{
			if ((object)exception == null)
				throw new ArgumentNullException("exception");

			var httpError = new HttpError(exception.Message);
			if (exception.InnerException != null)
				httpError.Add("Details", exception.InnerException.Message);
			return request.CreateErrorResponse(status, httpError);
		}
	}
}
