/*
 * Carries the input for building a CommonSignInConfiguration. The configuration type is fixed to
 * the common sign-in page, and the two settings properties are plain mutable values. Either may be
 * left null, in which case the CommonSignInConfiguration constructor substitutes its own default.
 */
using Daldalio.Adaxes.Web.Common.Configuration.WebUISelection;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class CommonSignInConfigurationParameters : WebUIConfigurationParameters
    {
        private PasswordSelfServiceSettings passwordSelfServiceSettings;
        private SignInTargetWebUISelectionSettings signInTargetWebUISelectionSettings;

        public override WebUIConfigurationType ConfigurationType
        {
            get
            {
                return WebUIConfigurationType.CommonSignInPage;
            }
        }

        public SignInTargetWebUISelectionSettings SignInTargetWebUISelectionSettings
        {
            get { return signInTargetWebUISelectionSettings; }
            set { signInTargetWebUISelectionSettings = value; }
        }

        public PasswordSelfServiceSettings PasswordSelfServiceSettings
        {
            get { return passwordSelfServiceSettings; }
            set { passwordSelfServiceSettings = value; }
        }
    }
}
