/*
 * Answers whether a web interface configuration may be used on this web server and by a given
 * user. It delegates the decision to IAccessControlChecker and turns any exception from it into a
 * false result with an error log entry. There are two sets of entry points: one takes prepared
 * settings with their referenced objects, the other takes a whole configuration and builds those
 * settings from its web-server or user access-control section. Computer checks skip fetching the
 * computer account when the setting is allow-all. EnsureIsAvailableForUser is the throwing form of
 * the user check.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Web.App.AccessControl
{
    /// <summary>
    /// Provides methods for checking availability of the web UI configuration for the current user.
    /// </summary>
    [ServiceRegistration(typeof(IWebUIConfigurationAvailabilityChecker))]
    public class WebUIConfigurationAvailabilityChecker : IWebUIConfigurationAvailabilityChecker
    {
        #region Fields
        /// <summary>
        /// Source of this server's computer account, read only when a server check cannot be
        /// settled as allow-all.
        /// </summary>
        private readonly IComputerAccountProvider computerAccountProvider;
        private readonly ILogger logger;
        /// <summary>
        /// Makes the actual allow/deny decision; this class adds null checks, tracing and the
        /// exception-to-false policy.
        /// </summary>
        private readonly IAccessControlChecker accessControlChecker;
        #endregion //Fields


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WebUIConfigurationAvailabilityChecker"/> class.
        /// </summary>
        /// <param name="computerAccountProvider">Provider of the computer account.</param>
        /// <param name="logger">Logger.</param>
        /// <param name="accessControlChecker">Access control checker.</param>
        public WebUIConfigurationAvailabilityChecker(IComputerAccountProvider computerAccountProvider,
            ILogger logger, IAccessControlChecker accessControlChecker)
        {
            ExceptionHelper.ThrowIfNull(computerAccountProvider, nameof(computerAccountProvider));
            ExceptionHelper.ThrowIfNull(logger, nameof(logger));
            ExceptionHelper.ThrowIfNull(accessControlChecker, nameof(accessControlChecker));

            this.computerAccountProvider = computerAccountProvider;
            this.logger = logger;
            this.accessControlChecker = accessControlChecker;
        }
        #endregion //Constructors


        #region IWebUIConfigurationAvailabilityChecker
        /// <inheritdoc />
        public bool IsAvailableOnCurrentComputer(SettingsWithReferencedObjects<AccessControlForServersSettingsDto> accessControl)
        {
            // A null argument throws instead of returning false, because this check sits outside
            // the try block.
            if (accessControl == null)
            {
                throw new ArgumentNullException(nameof(accessControl));
            }

            this.logger.Trace(LogStrings.EnterMethodTemplate, "WebUIConfigurationAvailabilityChecker.IsAvailableOnCurrentComputer");
            bool res;
            try
            {
                // Allow-all is settled here so the computer account is not looked up. A null
                // Settings makes this line throw inside the try, so the result is then false.
                if (accessControl.Settings.Type == AccessControlType.AllowAll)
                {
                    res = true;
                }
                else
                {
                    var currentComputerAccountInfo = this.GetCurrentComputerInfo();
                    res = this.accessControlChecker.IsAccessAllowed(currentComputerAccountInfo, accessControl);
                }
            }
            catch (Exception e)
            {
                // Any failure, including a failed computer account lookup, is logged as an error
                // and reported as not available.
                this.logger.Error(10004, e);
                res = false;
            }
            this.logger.Trace(LogStrings.ExitMethodWithResultTemplate, "WebUIConfigurationAvailabilityChecker.IsAvailableOnCurrentComputer", res);

            return res;
        }


        /// <inheritdoc />
        public bool IsAvailableForUser(AccountInfo accountInfo, SettingsWithReferencedObjects<AccessControlSettingsDto> accessControl)
        {
            // These argument checks sit outside the try, so they throw rather than yield false.
            if (accountInfo == null)
            {
                throw new ArgumentNullException(nameof(accountInfo));
            }
            if (accessControl == null)
            {
                throw new ArgumentNullException(nameof(accessControl));
            }

            this.logger.Trace(LogStrings.EnterMethodTemplate, "WebUIConfigurationAvailabilityChecker.IsAvailableForUser");
            bool res;
            try
            {
                // Unlike the computer check, there is no allow-all shortcut here; the checker
                // handles that case itself.
                res = this.accessControlChecker.IsAccessAllowed(accountInfo, accessControl);
            }
            catch (Exception e)
            {
                this.logger.Error(10004, e);
                res = false;
            }
            this.logger.Trace(LogStrings.ExitMethodWithResultTemplate, "WebUIConfigurationAvailabilityChecker.IsAvailableForUser", res);

            return res;
        }
        #endregion //IWebUIConfigurationAvailabilityChecker


        #region ILegacyWebUIConfigurationAvailabilityChecker Implementation
        /// <inheritdoc />
        public bool IsAvailableOnCurrentComputer(WebInterfaceConfigurationBase configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            this.logger.Trace(LogStrings.EnterMethodTemplate, "WebUIConfigurationAvailabilityChecker.IsAvailableOnCurrentComputer");
            bool res;
            try
            {
                // The configuration's web-server section is paired with its ReferencedObjects
                // below, the same pairing the settings-based overload receives already built.
                var accessControlSettings = configuration.AccessControlForWebServers;
                if (accessControlSettings.Type == AccessControlType.AllowAll)
                {
                    res = true;
                }
                else
                {
                    var currentComputerAccountInfo = this.GetCurrentComputerInfo();
                    res = this.accessControlChecker.IsAccessAllowed(currentComputerAccountInfo,
                        new SettingsWithReferencedObjects<AccessControlForServersSettingsDto>(accessControlSettings, configuration.ReferencedObjects));
                }
            }
            catch (Exception e)
            {
                // This overload includes the configuration's display name in the error entry.
                this.logger.Error(10003, configuration.DisplayName, e);
                res = false;
            }
            this.logger.Trace(LogStrings.ExitMethodWithResultTemplate, "WebUIConfigurationAvailabilityChecker.IsAvailableOnCurrentComputer", res);

            return res;
        }


        /// <inheritdoc />
        public virtual void EnsureIsAvailableForUser(IUserPrincipal userPrincipal, WebInterfaceConfigurationBase configuration)
        {
            if (userPrincipal == null)
            {
                throw new ArgumentNullException(nameof(userPrincipal));
            }
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Only WebInterfaceConfiguration instances are checked; any other configuration type
            // passes without a user check.
            var webInterfaceConfig = configuration as WebInterfaceConfiguration;
            if (webInterfaceConfig != null
                && !this.IsAvailableForUser(userPrincipal.AccountInfo, webInterfaceConfig))
            {
                // The denial message comes from the configuration's own translations, looked up by
                // key.
                throw new System.UnauthorizedAccessException(webInterfaceConfig.Translations.GetString("Common.AccessIsDenied_Srv"));
            }
        }
        #endregion //ILegacyWebUIConfigurationAvailabilityChecker Implementation


        #region Private Methods
        /// <summary>
        /// Both computer checks fetch the account through this method, and only on their
        /// non-allow-all branch.
        /// </summary>
        private ComputerAccountInfo GetCurrentComputerInfo()
        {
            return this.computerAccountProvider.GetCurrentComputerAccount();
        }


        /// <summary>
        /// User check for the configuration-based path: it builds the user access settings from the
        /// configuration and applies the same exception-to-false policy as the public overload.
        /// </summary>
        private bool IsAvailableForUser(AccountInfo accountInfo, WebInterfaceConfiguration configuration)
        {
            if (accountInfo == null)
            {
                throw new ArgumentNullException(nameof(accountInfo));
            }
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            this.logger.Trace(LogStrings.EnterMethodTemplate, "WebUIConfigurationAvailabilityChecker.IsAvailableForUser");

            // These settings are built before the try, so a failure while reading the
            // configuration propagates instead of returning false.
            var accessControl = new SettingsWithReferencedObjects<AccessControlSettingsDto>(configuration.AccessControlForUsers, configuration.ReferencedObjects);
            bool res;
            try
            {
                res = this.accessControlChecker.IsAccessAllowed(accountInfo, accessControl);
            }
            catch (Exception e)
            {
                this.logger.Error(10004, e);
                res = false;
            }
            this.logger.Trace(LogStrings.ExitMethodWithResultTemplate, "WebUIConfigurationAvailabilityChecker.IsAvailableForUser", res);

            return res;
        }
        #endregion //Private Methods
    }
}
