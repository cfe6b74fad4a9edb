// A stand-in for the maker's SAML web bindings library (Daldalio.Saml.Web), which is not available:
// what a binding sends the browser: a page (OK) or a redirect (Location).
using System;
using System.Net;

namespace Daldalio.Saml.Web
{
	public class BindResult
	{
		public BindResult(HttpStatusCode httpStatusCode, string content, string contentType, Uri location)
		{
			HttpStatusCode = httpStatusCode;
			Content = content;
			ContentType = contentType;
			Location = location;
		}

		public HttpStatusCode HttpStatusCode { get; }

		public string Content { get; }

		public string ContentType { get; }

		public Uri Location { get; }
	}
}
