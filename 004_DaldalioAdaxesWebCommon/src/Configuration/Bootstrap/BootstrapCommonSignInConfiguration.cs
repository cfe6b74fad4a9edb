/*
 * Wraps a common sign-in configuration for bootstrap use: the constructor copies the web interface
 * selection and the sign-in password self-service settings into read-only fields and fixes the
 * sign-out idle period to a constant. The properties return those captured values unchanged, and
 * the execution log is switched off for this configuration.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Common.Configuration.Bootstrap
{
    public class BootstrapCommonSignInConfiguration : BootstrapWebInterfaceConfigurationBase
    {
        /// <summary>
        /// Assigned to SignOutIdlePeriod in the constructor, so every instance gets this value
        /// whatever the passed configuration holds.
        /// </summary>
        private const int commonSignInSignOutIdlePeriod = 1;
        
        private readonly WebInterfaceRedirectionType redirectionType;
        private readonly WebInterfaceSelectionSettingsManualDto manualSelection;
        
        private readonly bool forgotPasswordEnabled;
        private readonly PasswordSelfServiceComponentSettingsDto passwordSelfServiceSettings;

        public BootstrapCommonSignInConfiguration(CommonSignInConfiguration configuration)
            : base(configuration)
        {
            // The check runs before the dereferences below, which read the nested
            // WebInterfaceSelection and SignInPasswordSelfService objects.
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            this.redirectionType = configuration.WebInterfaceSelection.Type;
            this.manualSelection = configuration.WebInterfaceSelection.ManualSelection;

            this.forgotPasswordEnabled = configuration.SignInPasswordSelfService.ForgotPasswordEnabled;
            this.passwordSelfServiceSettings = configuration.SignInPasswordSelfService.Settings;

            this.SignOutIdlePeriod = commonSignInSignOutIdlePeriod;
        }

        /// <summary>
        /// Builds a new settings object on each read, with display mode None and expand mode Never.
        /// </summary>
        public override ExecutionLogSettingsDto ExecutionLogSettings => new ExecutionLogSettingsDto { DisplayMode = ExecutionLogDisplayMode.None, ExpandMode = ExecutionLogExpandMode.Never };

        public WebInterfaceRedirectionType WebUISelectionType => this.redirectionType;

        public WebInterfaceSelectionSettingsManualDto ManualSelection => this.manualSelection;

        public bool ForgotPasswordEnabled => this.forgotPasswordEnabled;

        public PasswordSelfServiceComponentSettingsDto PasswordSelfServiceSettings => this.passwordSelfServiceSettings;
    }
}
