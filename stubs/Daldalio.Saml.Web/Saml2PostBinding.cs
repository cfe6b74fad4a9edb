// A stand-in for the maker's SAML web bindings library (Daldalio.Saml.Web), which is not available:
// the HTTP-POST binding, a form of base64 fields that the browser posts.
using System;
using System.Net;
using System.Text;

namespace Daldalio.Saml.Web
{
	internal class Saml2PostBinding : Saml2Binding
	{
		public override BindResult Bind(RequestData data)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			string message = Convert.ToBase64String(Encoding.UTF8.GetBytes(data.Message));
			var html = new StringBuilder();
			html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"/></head>");
			html.Append("<body onload=\"document.forms[0].submit()\">");
			html.Append("<form method=\"post\" action=\"").Append(WebUtility.HtmlEncode(data.DestinationUrl.OriginalString)).Append("\">");
			html.Append("<input type=\"hidden\" name=\"").Append(WebUtility.HtmlEncode(data.MessageName)).Append("\" value=\"").Append(message).Append("\"/>");
			if (!string.IsNullOrEmpty(data.RelayState))
				html.Append("<input type=\"hidden\" name=\"").Append(RelayStateName).Append("\" value=\"").Append(WebUtility.HtmlEncode(data.RelayState)).Append("\"/>");
			html.Append("<input type=\"submit\" value=\"Continue\"/>");
			html.Append("</form></body></html>");

			return new BindResult(HttpStatusCode.OK, html.ToString(), "text/html", null);
		}

		public override UnbindResult Unbind(HttpRequestData request)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));

			if (!string.Equals(request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase))
				return null;

			if (!request.Form.TryGetValue(ResponseName, out string message) &&
				!request.Form.TryGetValue(RequestName, out message))
				return null;

			request.Form.TryGetValue(RelayStateName, out string relayState);
			string xml = Encoding.UTF8.GetString(Convert.FromBase64String(message));
			return new UnbindResult(xml, relayState);
		}
	}
}
