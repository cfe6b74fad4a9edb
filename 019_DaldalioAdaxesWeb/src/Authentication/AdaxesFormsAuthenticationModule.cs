/*
 * Runs forms authentication for the web interface as an HTTP module. Init reads the authentication
 * section once per application domain into static fields, and registers the request handlers only
 * when the mode is Forms. AuthenticateRequest rebuilds the user principal from the forms cookie,
 * renews or renames the ticket and reissues the cookie when it changed. It also lets the login
 * page and WebResource.axd bypass authorization. EndRequest turns a 401 response into a redirect
 * to the login page carrying ReturnUrl; the per-instance flags tie the three events of one request
 * together and are cleared at its end. The path helpers below turn a relative login URL into an
 * application-absolute one.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Authentication
{
	/// <summary>
	/// Represents the Adaxes HTTP Forms authentication module.
	/// </summary>
	public class AdaxesFormsAuthenticationModule : IHttpModule
	{
		/// <summary>
		/// Shared by all module instances; GetCompleteLoginUrl overwrites it with the combined,
		/// rooted path on first use, so later calls skip the combining.
		/// </summary>
		private static string loginUrl;
		/// <summary>
		/// Static, so the configuration section is read by the first Init only and its result is
		/// reused by every later instance.
		/// </summary>
		private static bool authChecked = false;
		private static bool authRequired = false;
		/// <summary>
		/// ASP.NET gives each HttpApplication its own module instance, which serves one request at
		/// a time, so these flags describe the current request only.
		/// </summary>
		private bool authCalled = false;
		private bool postAuthCalled = false;
		
		/// <summary>
		/// Initializes the module.
		/// </summary>
		/// <param name="context">The application context.</param>
		public void Init(HttpApplication context)
		{
			// insure that we're being initialized properly
			if (context == null)
				throw new ArgumentNullException("context");

			// The web interface has no Global.asax: its settings are initialized here, once for the
			// application (Init returns at once when they already are).
			Initializer.Init();

			// ensure the configuration is loaded (only needs to be done once)
			if (!authChecked)
			{
				AuthenticationSection authConfig =
					(AuthenticationSection)ConfigurationManager.GetSection("system.web/authentication");
				// Only Forms mode registers the handlers; any other mode leaves the module inert.
				authRequired = authConfig.Mode == AuthenticationMode.Forms;
				loginUrl = authConfig.Forms.LoginUrl;
				// A missing setting falls back to a relative page name, which GetCompleteLoginUrl
				// later resolves against the application path.
				if (loginUrl == null)
					loginUrl = "login.aspx";
				authChecked = true;
			}

			// if we're using forms authentication register relevant events
			if (authRequired)
			{
				// initialize forms authentication
				FormsAuthentication.Initialize();

				// setup events for authentication processing
				context.AuthenticateRequest += new EventHandler(this.Application_AuthenticateRequest);
				// The post-authenticate handler only records that authentication finished, so
				// EndRequest can tell a 401 raised after it from one raised earlier.
				context.PostAuthenticateRequest += new EventHandler(this.Application_PostAuthenticateRequest);
				context.EndRequest += new EventHandler(this.Application_EndRequest);
			}
		}
		/// <summary>
		/// Processes HTTP requests.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">A <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
		private void Application_AuthenticateRequest(object sender, EventArgs e)
		{
			// Lets EndRequest know this request went through authentication.
			authCalled = true;
			HttpApplication app = (HttpApplication) sender;
			HttpContext context = app.Context;

			HttpCookie cookie = null;

			// A principal set by an earlier module is kept as is.
			if (context.User == null)
			{
				FormsAuthenticationTicket ticket;
				// ignore errors while reading the ticket, so that the login page can open
				try
				{
					// ExtractTicketFromCookie already returns null for undecryptable or expired
					// tickets; this guard covers anything else it throws, so a broken cookie still
					// lets the login page open.
					ticket = ExtractTicketFromCookie(context, FormsAuthentication.FormsCookieName);
				}
				catch(Exception)
				{
					ticket = null;
				}

				if (ticket != null && !ticket.Expired)
				{
					FormsAuthenticationTicket newTicket = ticket;
					// RenewTicketIfOld returns a new ticket when more than half the timeout has
					// passed and the same instance otherwise; the reference check further down
					// relies on that.
					if (FormsAuthentication.SlidingExpiration)
						newTicket = FormsAuthentication.RenewTicketIfOld(ticket);

					// Set before the name correction so the context handed to
					// CorrectUserNameForAuthorization already carries the ticket's identity.
					context.User = new GenericPrincipal(new FormsIdentity(newTicket), new string[] { });
					
					string username = AuthenticationUtils.CorrectUserNameForAuthorization(newTicket.Name, HttpContextImpl.GetCurrent(context), true);
					// Names differing only in case keep the original ticket; any other difference
					// builds a copy with the corrected name and all other fields unchanged.
					if (!StringComparer.OrdinalIgnoreCase.Equals(username, newTicket.Name))
					{
						newTicket = new FormsAuthenticationTicket(
							newTicket.Version, 
							username, 
							newTicket.IssueDate, 
							newTicket.Expiration, 
							newTicket.IsPersistent, 
							newTicket.UserData, 
							newTicket.CookiePath);
					}

					context.User = new GenericPrincipal(new FormsIdentity(newTicket), new string[] { });

					// For a non-root cookie path the request cookie takes the ticket's path, so a
					// reissued cookie keeps it.
					if (!newTicket.CookiePath.Equals("/"))
					{
						cookie = context.Request.Cookies[FormsAuthentication.FormsCookieName];
						if (cookie != null)
							cookie.Path = newTicket.CookiePath;
					}

					// The cookie is reissued only when the ticket object changed, meaning it was
					// renewed or renamed.
					if ( !object.ReferenceEquals(newTicket, ticket) )
					{
						string cookieValue = FormsAuthentication.Encrypt(newTicket);
						// cookie is non-null here only if the path branch above ran; then the
						// request cookie is reused, otherwise a fresh cookie with the ticket's
						// path is made.
						if (cookie != null)
							cookie = context.Request.Cookies[FormsAuthentication.FormsCookieName];
						if (cookie == null)
						{
							cookie = new HttpCookie(FormsAuthentication.FormsCookieName, cookieValue);
							cookie.Path = newTicket.CookiePath;
						}
						// Non-persistent tickets leave Expires unset, giving a session cookie.
						if (newTicket.IsPersistent)
							cookie.Expires = newTicket.Expiration;
						cookie.Value = cookieValue;
						cookie.Secure = FormsAuthentication.RequireSSL;
						cookie.HttpOnly = true;
						if (FormsAuthentication.CookieDomain != null)
							cookie.Domain = FormsAuthentication.CookieDomain;
						// Remove before Add so the response carries one cookie of this name.
						context.Response.Cookies.Remove(cookie.Name);
						context.Response.Cookies.Add(cookie);
					}
				}
			}

			// The login page must always be reachable, so authorization is skipped and
			// cookieless-mode detection is given a chance to redirect.
			if (AccessingLoginPage(context))
			{
				context.SkipAuthorization = true;
				CallCookielessHelperRedirectWithDetectionIfRequired(context);
			}
			// Script and style resources served through WebResource.axd are also exempt, so the
			// login page can load them.
			if (!context.SkipAuthorization && IsValidWebResourceRequest(context))
			{
				context.SkipAuthorization = true;
			}
		}

		private void Application_PostAuthenticateRequest(object sender, EventArgs e)
		{
			postAuthCalled = true;
		}
		private void Application_EndRequest(object sender, EventArgs e)
		{
			// Requests that never reached AuthenticateRequest are left untouched.
			if (!authCalled)
				return;

			HttpApplication app = (HttpApplication) sender;
			HttpContext context = app.Context;

			try
			{
				// A 401 produced before post-authentication ran is passed through unchanged.
				if (context.Response.StatusCode == 401 && postAuthCalled)
				{
					// If the URL differs from the application path only in casing,
					// redirect the user to the properly cased application path
					if (context.Request.ApplicationPath != null)
					{
						string rawPath = context.Request.RawUrl;

						StringComparison comparison = StringComparison.OrdinalIgnoreCase;
						// Example: application path "/App" and raw URL "/app/Default.aspx" give a
						// redirect to "/App/Default.aspx"; a correctly cased URL falls through to
						// the login redirect.
						if (rawPath.StartsWith(context.Request.ApplicationPath, comparison) && !rawPath.StartsWith(context.Request.ApplicationPath, StringComparison.Ordinal))
						{
							if (rawPath.Length == context.Request.ApplicationPath.Length)
								rawPath = context.Request.ApplicationPath; // URL root

							else
								rawPath = context.Request.ApplicationPath + rawPath.Substring(context.Request.ApplicationPath.Length);

							// The redirect does not end the response, so return prevents a second
							// redirect to the login page.
							context.Response.Redirect(rawPath, false);

							return;
						}
					}

					string path = context.Request.RawUrl;

					string completeLoginUrl = null;
					if (!string.IsNullOrEmpty(loginUrl))
						completeLoginUrl = GetCompleteLoginUrl(context);
					
					// Neither a configured empty login URL nor a failed resolution may produce a
					// redirect.
					if (string.IsNullOrEmpty(completeLoginUrl))
						throw new HttpException(Strings.ErrorLoginUrlInvalid);

					StringBuilder builder = new StringBuilder();
					// An existing ReturnUrl in the login URL is stripped first, so the result
					// holds exactly one: "/App/l.aspx?x=1" becomes "/App/l.aspx?x=1&ReturnUrl="
					// followed by the encoded raw URL.
					if (completeLoginUrl.IndexOf('?') >= 0)
					{
						builder.Append(RemoveQueryStringVariableFromUrl(completeLoginUrl, "ReturnUrl"));
						builder.Append("&ReturnUrl=");
						builder.Append(HttpUtility.UrlEncode(path, context.Request.ContentEncoding));
					}
					else
					{
						builder.Append(completeLoginUrl);
						builder.Append("?ReturnUrl=");
						builder.Append(HttpUtility.UrlEncode(path, context.Request.ContentEncoding));
					}

					// A signed-in user who still got a 401 lacks rights, so the login page also
					// receives an access-denied message.
					if (context.User.Identity.IsAuthenticated)
					{
						builder.Append("&error=");
						builder.Append(HttpUtility.UrlEncode(
							Strings.AccessIsDenied, context.Request.ContentEncoding));
					}

					context.Response.Redirect(builder.ToString(), false);
				}
			}
			finally
			{
				// Cleared in finally so the next request on this instance starts clean even if the
				// redirect throws.
				authCalled = false;
				postAuthCalled = false;
			}
		}

		#region nested call statements
		
		/// <summary>
		/// Calls the cookieless helper redirect with detection if required.
		/// </summary>
		/// <param name="context">The context, for which the helper redirect should be invoked.</param>
		private static void CallCookielessHelperRedirectWithDetectionIfRequired(HttpContext context)
		{
			// The cookieless helper is reached through non-public members by reflection; when any
			// member is missing the call quietly does nothing, and any exception is swallowed.
			try
			{
				Type contextType = context.GetType();

				PropertyInfo cookielessHelperProperty = contextType.GetProperty("CookielessHelper",
					BindingFlags.NonPublic | BindingFlags.Instance);

				if (cookielessHelperProperty == null)
				{ 
					return; 
				}
				
				object cookielessHelperObject = cookielessHelperProperty.GetValue(context, null);

				if (cookielessHelperObject == null)
				{
					return;
				}

				Type cookielessHelperType = cookielessHelperObject.GetType();

				MethodInfo methodInfo = cookielessHelperType.GetMethod("RedirectWithDetectionIfRequired", BindingFlags.NonPublic | BindingFlags.Instance, null,
					new Type[] { typeof (string), typeof (HttpCookieMode) }, null);

				if (methodInfo == null)
				{
					return;
				}

				// Passes no URL and the configured cookie mode.
				methodInfo.Invoke(cookielessHelperObject, new object[] { null, FormsAuthentication.CookieMode });
			}
			// Fail gracefully if there is some error while trying to call the function
			catch (Exception)
			{
			}
		}
		#endregion

		private static FormsAuthenticationTicket ExtractTicketFromCookie(HttpContext context, string cookieName)
		{
			string value = null;

			HttpCookie cookie = context.Request.Cookies[cookieName];
			if (cookie != null)
				value = cookie.Value;

			FormsAuthenticationTicket ticket = null;
			// Empty or one-character values are not decrypted and leave the cookie in place.
			if (value != null && value.Length > 1)
			{
				try
				{
					ticket = FormsAuthentication.Decrypt(value);
				}
				catch
				{
					// just get rid of the cookie, because we weren't able to decrypt it
					context.Request.Cookies.Remove(cookieName);
				}

				// A null or expired ticket also removes the cookie from the request collection,
				// and null is returned.
				if (ticket != null && !ticket.Expired)
					return ticket;

				// just get rid of the cookie, because its ticket is invalid or expired
				context.Request.Cookies.Remove(cookieName);
			}

			return null;
		}

		private static bool AccessingLoginPage(HttpContext context)
		{
			// The query part of the login URL is dropped and paths are compared
			// case-insensitively.
			string completeLoginUrl = GetCompleteLoginUrl(context);
			if (string.IsNullOrEmpty(completeLoginUrl))
				return false;
			int qPos = completeLoginUrl.IndexOf('?');
			if (qPos >= 0)
				completeLoginUrl = completeLoginUrl.Substring(0, qPos);

			string requestPath = context.Request.Path;
			if (StringComparer.OrdinalIgnoreCase.Equals(requestPath, completeLoginUrl))
				return true;

			if (completeLoginUrl.IndexOf('%') >= 0)
			{
				// A percent-encoded login URL is also compared decoded, first with the default
				// encoding, then with the request's encoding.
				string path = HttpUtility.UrlDecode(completeLoginUrl);
				if (StringComparer.OrdinalIgnoreCase.Equals(requestPath, path))
					return true;
				path = HttpUtility.UrlDecode(completeLoginUrl, context.Request.ContentEncoding);
				if (StringComparer.OrdinalIgnoreCase.Equals(requestPath, path))
					return true;
			}

			return false;
		}

		private static string GetCompleteLoginUrl(HttpContext context)
		{
			if (string.IsNullOrEmpty(loginUrl))
				return string.Empty;

			// Example: "login.aspx" with application path "/App" becomes "/App/login.aspx", which
			// is rooted, so later calls return it unchanged.
			if (IsUrlRelative(loginUrl))
			{
				loginUrl = CombinePath(context.Request.ApplicationPath, VirtualPathUtility.AppendTrailingSlash(context.Request.ApplicationPath), loginUrl, context);
			}
			return loginUrl;
		}

		private static bool IsUrlRelative(string url)
		{
			// If it's an absolute path
			if (url.IndexOf(":", System.StringComparison.Ordinal) != -1)
				return false;

			return !IsUrlRooted(url);
		}
		private static bool IsUrlRooted(string url)
		{
			// An empty string counts as rooted.
			return string.IsNullOrEmpty(url) || url[0] == '/' || url[0] == '\\';
		}

		private static string CombinePath(string appPath, string basepath, string relative, HttpContext context)
		{
			string combined;
			if (string.IsNullOrEmpty(relative))
				throw new ArgumentNullException("relative");
			if (string.IsNullOrEmpty(basepath))
				throw new ArgumentNullException("basepath");

			// is the base virtual dir path root relative (e.g., "~" or "~/")
			if (basepath[0] == '~' && basepath.Length == 1)
				basepath = "~/";
			else // basepath might included a file... we don't want it
			{
				// Drops a trailing file name: "/App/page.aspx" becomes "/App/", while "/App/"
				// stays as is.
				int lastSlash = basepath.LastIndexOf('/');
				if (lastSlash < (basepath.Length - 1)) // if it is the last character, it's a path
					basepath = basepath.Substring(0, lastSlash + 1);
			}

			if (IsUrlRooted(relative)) // if relative is absolute, basepath doesn't matter
				combined = relative;

			else if (relative.Length == 1 && relative[0] == '~')
				return appPath;

			else if (IsAppRelativePath(relative))
				if (appPath.Length > 1)
					combined = appPath + "/" + relative.Substring(2);
				else
					combined = "/" + relative.Substring(2);

			else
				combined = PlainCombine(basepath, relative);
			// Every combined result is normalized, except a bare "~", which returns the
			// application path directly.
			return Reduce(combined, context);
		}

		private static bool IsAppRelativePath(string path)
		{
			if (path == null)
				return false;

			int len = path.Length;
			if (len == 0)
				return false;

			if (path[0] != '~')
				return false;

			// Accepts "~", "~/..." or "~\..." only; "~x" is not app-relative.
			return (len == 1 || path[1] == '\\' || path[1] == '/');
		}

		private static string PlainCombine(string basepath, string relative)
		{
			// Avoids a double slash when the base already ends with one.
			if (basepath[basepath.Length-1] == '/')
				return basepath + relative;

			return basepath + "/" + relative;
		}

		private static string Reduce(string path, HttpContext context)
		{
			// The query is split off so dots and slashes inside it are never normalized, then
			// reattached.
			string query = null;
			if (path != null)
			{
				int iqs = path.IndexOf('?');
				if (iqs >= 0)
				{
					query = path.Substring(iqs);
					path = path.Substring(0, iqs);
				}
			}

			path = FixVirtualPathSlashes(path);
			path = ReduceVirtualPath(path, context);

			if (query == null)
				return path;
			return path + query;
		}

		private static string FixVirtualPathSlashes(string virtualPath)
		{
			virtualPath = virtualPath.Replace('\\', '/');
			// Repeats until stable because one Replace pass turns "a///b" into "a//b"; the second
			// pass gives "a/b".
			while (true)
			{
				string collapsed = virtualPath.Replace("//", "/");
				if (collapsed == virtualPath)
					break;
				virtualPath = collapsed;
			}

			return virtualPath;
		}

		private static string ReduceVirtualPath(string path, HttpContext context)
		{
			int length = path.Length;
			
			// Look for any segment ("/./" or trailing "/.") that ends with a single dot.
			int position = 0;
			// Fast path: returns the path unchanged unless some segment is "." or "..".
			while (true)
			{
				position = path.IndexOf('.', position);
				if (position < 0)
					return path;

				if (((position == 0) || (path[position - 1] == '/')) &&
					(((position + 1) == length) || (path[position + 1] == '/') ||
					 (((path[position + 1] == '.') && (((position + 2) == length) || (path[position + 2] == '/'))))))
					break;

				position++;
			}
			
			// list records the builder length before each appended segment, so a ".." segment can
			// truncate back to the previous one.
			ArrayList list = new ArrayList();
			StringBuilder builder = new StringBuilder();
			position = 0;
			int start;
			do
			{
				start = position;
				position = path.IndexOf('/', start + 1);
				if (position < 0)
					position = length;

				// A segment here includes its leading slash, so "/." (length 2) is dropped and
				// "/.." (length 3) removes the last kept segment.
				if (((position - start) <= 3) && 
					((position < 1) || (path[position - 1] == '.')) &&
					(((start + 1) >= length) || (path[start + 1] == '.')))
				{
					if ((position - start) != 3)
						continue;

					// ".." with nothing left to remove, as in "/..", throws.
					if (list.Count == 0)
						throw new HttpException();

					// Removing the "~" segment itself rewrites the path to its
					// application-absolute form and reduces again.
					if ((list.Count == 1) && IsAppRelativePath(path))
						return ReduceVirtualPath(MakeVirtualPathAppAbsolute(path, context.Request.ApplicationPath), context);

					builder.Length = (int) list[list.Count - 1];
					list.RemoveRange(list.Count - 1, 1);
				}
				else
				{
					list.Add(builder.Length);
					builder.Append(path, start, position - start);
				}

			}
			while (position != length);

			string str = builder.ToString();
			// A fully reduced path becomes "/" when rooted and "." otherwise.
			if (str.Length != 0)
				return str;
			
			if ((length > 0) && (path[0] == '/'))
				return "/";

			return ".";
		}

		/// <summary>
		/// Example: "~/a" under root "/" gives "/a"; a non-rooted path that is not app-relative
		/// throws.
		/// </summary>
		internal static string MakeVirtualPathAppAbsolute(string virtualPath, string applicationPath)
		{
			if ((virtualPath.Length == 1) && (virtualPath[0] == '~'))
				return applicationPath;

			if (((virtualPath.Length >= 2) && (virtualPath[0] == '~')) && ((virtualPath[1] == '/') || (virtualPath[1] == '\\')))
			{
				if (applicationPath.Length > 1)
					return (applicationPath + virtualPath.Substring(2));

				return ("/" + virtualPath.Substring(2));
			}

			if (!IsUrlRooted(virtualPath))
				throw new ArgumentOutOfRangeException("virtualPath");

			return virtualPath;
		}


		private static string RemoveQueryStringVariableFromUrl(string strUrl, string queryStringVarName)
		{
			const string amp = "&";
			const string q = "?";

			// Only occurrences at or after the first '?' are removed, in plain and URL-encoded
			// forms, with both '&' and '?' prefixes.
			int posQ = strUrl.IndexOf(q);
			if (posQ >= 0)
			{
				// remove "&<queryStringVarName>="
				string tokenAmpEq = amp + queryStringVarName + "=";
				RemoveQSVar(ref strUrl, posQ, tokenAmpEq, amp, amp.Length);

				// remove "?<queryStringVarName>="
				string tokenQEq = q + queryStringVarName + "=";
				RemoveQSVar(ref strUrl, posQ, tokenQEq, amp, q.Length);

				// remove encoded versions
				string ampEncoded = HttpUtility.UrlEncode(amp);
				string qEncoded = HttpUtility.UrlEncode(q);

				// remove "&<queryStringVarName>="
				tokenAmpEq = ampEncoded + HttpUtility.UrlEncode(queryStringVarName + "=");
				RemoveQSVar(ref strUrl, posQ, tokenAmpEq, ampEncoded, ampEncoded.Length);

				// remove "?<queryStringVarName>="
				tokenQEq = qEncoded + HttpUtility.UrlEncode(queryStringVarName + "=");
				RemoveQSVar(ref strUrl, posQ, tokenQEq, ampEncoded, qEncoded.Length);
			}

			return strUrl;
		}

		private static void RemoveQSVar(ref string strUrl, int posQ, string token, string sep, int lenAtStartToLeave)
		{
			// Occurrences are removed from the last one backwards until none remain after the '?'.
			for (int posT = strUrl.LastIndexOf(token, StringComparison.Ordinal); posT >= posQ; posT = strUrl.LastIndexOf(token, StringComparison.Ordinal))
			{
				int posD = strUrl.IndexOf(sep, posT + token.Length, StringComparison.Ordinal) + sep.Length;
				// posD below sep.Length means no separator follows, so the rest of the URL is cut
				// off.
				if (posD < sep.Length || posD >= strUrl.Length)
				{
					strUrl = strUrl.Substring(0, posT);
				}
				else
				{
					// Example: "/l.aspx?ReturnUrl=a&x=1" with token "?ReturnUrl=" keeps the '?'
					// (lenAtStartToLeave is 1) and gives "/l.aspx?x=1"; an '&' token keeps nothing
					// of itself.
					strUrl = strUrl.Substring(0, (posT + lenAtStartToLeave)) + strUrl.Substring(posD);
				}
			}
		}

		private static bool IsValidWebResourceRequest(HttpContext context)
		{
			// PlainCombine handles a root application path "/" without doubling the slash.
			string webResourcePath = PlainCombine(HttpRuntime.AppDomainAppVirtualPath, "WebResource.axd");
			return string.Equals(context.Request.Path, webResourcePath, StringComparison.OrdinalIgnoreCase);
		}

		#region IHttpModule Members

		/// <summary>
		/// Nothing to dispose.
		/// </summary>
		public void Dispose()
		{
		}

		#endregion
	}
}
