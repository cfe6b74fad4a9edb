using System;
using System.Net;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Authentication.Pages
{
	/// <summary>
	/// The presenter for authentication pages.
	/// </summary>
	/// <typeparam name="T">A class that implements the <see cref="IView"/> interface.</typeparam>
	public abstract class AuthenticationPagePresenter<T> : Presenter<T> where T : IView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AuthenticationPagePresenter&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="view">The view.</param>
		protected AuthenticationPagePresenter(T view) : base(view) { }

		/// <summary>
		/// Finishes the authentication and redirects the Adaxes user to
		/// page suitable for him.
		/// </summary>
		/// <param name="credentials">The network credentials.</param>
		/// <exception cref="ArgumentNullException">If the <paramref name="credentials"/> parameter is <see langword="null"/>.</exception>
		protected virtual void SucceedAuthentication(NetworkCredential credentials)
		{
			if (credentials == null)
				throw new ArgumentNullException("credentials");

			View.Context.Response.Redirect(GetStartUrl(credentials));
		}

		private string GetStartUrl(NetworkCredential credentials)
		{
			// ReturnUrl is used only when it is local and its page is enabled; otherwise the
			// user's start page or a default is used.
			string startPageInQueryString = View.Context.Request.QueryString["ReturnUrl"];
			if (!string.IsNullOrEmpty(startPageInQueryString))
			{
				if (IsLocalUrl(startPageInQueryString) && IsPageByUrlComponentEnabled(startPageInQueryString))
					return startPageInQueryString;
			}

			AdsPath userPath;

			// Only COM errors fall through to the default page; other exceptions propagate to the
			// caller.
			try
			{
				userPath = AccountNameResolver.Instance.ResolveAccountName(NetworkCredentialHelper.ExtractUserName(credentials), credentials, View.Context);

				// Open the user object
				IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(View.Context, credentials);
				string un = NetworkCredentialHelper.ExtractUserName(credentials);
				string pass = credentials.Password;
				IAdmUser user = (IAdmUser)service.OpenObject(userPath.ToString(), un, pass, 0);

				// Get start page for the object
				UserUISettings settings = UserUISettings.LoadUserSettings(user, View.Context);

				if (!string.IsNullOrEmpty(settings.StartPage))
				{
					if (IsPageByUrlComponentEnabled(settings.StartPage))
						return settings.StartPage;
				}
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// Ignore the exception -> take the first enabled page
				userPath = null;
			}

			string preferredPageForRedirection = PageUrl.GetPreferredPageForRedirection(null, userPath == null ? null : userPath.ToString());
			if (!string.IsNullOrEmpty(preferredPageForRedirection))
				return preferredPageForRedirection;

			// Reached only when no page component is enabled at all.
			throw new FatalErrorException(Strings.AllComponentsAreDisabled);
		}

		private static bool IsLocalUrl(string url)
		{
			string path = url.StartsWith("~/", StringComparison.Ordinal) ? url.Substring(1) : url;
			foreach (char c in path)
			{
				if (char.IsControl(c))
					return false;
			}
			if (path.Length > 0 && path[0] == '\\')
				return false;
			// A leading "//" or "/\" is protocol-relative and would lead to another host.
			if (path.Length > 1 && path[0] == '/' && (path[1] == '/' || path[1] == '\\'))
				return false;

			int colon = path.IndexOf(':');
			if (colon < 0)
				return true;
			int end = path.IndexOfAny(new char[] { '/', '?', '#' });
			return end >= 0 && end < colon;
		}

		private static bool IsPageByUrlComponentEnabled(string pageUrl)
		{
			if (pageUrl.StartsWith("~/", StringComparison.Ordinal))
			{
				int queryStringIndex = pageUrl.IndexOf("?", StringComparison.Ordinal);
				if (queryStringIndex < 0)
					return PageUrl.IsPageEnabled(pageUrl);

				return PageUrl.IsPageEnabled(pageUrl.Substring(0, queryStringIndex));
			}

			try
			{
				// A fixed base only lets relative paths parse; just the last segment is checked as
				// a "~/" page.
				Uri uri = new Uri(new Uri("http://portal.example"), pageUrl);
				if (uri.Segments.Length == 0)
					return false;
				return PageUrl.IsPageEnabled("~/" + uri.Segments[uri.Segments.Length - 1]);
			}
			catch (UriFormatException)
			{
				return false;
			}
		}
	}
}
