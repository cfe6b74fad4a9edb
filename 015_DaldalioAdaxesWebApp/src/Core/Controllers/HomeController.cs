/*
 * Serves the page that hosts the Web Interface client application for a named configuration,
 * putting what the page needs into ViewData under the public key constants. Index resolves the
 * configuration and runs a chain of checks: application mode, a failed lookup, a missing, disabled
 * or locally unavailable configuration. On a failure it redirects, returns 404, or stores a
 * FatalError under AppInitErrorKey and still renders the Index view. On success it stores the
 * favicon URL, the no-script message and an init dictionary built by SetAppInitData from the
 * bootstrap configuration, preferred cultures, an optional RSA public key and the chosen service's
 * details.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Configuration.Bootstrap;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Resources;

namespace Daldalio.Adaxes.Web.App.Core.Controllers
{
	/// <summary>
	/// Provides common actions for Uniwersal Web App home controller.
	/// </summary>
	public class HomeController : Controller
	{
		/// <summary>
		/// ViewData keys read by the Index view; each value below is stored under one of them.
		/// </summary>
		public const string FavIconUrlKey = "FaviconUrl";
		public const string AppInitDataKey = "AppInitData";
		public const string AppInitErrorKey = "AppInitError";
		public const string NoScriptMessageKey = "NoScriptMessage";
		public const string CssFileNameKey = "CssFileName";

		private readonly IWebUIConfigurationProvider configurationProvider;
		private readonly ICryptoManager cryptoManager;
		private readonly IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker;
		private readonly ILogger logger;
		private readonly IAdaxesServiceProvider adaxesServiceProvider;
		private readonly IWebServerVersion webServerVersion;
		private readonly WebInterfaceSection configurationSection;

		public HomeController(
			IWebUIConfigurationProvider configurationProvider,
			ICryptoManager cryptoManager,
			IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker,
			ILogger logger,
			IAdaxesServiceProvider adaxesServiceProvider,
			IWebServerVersion webServerVersion,
			WebInterfaceSection configurationSection
		)
		{
			this.configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
			this.cryptoManager = cryptoManager ?? throw new ArgumentNullException(nameof(cryptoManager));
			this.configurationAvailabilityChecker = configurationAvailabilityChecker
				?? throw new ArgumentNullException(nameof(configurationAvailabilityChecker));
			this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
			this.adaxesServiceProvider = adaxesServiceProvider ?? throw new ArgumentNullException(nameof(adaxesServiceProvider));
			this.webServerVersion = webServerVersion;
			this.configurationSection = configurationSection ?? throw new ArgumentNullException(nameof(configurationSection));
		}

		/// <summary>
		/// The URL of method is: /{configurationName}/.
		/// </summary>
		/// <param name="configurationName"></param>
		/// <returns><see cref="ViewResult"/> with the Angular application of Web Interface.</returns>
		[HttpGet]
		public ActionResult Index(string configurationName)
		{
			// In RestApi mode no page is served; the browser is redirected to the REST API
			// overview address before any other work.
			if (this.configurationSection.Mode == WebInterfaceApplicationMode.RestApi)
			{
				return Redirect(AdaxesEnvironment.RestApiOverviewUrl);
			}

			// A missing or empty name falls back to the common sign-in configuration.
			if (string.IsNullOrEmpty(configurationName))
			{
				configurationName = "CommonSignIn";
			}

			string receivedCacheControlHeader = null;
			var isLegacyIE = false;
			if (this.Request != null)
			{
				receivedCacheControlHeader = this.Request.Headers["Cache-Control"];
				isLegacyIE = IsLegacyIE(Request.Headers["User-Agent"]);
			}
			// The stylesheet path is stored before any check so the error paths, which also render
			// Index, get it too.
			ViewData[CssFileNameKey] = BuildCssFilePath(isLegacyIE);
			// Only an exact no-cache value, ignoring case, counts; a header such as "no-cache,
			// no-store" does not. When it matches, a cache validity check is queued and the
			// configuration is read with IgnoreCache.
			bool nocache = StringComparer.OrdinalIgnoreCase.Equals(
				receivedCacheControlHeader,
				"no-cache"
			);

			if (nocache)
			{
				this.adaxesServiceProvider.EnqueueCacheValidityCheck();
			}

			WebInterfaceConfigurationBase configuration;
			try
			{
				GetConfigurationOptions options = GetConfigurationOptions.None;
				if (nocache)
				{
					options |= GetConfigurationOptions.IgnoreCache;
				}
				configuration = this.configurationProvider.GetConfiguration(configurationName, options);
			}
			catch (Exception ex)
			{
				// A failed configuration read is logged and shown in the page as a fatal error
				// instead of an HTTP error status.
				logger.Error("Failed to get the Web Interface configuration due to the following error: {0}", ex);

				// Show error to global administrator in the browser.
				this.SetAppInitError(ex);

				return View("Index");
			}
			if (configuration == null)
			{
				return HttpNotFound();
			}

			// The frame header is added before the Enabled and availability checks, so the error
			// pages those checks render carry it as well.
			if (!configuration.AdvancedParameters.IFrameEmbeddingAllowed)
			{
				// Prohibit web application from being embedded as frame.
				Response.AddHeader("X-Frame-Options", "DENY");
			}

			if (!configuration.Enabled)
			{
				string errorMessage;
				// A disabled sign-in configuration gets a fixed message; any other type gets a
				// message naming its display name.
				if (configuration.Type == WebInterfaceConfigurationType.CommonSignIn)
				{
					errorMessage = Strings.ErrorAccessDisabledCommonSignIn;
				}
				else
				{
					errorMessage = string.Format(
						CultureInfo.CurrentCulture,
						Strings.ErrorAccessDisabledWebInterfaceTemplate,
						configuration.DisplayName
					);
				}
				this.SetAppInitError(errorMessage);
				return View("Index");
			}

			if (!this.configurationAvailabilityChecker.IsAvailableOnCurrentComputer(configuration))
			{
				this.SetAppInitError(
					string.Format(
						CultureInfo.CurrentCulture,
						Strings.ErrorConfigurationNotAvailableTemplate,
						configuration.DisplayName
					)
				);
				return View("Index");
			}

			var favIconBytes = configuration.Favicon.FaviconBytes;
			// A non-empty favicon is served by the Favicon action of ConfigurableImages for this
			// configuration's name; a null or zero-length one falls back to the bundled default
			// icon.
			ViewData[FavIconUrlKey] = favIconBytes != null && favIconBytes.Length > 0
				? Url.Action(
					"Favicon",
					"ConfigurableImages",
					new System.Web.Routing.RouteValueDictionary(
						new
						{
							configurationName = configuration.Name
						}
					)
				)
				: Url.Content("~/ClientApp/Shared/Img/defaultFavicon.ico");

			ViewData[NoScriptMessageKey] = configuration.Translations.GetString("Common.NoScriptMessage");
			// With no request or no client languages, an empty array is passed instead of null.
			var requestedCultures = Request?.UserLanguages;
			string[] preferredCultures =
				configuration.Translations.GetPreferredCultures(requestedCultures ?? Array.Empty<string>());

			// The public key is sent only when sensitive-data encryption is enabled; otherwise
			// publicKey in the init data is null.
			RsaPublicKey publicKey = configuration.AdvancedParameters.EncryptSensitiveDataEnabled
				? this.cryptoManager.GetPublicKey()
				: null;

			Daldalio.Adaxes.Web.Core.Common.IAdaxesService service;
			try
			{
				// A failure to get a service ends the request with the error view, like a failed
				// configuration read but without logging.
				service = this.adaxesServiceProvider.GetNextAvailableService();
			}
			catch (Exception ex)
			{
				SetAppInitError(ex);
				return View("Index");
			}
			var adaxesServiceInfo = new AdaxesServiceInfo(service.Id, service.DnsHostName, service.Version);

			// Init data is set only on this success path, so each rendered view gets either
			// AppInitData or AppInitError from this action, not both.
			SetAppInitData(GetBootstrapConfiguration(configuration), publicKey, preferredCultures, adaxesServiceInfo);

			return View("Index");
		}

		private static string BuildCssFilePath(bool isLegacyIE)
		{
			// To control CSS file caching we add file version.
			var versionPrefix = "?ver=" + Assembly.GetExecutingAssembly().GetName().Version?.ToString();

			if (isLegacyIE)
			{
				return "~/ClientApp/app-ie.css" + versionPrefix;
			}

			return "~/ClientApp/app.css" + versionPrefix;
		}

		/// <summary>
		/// Both overloads store a FatalError under AppInitErrorKey, this one from a plain message,
		/// the next from an exception.
		/// </summary>
		private void SetAppInitError(string error)
		{
			ViewData[AppInitErrorKey] = new FatalError { Message = error };
		}

		private void SetAppInitError(Exception error)
		{
			ViewData[AppInitErrorKey] = new FatalError(error);
		}

		/// <summary>
		/// Matches "MSIE" followed by whitespace and digits, parses the number after the space as a
		/// byte, and needs it to be at most 9 plus one of the two Windows NT tokens. Example: "MSIE
		/// 8.0; Windows NT 6.1" matches "MSIE 8", 8 is at most 9 and the token is present, so true.
		/// "MSIE 10" fails the version test, and a number above 255 fails byte.TryParse, both
		/// giving false.
		/// </summary>
		private static bool IsLegacyIE(string userAgent)
		{
			byte maxMajorIeVersion = 9;
			string win7IdentifierServerOS = "Windows NT 6.0";
			string win7IdentifierClientOS = "Windows NT 6.1";

			if (!string.IsNullOrEmpty(userAgent))
			{
				Regex regex = new Regex(@"MSIE\s\d+");
				Match match = regex.Match(userAgent);
				if (match.Success
					&& byte.TryParse(match.Value.Split(new char[] { ' ' })[1], out var majorIEVersion)
					&& majorIEVersion <= maxMajorIeVersion)
				{
					if (userAgent.IndexOf(win7IdentifierServerOS, StringComparison.Ordinal) != -1
						|| userAgent.IndexOf(win7IdentifierClientOS, StringComparison.Ordinal) != -1)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Gathers the values the client application starts from into one dictionary under fixed
		/// string keys; the server version hash is computed here on every successful request.
		/// </summary>
		private void SetAppInitData(
			BootstrapWebInterfaceConfigurationBase configuration,
			RsaPublicKey publicKey,
			string[] preferredCultures,
			AdaxesServiceInfo adaxesServiceInfo
		)
		{
			var initData = new Dictionary<string, object>
			{
				{ "configuration", configuration },
				{ "publicKey", publicKey },
				{ "preferredCultures", preferredCultures },
				{ "adaxesServiceInfo", adaxesServiceInfo },
				{ "webServerVersionHash", webServerVersion.GetHash() }
			};
			ViewData[AppInitDataKey] = initData;
		}

		/// <summary>
		/// The configuration is cast by its Type, so a CommonSignIn type must be a
		/// CommonSignInConfiguration and every other type a WebInterfaceConfiguration, or the cast
		/// throws InvalidCastException.
		/// </summary>
		private static BootstrapWebInterfaceConfigurationBase GetBootstrapConfiguration(
			WebInterfaceConfigurationBase configuration
		)
		{
			if (configuration.Type == WebInterfaceConfigurationType.CommonSignIn)
			{
				return new BootstrapCommonSignInConfiguration(
					(CommonSignInConfiguration)configuration
				);
			}

			return new BootstrapWebInterfaceConfiguration((WebInterfaceConfiguration)configuration);
		}
	}
}
