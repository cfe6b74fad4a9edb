/*
 * Base for TOTP controllers that only run under the Public web interface configuration. It
 * supplies a null guard that turns missing arguments into HTTP 400 errors. It also lists every
 * TOTP application the service reports, in a fixed order. GetTotpEnrolledApplicationsForUser
 * collects the applications relevant to one user from three places: the common sign-in form
 * auto-logon, each enabled and accessible web interface with its own sign-in, and the user's
 * password self-service enrollment. TotpComparer orders applications in both the list and the set.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Common.Errors;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Totp
{
    [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.Public)]
    public abstract class TotpBaseController: ApiController {

        /// <summary>
        /// Injected through the constructor, which rejects null for each one; derived classes reach
        /// only the object provider, through AdmObjectProvider.
        /// </summary>
        private readonly IDirectoryObjectProvider admObjectProvider;
        private readonly AppHttpRequestState requestState;
        private readonly IWebUIConfigurationAvailabilityChecker webUiConfigurationAvailabilityChecker;

        protected TotpBaseController(AppHttpRequestState requestState, IDirectoryObjectProvider admObjectProvider, IWebUIConfigurationAvailabilityChecker webUiConfigurationAvailabilityChecker)
        {
            ExceptionHelper.ThrowIfNull(requestState, "requestState");
            ExceptionHelper.ThrowIfNull(admObjectProvider, "admObjectProvider");
            ExceptionHelper.ThrowIfNull(webUiConfigurationAvailabilityChecker, "webUiConfigurationAvailabilityChecker");
            this.requestState = requestState;
            this.admObjectProvider = admObjectProvider;
            this.webUiConfigurationAvailabilityChecker = webUiConfigurationAvailabilityChecker;
        }

        protected IDirectoryObjectProvider AdmObjectProvider
        {
            get
            {
                return admObjectProvider;
            }
        }

        /// <summary>
        /// Reuses the standard ArgumentNullException message but reports it as a client error, a
        /// 400 response, rather than a server fault.
        /// </summary>
        protected static void EnsureThatNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new WebApiException(new ArgumentNullException(name).Message, HttpStatusCode.BadRequest);
            }
        }

        /// <summary>
        /// Returns an empty list when the service exposes no MFA queries interface; otherwise the
        /// list holds whatever GetTotpApplications returns.
        /// </summary>
        protected List<ADM_TOTPENROLLMENTAPPLICATION_ENUM> getAllTotpApplications() {
            var res = new List<ADM_TOTPENROLLMENTAPPLICATION_ENUM>();
            IAdmMultifactorAuthenticationQueries mfaQueriesIntf = requestState.AdaxesService.GetMultifactorAuthenticationQueries();
            if (mfaQueriesIntf != null) {
                res.AddRange(mfaQueriesIntf.GetTotpApplications());
            }

            // sort them to ensure consistent order
            res.Sort(new TotpComparer());

            return res;
        }

        /// <summary>
        /// A SortedSet with TotpComparer collapses duplicates, so an application named by both
        /// common sign-in and a web interface appears once.
        /// </summary>
        protected async Task<SortedSet<ADM_TOTPENROLLMENTAPPLICATION_ENUM>> GetTotpEnrolledApplicationsForUser(IDirectoryObject authUser, AccountInfo accountInfo) {
            if (authUser == null) {
                throw new ArgumentNullException("authUser");
            }
            var enrolledApps = new SortedSet<ADM_TOTPENROLLMENTAPPLICATION_ENUM>(new TotpComparer());

            // first, add apps from web interfaces       
            IWebInterfaceConfigurationDirectoryContainer webInterfacesContainer = await admObjectProvider.GetWellKnownObjectAsync<IWebInterfaceConfigurationDirectoryContainer>(WellKnownDirectoryObject.WebInterfacesContainer);

            // first, get settings for common sign-in
            CommonSignInConfigurationDto signInSettings = (CommonSignInConfigurationDto)webInterfacesContainer.GetCommonSignInConfiguration().GetConfiguration("enabled", "autoLogon");
            var commonAutoLogonSettings = signInSettings.AutoLogon;
            // A null common Enabled counts as disabled here, while a null web-interface Enabled
            // below counts as enabled.
            if (signInSettings.Enabled.GetValueOrDefault() && commonAutoLogonSettings.LogonType == AutoLogonType.Form && commonAutoLogonSettings.TotpSettings.Enabled)
            {
                enrolledApps.Add(commonAutoLogonSettings.TotpSettings.TotpApplication.Value);
            }

            // then get all web interfaces
            foreach (WebInterfaceConfigurationDto webInterface in webInterfacesContainer.GetWebInterfaceConfigurationsDto("enabled", "accessControlForUsers", "useCommonSignInSettings", "autoLogon")) {
                // skip disabled web interfaces
                if (!webInterface.Enabled.GetValueOrDefault(true)) 
                    continue;
                // skip those that the current user cannot access
                if (webInterface.AccessControlForUsers != null && !webUiConfigurationAvailabilityChecker.IsAvailableForUser(accountInfo, webInterface.AccessControlForUsers))
                    continue;
                
                // if using custom sign-in, add the app from form-based auto-logon settings (if it's enabled)
                if (!webInterface.UseCommonSignInSettings.GetValueOrDefault() && webInterface.AutoLogon != null && 
                    webInterface.AutoLogon.LogonType == AutoLogonType.Form && webInterface.AutoLogon.TotpSettings.Enabled)
                {
                    enrolledApps.Add(webInterface.AutoLogon.TotpSettings.TotpApplication.Value);
                }
            }

            // finally, get the current user&group configuration, to check if the user has PSS configured
            PssUserStatus pssStatus = authUser.As<IPasswordSelfServiceOps>().GetPssStatus();
            if (pssStatus != null)
            {
                // prefer explicit user params, falling back to group params if none
                PssUserEnrollmentParams pssParams = pssStatus.EnrollmentPolicyParams ?? pssStatus.EffectivePolicyParams;
                if (pssParams != null && pssParams.TotpAuth != null && pssParams.TotpAuth.IsEnrolled) 
                {
                    enrolledApps.Add(pssParams.TotpAuth.TotpApplication);
                }
            }
            return enrolledApps;
        }
    }

    /// <summary>
    /// Compares applications by their enum values through CompareTo, which orders them by their
    /// underlying numeric values.
    /// </summary>
    public class TotpComparer : IComparer<ADM_TOTPENROLLMENTAPPLICATION_ENUM>
    {
        public int Compare(ADM_TOTPENROLLMENTAPPLICATION_ENUM x, ADM_TOTPENROLLMENTAPPLICATION_ENUM y) {
            return x.CompareTo(y);
        }
    }

}
