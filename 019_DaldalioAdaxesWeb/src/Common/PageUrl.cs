namespace Daldalio.Adaxes.Web.Common
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Threading;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.Configuration;

	/// <summary>
	/// Static class that provides a set of Url string constants of pages in Web Interface and methods to validate and get them.
	/// </summary>
	public static class PageUrl
	{
		/// <summary>
		/// Url of AdvancedUserSettings page.
		/// </summary>
		public const string AdvancedUserSettings = "~/AdvancedUserSettings.aspx";

		/// <summary>
		/// Url of Approval page.
		/// </summary>
		public const string Approvals = "~/Approvals.aspx";

		/// <summary>
		/// Url of Basket page.
		/// </summary>
		public const string Basket = "~/BasketPage.aspx";

		/// <summary>
		/// Url of ChangePassword page.
		/// </summary>
		public const string ChangePassword = "~/ChangePassword.aspx";

		/// <summary>
		/// Url of CreateObject page.
		/// </summary>
		public const string CreateObject = "~/CreateObject.aspx";

		/// <summary>
		/// Url of Default page.
		/// </summary>
		public const string Default = "~/Default.aspx";

		/// <summary>
		/// Url of EditObject page.
		/// </summary>
		public const string EditObject = "~/EditObject.aspx";

		/// <summary>
		/// Url of Error page.
		/// </summary>
		public const string Error = "~/Error.aspx";

		/// <summary>
		/// Url of Favorite page.
		/// </summary>
		public const string Favorites = "~/Favorites.aspx";

		/// <summary>
		/// Url of SignIn page.
		/// </summary>
		public const string SignIn = "~/SignIn.aspx";

		/// <summary>
		/// Url of MyTeam page.
		/// </summary>
		public const string MyTeam = "~/MyTeam.aspx";

		/// <summary>
		/// Url of MyDepartment page.
		/// </summary>
		public const string MyDepartment = "~/MyDepartment.aspx";

		/// <summary>
		/// Url of MyManagedObjects page.
		/// </summary>
		public const string MyManagedObjects = "~/MyManagedObjects.aspx";

		/// <summary>
		/// Url of PrintObject page.
		/// </summary>
		public const string PrintObject = "~/PrintObject.aspx";

		/// <summary>
		/// Url of PrintObjects page.
		/// </summary>
		public const string PrintObjects = "~/PrintObjects.aspx";

		/// <summary>
		/// Url of PrintReport page.
		/// </summary>
		public const string PrintReport = "~/PrintReport.aspx";

		/// <summary>
		/// Url of Rename page.
		/// </summary>
		public const string RenameObject = "~/RenameObject.aspx";

		/// <summary>
		/// Url of ViewReport page.
		/// </summary>
		public const string ViewReport = "~/ViewReport.aspx";

		/// <summary>
		/// Url of Search page.
		/// </summary>
		public const string SearchSimple = "~/SearchSimple.aspx";

		/// <summary>
		/// Url of SearchAlphabetical page.
		/// </summary>
		public const string SearchAlphabetical = "~/SearchAlphabetical.aspx";

		/// <summary>
		/// Url of SelectObject page.
		/// </summary>
		public const string SelectObject = "~/SelectObject.aspx";

		/// <summary>
		/// Url of SelectGrouMembershipObject page.
		/// </summary>
		public const string SelectGroupMembershipObject = "~/SelectGroupMembershipObject.aspx";

		/// <summary>
		/// Url of SelectContainer page.
		/// </summary>
		public const string SelectContainer = "~/SelectContainer.aspx";

		/// <summary>
		/// Url of SelectPrincipal page.
		/// </summary>
		public const string SelectPrincipal = "~/SelectPrincipal.aspx";

		/// <summary>
		/// Url of Sendmail page.
		/// </summary>
		public const string SendMail = "~/SendMail.aspx";

		/// <summary>
		/// Url of Setting page.
		/// </summary>
		public const string Settings = "~/Settings.aspx";

		/// <summary>
		/// Url of ViewApproval page.
		/// </summary>
		public const string ViewApproval = "~/ViewApproval.aspx";

		/// <summary>
		/// Url of ViewObject page.
		/// </summary>
		public const string ViewObject = "~/ViewObject.aspx";

		/// <summary>
		/// Url of Exchange tasks page.
		/// </summary>
		public const string ExchangeTasks = "~/ExchangeTasks.aspx";

		/// <summary>
		/// Url of UserHome page.
		/// </summary>
		public const string MyProperties = "~/MyProperties.aspx";

		/// <summary>
		/// Url of HomeAction page.
		/// </summary>
		public const string HomeAction = "~/HomeAction.aspx";

		/// <summary>
		/// Url of CopyObject page.
		/// </summary>
		public const string CopyObject = "~/CopyObject.aspx";

		/// <summary>
		/// Url of the Password Self-Service enroll page.
		/// </summary>
		public const string PssEnroll = "~/PssEnroll.aspx";

		/// <summary>
		/// Url of the self password reset page.
		/// </summary>
		public const string SelfPasswordReset = "~/SelfPasswordReset.aspx";

		/// <summary>
		/// Url of help/main page.
		/// </summary>
		public const string HelpMainPage = "~/Help/default.htm";

		/// <summary>
		/// Query string key carrying the page to return to after sign-in.
		/// </summary>
		private const string ReturnUrlParameterName = "ReturnUrl";

		// Cached value for extracted page urls
		private static Dictionary<string, bool> allUrls;

		// Sync root for lazy initialization of all enabled urls
		private static readonly object allUrlsSyncRoot = new object();

		// Most used Urls and if they are enabled
		private static Dictionary<string, bool> AllUrls
		{
			get
			{
				// Double-checked locking: the table is built once per process, so later changes to
				// component settings are not picked up until restart.
				if (allUrls == null)
				{
					lock (allUrlsSyncRoot)
					{
						if (allUrls == null)
						{
							var urls = BuildAllPageUrls();
							// The barrier keeps the fully built dictionary from being published
							// before its contents are visible to other threads.
							Thread.MemoryBarrier();
							allUrls = urls;
						}
					}
				}

				return allUrls;
			}
		}

		// Singleton instance of RedirectUrlWhitelist
		private static RedirectUrlWhitelist redirectUrlWhitelistInstance;

		// Sync root for lazy intialization of whitelist instance
		private static readonly object redirectUrlWhitelistInstanceSyncRoot = new object();

		private static RedirectUrlWhitelist RedirectUrlWhitelistInstance
		{
			get
			{
				// Same double-checked pattern as AllUrls; the allowed hosts are read from
				// configuration once.
				if (redirectUrlWhitelistInstance == null)
				{
					lock (redirectUrlWhitelistInstanceSyncRoot)
					{
						if (redirectUrlWhitelistInstance == null)
						{
							var whitelist = new RedirectUrlWhitelist(WebInterfaceSection.ReadOnlyInstance.AllowedForRedirectionHosts);
							Thread.MemoryBarrier();
							redirectUrlWhitelistInstance = whitelist;
						}
					}
				}

				return redirectUrlWhitelistInstance;
			}
		}

		/// <summary>
		/// Gets the return url which should be used after user login.
		/// </summary>
		/// <param name="defaultUrl">The default page relative url which was desired</param>
		/// <param name="httpContext">The http context</param>
		/// <returns>The url of the page which should be used as return url after user login</returns>
		public static string GetReturnUrl(string defaultUrl, IHttpContext httpContext)
		{
			if (httpContext == null)
			{
				throw new ArgumentNullException("httpContext");
			}

			// The return URL comes from the query string and is untrusted until checked below.
			string returnUrl = httpContext.Request.QueryString[ReturnUrlParameterName];

			if (!String.IsNullOrEmpty(returnUrl))
			{
				if (!IsUrlAllowedForRedirection(returnUrl))
				{
					// A disallowed return URL is not an error; the user is sent to the preferred
					// page instead.
					returnUrl = GetPreferredPageForRedirection(defaultUrl, httpContext);
				}
			}
			else
			{
				returnUrl = GetPreferredPageForRedirection(defaultUrl, httpContext);
			}

			// Default is the final fallback when neither the return URL nor any enabled component
			// gives a page.
			return String.IsNullOrEmpty(returnUrl) ? Default : returnUrl;
		}

		/// <summary>
		/// Determines if specified url is allowed for redirection.
		/// </summary>
		/// <param name="url">The url to check</param>
		/// <returns>Whether the url is allowed for redirection or not</returns>
		private static bool IsUrlAllowedForRedirection(string url)
		{
			// An empty URL is accepted; the caller only passes non-empty values.
			if (String.IsNullOrEmpty(url))
			{
				return true;
			}

			// Local paths are checked first so that "/Page.aspx" is not mistaken for a
			// host-relative form below.
			if (IsApplicationLocalUrl(url))
			{
				// this is a local url, relative to Web Interface application, so it's safe to redirect
				return true;
			}

			// Browsers treat "//host", "/\host" and "\host" as pointing at another host, so they
			// must pass the host whitelist.
			if (url.StartsWith("//", StringComparison.Ordinal) ||
				url.StartsWith("/\\", StringComparison.Ordinal) ||
				url.StartsWith("\\", StringComparison.Ordinal))
			{
				// a scheme-relative url points to another host, check if host is configured to be allowed
				Uri schemeRelativeUrl;
				if (Uri.TryCreate("http:" + url.Replace('\\', '/'), UriKind.Absolute, out schemeRelativeUrl) &&
					!String.IsNullOrEmpty(schemeRelativeUrl.Host))
				{
					return RedirectUrlWhitelistInstance.IsHostInWhiteList(schemeRelativeUrl.Host);
				}

				// If no host can be read, allow only when every host is allowed.
				return RedirectUrlWhitelistInstance.AreAllHostsAllowed;
			}

			// Not a local path, seems to be an external url, check if host is configured to be allowed
			try
			{
				// On .NET Framework a string starting with neither scheme nor slash throws here,
				// which leads to the catch below.
				Uri externalUrl = new Uri(url);
				if (externalUrl.IsAbsoluteUri && !String.IsNullOrEmpty(externalUrl.Host))
				{
					return RedirectUrlWhitelistInstance.IsHostInWhiteList(externalUrl.Host);
				}
				else
				{
					// a relative url is fine to redirect; an absolute url without a host only if all hosts are allowed
					return !externalUrl.IsAbsoluteUri || RedirectUrlWhitelistInstance.AreAllHostsAllowed;
				}
			}
			catch(Exception)
			{
				// if it isn't a well-formed url, redirect only if all hosts are allowed
				return RedirectUrlWhitelistInstance.AreAllHostsAllowed;
			}
		}

		/// <summary>
		/// Determines whether the url is a path on the Web Interface host ('/...' or '~/...').
		/// </summary>
		private static bool IsApplicationLocalUrl(string url)
		{
			// start is the index just after the leading "~/" or "/".
			int start;
			if (url.StartsWith("~/", StringComparison.Ordinal))
			{
				start = 2;
			}
			else if (url.StartsWith("/", StringComparison.Ordinal))
			{
				start = 1;
			}
			else
			{
				return false;
			}

			// A bare "/" or "~/" is the application root.
			if (url.Length == start)
			{
				return true;
			}

			char next = url[start];
			// A second slash, a backslash or a control character right after the prefix could make
			// the path name another host, so it is not local.
			return next != '/' && next != '\\' && !Char.IsControl(next);
		}

		/// <summary>
		/// Determines whether the specified Url is a Url of enabled Web Interface Page
		/// </summary>
		/// <param name="pageRelativeUrl">A string to determine</param>
		/// <returns>True if the url is a Url of enabled Web Interface page; otherwise false</returns>
		public static bool IsPageEnabled(string pageRelativeUrl)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(pageRelativeUrl, "pageRelativeUrl");

			bool enabled;
			// Lookup ignores case; a page missing from the table counts as disabled.
			if (!AllUrls.TryGetValue(pageRelativeUrl, out enabled))
			{
				return false;
			}

			return enabled;
		}

		/// <summary>
		/// Gets the preferred page for redirection for specified context.
		/// </summary>
		/// <param name="desiredPageUrl">Desired page url</param>
		/// <param name="context">The context</param>
		/// <returns>Configured for the input context or the default landing page url.</returns>
		public static string GetPreferredPageForRedirection(string desiredPageUrl, IHttpContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			string currentUserPath = null;
			// The user path is filled only for a signed-in user whose directory object is known;
			// the MyProperties choices below need it.
			if (context.CurrentUser.IsAuthenticated)
			{
				AuthenticatedUserInfo authenticatedUserInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);
				if (authenticatedUserInfo.AdmObject != null)
				{
					currentUserPath = ((IADsUser)authenticatedUserInfo.AdmObject).ADsPath;
				}
			}

			return GetPreferredPageForRedirection(desiredPageUrl, currentUserPath);
		}

		/// <summary>
		/// Gets the preferred page for redirection for specified user.
		/// </summary>
		/// <param name="desiredPageUrl">Desired page url</param>
		/// <param name="currentUserPath">The ADsPath of the user</param>
		/// <returns>Configured for the input user or the default landing page url.</returns>
		public static string GetPreferredPageForRedirection(string desiredPageUrl, string currentUserPath)
		{
			// If user asked desiredPageUrl, then check if it's enabled page
			if (!String.IsNullOrEmpty(desiredPageUrl))
			{
				// An enabled desired page wins over every configured preference.
				if (IsPageEnabled(desiredPageUrl))
				{
					return desiredPageUrl;
				}
			}

			// The MyProperties preference is checked before Home; the later MyProperties check
			// applies when the preference is off.
			if (WebInterfaceSection.ReadOnlyInstance.UseMyPropertiesPageAsDefault &&
				WebInterfaceSection.ReadOnlyInstance.MyPropertiesComponent.Enabled &&
				!String.IsNullOrEmpty(currentUserPath))
			{
				return PageUrl.MyProperties;
			}

			// The order of the checks below sets which enabled component becomes the landing page.
			if (WebInterfaceSection.ReadOnlyInstance.HomeComponent.Enabled)
			{
				return Default;
			}

			if(WebInterfaceSection.ReadOnlyInstance.SearchComponent.Enabled)
			{
				return SearchSimple;
			}

			if (WebInterfaceSection.ReadOnlyInstance.MyPropertiesComponent.Enabled &&
				!String.IsNullOrEmpty(currentUserPath))
			{
				return PageUrl.MyProperties;
			}

			if (WebInterfaceSection.ReadOnlyInstance.ReportsComponent.Enabled)
			{
				return PageUrl.ViewReport;
			}

			if (WebInterfaceSection.ReadOnlyInstance.MyFavoritesComponent.Enabled)
			{
				return PageUrl.Favorites;
			}

			if (WebInterfaceSection.ReadOnlyInstance.BasketComponent.Enabled)
			{
				return PageUrl.Basket;
			}

			if (WebInterfaceSection.ReadOnlyInstance.MyTeamComponent.Enabled)
			{
				return PageUrl.MyTeam;
			}

			if (WebInterfaceSection.ReadOnlyInstance.MyDepartmentComponent.Enabled)
			{
				return PageUrl.MyDepartment;
			}

			if (WebInterfaceSection.ReadOnlyInstance.MyManagedObjectsComponent.Enabled)
			{
				return PageUrl.MyManagedObjects;
			}

			if (WebInterfaceSection.ReadOnlyInstance.ApprovalsComponent.Enabled)
			{
				return PageUrl.Approvals;
			}

			if (WebInterfaceSection.ReadOnlyInstance.MySettingsComponent.Enabled)
			{
				return PageUrl.Settings;
			}

			if (WebInterfaceSection.ReadOnlyInstance.PasswordSelfServiceComponent.Enabled)
			{
				return PageUrl.PssEnroll;
			}

			// Null when no component is enabled; GetReturnUrl then uses Default.
			return null;
		}

		/// <summary>
		/// Sets initial values for AllUrls dictionary
		/// </summary>
		private static Dictionary<string, bool> BuildAllPageUrls()
		{
			// Keys ignore case, so "~/default.aspx" matches Default.
			var urls = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase)
			{
				// always enabled pages
				{ SignIn, true },
				{ PageUrl.ViewObject, true },
				{ PageUrl.EditObject, true },
				{ PageUrl.CreateObject, true },
				{ PageUrl.RenameObject, true },
				{ PageUrl.CopyObject, true },
				{ PageUrl.AdvancedUserSettings, true },
				{ PageUrl.SelectObject, true },
				{ PageUrl.SelectContainer, true },
				{ PageUrl.PrintObject, true },
				{ PageUrl.PrintObjects, true },
				{ PageUrl.ExchangeTasks, true },
				{ PageUrl.PssEnroll, true },

				// components pages
				{ SearchSimple, WebInterfaceSection.ReadOnlyInstance.SearchComponent.Enabled },
				{ SearchAlphabetical, WebInterfaceSection.ReadOnlyInstance.SearchComponent.Enabled },
				{ PageUrl.Default, WebInterfaceSection.ReadOnlyInstance.HomeComponent.Enabled },
				{ PageUrl.HomeAction, WebInterfaceSection.ReadOnlyInstance.HomeComponent.Enabled },
				{ PageUrl.ViewReport, WebInterfaceSection.ReadOnlyInstance.ReportsComponent.Enabled },
				{ PageUrl.PrintReport, WebInterfaceSection.ReadOnlyInstance.ReportsComponent.Enabled },
				{ PageUrl.Favorites, WebInterfaceSection.ReadOnlyInstance.MyFavoritesComponent.Enabled },
				{ PageUrl.Basket, WebInterfaceSection.ReadOnlyInstance.BasketComponent.Enabled },
				{ PageUrl.MyTeam, WebInterfaceSection.ReadOnlyInstance.MyTeamComponent.Enabled },
				{ PageUrl.MyDepartment, WebInterfaceSection.ReadOnlyInstance.MyDepartmentComponent.Enabled },
				{ PageUrl.MyManagedObjects, WebInterfaceSection.ReadOnlyInstance.MyManagedObjectsComponent.Enabled },
				{ PageUrl.Approvals, WebInterfaceSection.ReadOnlyInstance.ApprovalsComponent.Enabled },
				{ PageUrl.ViewApproval, WebInterfaceSection.ReadOnlyInstance.ApprovalsComponent.Enabled },
				{ PageUrl.Settings, WebInterfaceSection.ReadOnlyInstance.MySettingsComponent.Enabled },
				{ PageUrl.MyProperties, WebInterfaceSection.ReadOnlyInstance.MyPropertiesComponent.Enabled },
			};

			return urls;
		}

		/// <summary>
		/// Represents a whitelist for redirection to external addresses.
		/// </summary>
		private class RedirectUrlWhitelist
		{
			private readonly HashSet<string> allowedHosts;

			public RedirectUrlWhitelist(StringCollection allowedHosts)
			{
				// A null host list leaves the set null, which means every host is allowed.
				if (allowedHosts == null)
				{
					// nothing is configured, the set stays null
					return;
				}

				this.allowedHosts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (string host in allowedHosts)
				{
					// A "*" entry anywhere in the list allows all hosts, and entries already added
					// are discarded.
					if (host == "*")
					{
						// all hosts are allowed, then we don't care about hosts from config, because it doesn't make sense
						// to store them
						this.allowedHosts = null;
						return;
					}

					this.allowedHosts.Add(host);
				}
			}

			/// <summary>
			/// Gets a value indicating whether all hosts are allowed for redirection.
			/// </summary>
			public bool AreAllHostsAllowed
			{
				get
				{
					// A null set is the sole marker that all hosts are allowed; an empty set
					// allows none.
					return this.allowedHosts == null;
				}
			}

			/// <summary>
			/// Determines whether the specified host is allowed to access directly.
			/// </summary>
			/// <param name="host">The host for checking.</param>
			public bool IsHostInWhiteList(string host)
			{
				// a null set means that all hosts are allowed
				if (this.allowedHosts == null)
				{
					return true;
				}

				// Hosts are compared ignoring case.
				return this.allowedHosts.Contains(host);
			}
		}
	}
}
