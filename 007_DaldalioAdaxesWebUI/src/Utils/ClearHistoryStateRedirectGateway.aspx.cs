/*
 * HTTP handler that answers with a minimal HTML page which sends the browser to the "url" query
 * parameter. It uses both a one-second meta refresh and an immediate script assignment. A missing
 * target, or one that fails the local-URL check, is replaced by the preferred redirection page.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Resources;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Script;

namespace Daldalio.Adaxes.Web.UI.Utils
{
	public class ClearHistoryStateRedirectGateway : IHttpHandler
	{
		public bool IsReusable
		{
			get
			{
				// The handler keeps no per-request state, so one instance can serve every request.
				return true;
			}
		}

		public void ProcessRequest(HttpContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			string url = context.Request.QueryString["url"];
			if (String.IsNullOrEmpty(url) || !IsLocalUrl(url, context.Request.Url))
			{
				url = PageUrl.GetPreferredPageForRedirection(null, HttpContextImpl.GetCurrent(context));
			}

			context.Response.Write("<html>");
			context.Response.Write("<head>");
			// The same URL is HTML-encoded for the meta attribute and escaped as a JavaScript
			// string for the script. The meta refresh still redirects after one second if the
			// script does not run.
			context.Response.Write(string.Format(CultureInfo.InvariantCulture,
				"<meta http-equiv=\"refresh\" content=\"1;url={0}\">",
				context.Server.HtmlEncode(url)));
			context.Response.Write(string.Format(CultureInfo.InvariantCulture,
				"<script type=\"text/javascript\">window.location.href={0}</script>",
				JavaScriptUtils.EscapeString(url, true)));
			context.Response.Write("</head>");
			context.Response.Write("<body></body>");
			context.Response.Write("</html>");
		}

		/// <summary>
		/// Absolute URLs pass only with http or https and the request's host. Relative ones fail on
		/// control characters, on a leading "//", "/\" or "\", or when a colon comes before the
		/// first "/", "?" or "#". Example: "x:y" fails, while "a.aspx?t=1:2" passes.
		/// </summary>
		private static bool IsLocalUrl(string url, Uri requestUrl)
		{
			string value = url.Trim();
			Uri uri;
			if (!Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out uri))
			{
				return false;
			}

			if (uri.IsAbsoluteUri)
			{
				return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) &&
					requestUrl != null &&
					string.Equals(uri.Host, requestUrl.Host, StringComparison.OrdinalIgnoreCase);
			}

			foreach (char c in value)
			{
				if (char.IsControl(c))
				{
					return false;
				}
			}

			if (value.StartsWith("//", StringComparison.Ordinal) ||
				value.StartsWith("/\\", StringComparison.Ordinal) ||
				value.StartsWith("\\", StringComparison.Ordinal))
			{
				return false;
			}

			int colonIndex = value.IndexOf(':');
			int pathEndIndex = value.IndexOfAny(new char[] { '/', '?', '#' });
			return colonIndex < 0 || (pathEndIndex >= 0 && colonIndex > pathEndIndex);
		}
	}
}
