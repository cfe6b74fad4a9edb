/*
 * Abstract base for per-application sign-in settings: subclasses supply ticket and sign-in session
 * lifetimes, auto-logon type, optional username, brute-force, TOTP and post-sign-in web interface
 * settings, and SAML settings. The base only keeps the configuration object it is built with and
 * offers a helper that reads clamped integer advanced parameters from that object.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    internal abstract class AuthConfigurationProvider
    {
        /// <summary>
        /// Set once in the constructor; GetIntAdvancedParamValue reads its advanced parameters.
        /// </summary>
        private readonly IAdmObject admObject;

        public abstract string ConfigurationName { get; }

        public abstract TimeSpan TicketLifetime { get; }
        public abstract TimeSpan SignSessionLifetime { get; }
        public abstract AutoLogonType LogonType { get; }
        public abstract SignInUsernameSettings? UsernameSettings { get; }
        public abstract BruteForceProtectionSettings? BruteForceProtectionSettings { get; }
        public abstract SignInTotpSettings? SignInTotpSettings { get; }
        public abstract bool SelfPasswordResetEnabled { get; }
        public abstract WebInterfaceSelectionSettings? PostAuthWebUISelectionSettings { get; }

        /// <summary>
        /// An implementation without SAML sign-in may throw here instead of returning settings, as
        /// the Admc provider does.
        /// </summary>
        public abstract SignInSamlSettings GetSignInSamlSettingsSafe();

        protected AuthConfigurationProvider(IAdmObject admObject)
        {
            this.admObject = admObject;
        }
        
        public IAdmObject AdmObject => admObject;

        /// <summary>
        /// Returns defaultValue when the parameter or its value is absent; otherwise clamps to
        /// minValue and, if given, maxValue. With min 1 and max 720, -5 gives 1 and 900 gives 720.
        /// </summary>
        protected int GetIntAdvancedParamValue(string paramName, int defaultValue, int minValue, int? maxValue = null)
        {
            // Parameters are read from the object on each call; nothing is cached here.
            var paramsHolder = WebInterfaceCommonConfigHelper.GetAdvancedParameters(AdmObject);
            var param = paramsHolder.GetParameter(paramName);
            if (param?.Value == null)
            {
                return defaultValue;
            }

            // A direct cast, so a stored value that is not a boxed int throws
            // InvalidCastException.
            var intValue = (int)param.Value;
            if (intValue < minValue)
            {
                return minValue;
            }
            // A null maxValue leaves no upper bound, so with min 1 a stored 5000 is returned as
            // 5000.
            if (maxValue != null && intValue > maxValue.Value)
            {
                return maxValue.Value;
            }

            return intValue;
        }
    }
}
