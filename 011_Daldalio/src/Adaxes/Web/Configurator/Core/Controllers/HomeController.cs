using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Configuration.Bootstrap;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Configurator.Core.Controllers
{
    /// <summary>
    /// Provides functionality for the home page management.
    /// </summary>
    public class HomeController : Controller
    {
        /// <summary>
        /// Key of the <see cref="ViewDataDictionary"/> that is used for access to application initialization data.
        /// </summary>
        public const string AppInitDataKey = "AppInitData";
        /// <summary>
        /// Key of the <see cref="ViewDataDictionary"/> that is used for access to application initialization error.
        /// </summary>
        public const string AppInitErrorKey = "AppInitError";
        /// <summary>
        /// Key of the <see cref="ViewDataDictionary"/> what is used for access to adaxes:no-script message.
        /// </summary>
        public const string NoScriptMessageKey = "NoScriptMessage";
        private IActiveConfigurationProvider activeConfigurationProvider;
        /// <summary>
        /// configCache and webServerVersion are not null-checked in the constructor, so a null
        /// value only fails later, when Index uses them.
        /// </summary>
        private IWebUIConfigurationProviderCache configCache;
        private ICryptoManager cryptoManager;
        private IAdaxesServiceProvider adaxesServiceProvider;
        private IWebServerVersion webServerVersion;

        /// <summary>
        /// Creates a new instance of the <see cref="HomeController"/> class with specified parameters.
        /// </summary>
        /// <param name="activeConfigurationProvider">Active configuration provider to use with this controller.</param>
        /// <param name="cryptoManager">Crypto manager.</param>
        /// <param name="configCache">Web UI configuration provider cache.</param>
        /// <param name="adaxesServiceProvider">Adaxes service provider.</param>
        /// <param name="webServerVersion">Web Server verion.</param>
        public HomeController(
            IActiveConfigurationProvider activeConfigurationProvider,
            ICryptoManager cryptoManager,
            IWebUIConfigurationProviderCache configCache,
            IAdaxesServiceProvider adaxesServiceProvider,
            IWebServerVersion webServerVersion
            )
        {
            if (activeConfigurationProvider == null)
            {
                throw new ArgumentNullException(nameof(activeConfigurationProvider));
            }
            if (cryptoManager == null)
            {
                throw new ArgumentNullException(nameof(cryptoManager));
            }
            if (adaxesServiceProvider == null)
            {
                throw new ArgumentNullException(nameof(adaxesServiceProvider));
            }

            this.cryptoManager = cryptoManager;
            this.activeConfigurationProvider = activeConfigurationProvider;
            this.configCache = configCache;
            this.adaxesServiceProvider = adaxesServiceProvider;
            this.webServerVersion = webServerVersion;
        }

        /// <summary>
        /// Obtains home page.
        /// </summary>
        /// <returns>The <see cref="ActionResult"/> with home page.</returns>
        public ActionResult Index()
        {
            WebUIConfigurationSnapshot activeConfiguration = null;

            string cacheControlDir = null;
            // Request can be null outside a real HTTP context, for example when the controller is
            // constructed directly, so every access to it is guarded.
            if (Request != null)
            {
                cacheControlDir = Request.Headers["Cache-Control"];
            }
            // A browser hard refresh sends "Cache-Control: no-cache"; in that case the cached
            // configuration items are dropped so this request reads fresh data. The comparison is
            // exact apart from case, so a header such as "no-cache, max-age=0" does not match.
            if (StringComparer.OrdinalIgnoreCase.Equals(cacheControlDir, "no-cache"))
            {
                adaxesServiceProvider.EnqueueCacheValidityCheck();
                configCache.ClearConfigurationItems();
            }

            // Any failure from here on is turned into an error message in the view rather than an
            // error page, so the start page always renders.
            try
            {
                // Gets the snapshot of configuration represented as single plain configuration item 
                // that aggregates and composes all settings of the configuration.
                activeConfiguration = activeConfigurationProvider.GetActiveConfiguration(null);

                // Makes the bootstrap (light) configuration only from the above aggregated configuration snapshot.
                BootstrapWebUIConfiguration configuration = new BootstrapConfiguratorConfiguration((ConfiguratorConfiguration)activeConfiguration);

                // Gets the Adaxes server's public key.
                RsaPublicKey publicKey = this.cryptoManager.GetPublicKey();

                // Gets preffered based on user preferences and web server's cultures.
                string[] preferredCultures = activeConfiguration.Translations.GetPreferredCultures(Request?.UserLanguages ?? Array.Empty<string>());

                // The returned service is used without a null check; if it is null, the resulting
                // NullReferenceException is reported as an init error.
                var adaxesService = adaxesServiceProvider.GetNearestAvailableService();
                var adaxesServiceInfo = new AdaxesServiceInfo(
                    adaxesService.Id,
                    adaxesService.DnsHostName,
                    adaxesService.Version
                );

                // Sets the application initialization data as ViewData dictionary key.
                this.SetAppInitData(configuration, publicKey, preferredCultures, adaxesServiceInfo);
            }
            // In case of any exception during application initialization process
            catch (Exception ex)
            {
                // Only the message reaches the view; the stack trace and the exception type are
                // discarded.
                this.SetAppInitError(ex.Message);
            }

            // The snapshot can be set even when a later step failed, so the no-script message is
            // still provided alongside an init error. It is missing only if fetching the
            // configuration itself failed.
            if (activeConfiguration != null)
            {
                // Sets the no script message into the corresponding view data dictionary key.
                this.ViewData[NoScriptMessageKey] = activeConfiguration.Translations.GetString("Common.NoScriptMessage");
            }

            // Obtains the view result with home page for preceding application initialization data or error.
            return this.View();
        }

        /// <summary>
        /// Sets application initialization error to <see cref="ViewDataDictionary"/>.
        /// </summary>
        /// <param name="error">Application initialization error.</param>
        private void SetAppInitError(string error)
        {
            this.ViewData[AppInitErrorKey] = error;
        }

        /// <summary>
        /// Sets application initialization data as <see cref="ViewDataDictionary"/> key.
        /// </summary>
        /// <param name="configuration">Server configuration.</param>
        /// <param name="publicKey">Adaxes server public key.</param>
        /// <param name="preferredCultures">Preference based on user preferences and web server's cultures.</param>
        private void SetAppInitData(BootstrapWebUIConfiguration configuration, RsaPublicKey publicKey, string[] preferredCultures, AdaxesServiceInfo adaxesServiceInfo)
        {
            // These keys are the property names the page script reads from the init data, so
            // renaming any of them breaks the client.
            Dictionary<string, object> initData = new Dictionary<string, object>()
            {
                { "configuration", configuration },
                { "publicKey", publicKey },
                { "preferredCultures", preferredCultures },
                { "adaxesServiceInfo", adaxesServiceInfo },
                { "webServerVersionHash", this.webServerVersion.GetHash() },
            };

            this.ViewData[AppInitDataKey] = initData;
        }
    }
}
