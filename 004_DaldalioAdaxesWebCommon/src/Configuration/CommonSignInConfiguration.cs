/*
 * Represents the common sign-in page as a Web interface configuration, adding password
 * self-service settings and sign-in target selection settings to the base configuration. The
 * constructor takes both from the parameters object and substitutes a default for any that is
 * missing, so neither property ever returns null. GetBootstrapConfiguration wraps this instance in
 * a BootstrapCommonSignInConfiguration.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Web.Common.Configuration.Bootstrap;
using Daldalio.Adaxes.Web.Common.Configuration.WebUISelection;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class CommonSignInConfiguration : WebUIConfiguration
    {
        private PasswordSelfServiceSettings passwordSelfServiceSettings;
        private SignInTargetWebUISelectionSettings signInTargetWebUISelectionSettings;

        public CommonSignInConfiguration(
            CommonSignInConfigurationParameters parameters,
            TranslationCollection translations,
            string initialBuiltInConfigurationId)
            : base(parameters, translations, initialBuiltInConfigurationId)
        {
            // This check runs after the base constructor has already received parameters, so a
            // null value reaches the base first; here the check guards the member reads below.
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            if (parameters.PasswordSelfServiceSettings != null)
            {
                this.passwordSelfServiceSettings = parameters.PasswordSelfServiceSettings;
            }

            else
            {
                // Default when none is supplied: enrollment invitation display is turned off.
                this.passwordSelfServiceSettings =
                    new PasswordSelfServiceSettings(enrollmentInvitationDisplayEnabled: false);
            }

            if (parameters.SignInTargetWebUISelectionSettings != null)
            {
                this.signInTargetWebUISelectionSettings = parameters.SignInTargetWebUISelectionSettings;
            }

            else
            {
                // Default when none is supplied: selection type NONE, with no defined or derived
                // target Web interfaces.
                this.signInTargetWebUISelectionSettings = new SignInTargetWebUISelectionSettings(
                    selectionType: ADM_WEBUI_SELECTIONTYPE_ENUM.ADM_WEBUI_SELECTIONTYPE_NONE,
                    definedTargetWebUIs: null,
                    derivedTargetWebUIs: null);
            }
        }

        public override WebUIConfigurationType ConfigurationType
        {
            get { return WebUIConfigurationType.CommonSignInPage; }
        }

        /// <summary>
        /// A fixed localized name from resources; nothing in the parameters affects it.
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.Strings.CommonSignIn; }
        }

        public override BootstrapWebUIConfiguration GetBootstrapConfiguration()
        {
            return new BootstrapCommonSignInConfiguration(this);
        }

        public PasswordSelfServiceSettings PasswordSelfServiceSettings
        {
            get { return this.passwordSelfServiceSettings; }
        }

        public SignInTargetWebUISelectionSettings SignInTargetWebUISelectionSettings
        {
            get { return this.signInTargetWebUISelectionSettings; }
        }
    }
}
