/*
 * Lets the signed-in user list, start and prepare TOTP enrollments; the class filter limits it to
 * the Interface configuration type. Every action starts from the authenticated user returned by
 * authUserInfoProvider and views that user as ITotpEnrollmentOps. SetupParameters hands out a
 * secret key, which the client later sends back with a code to Enroll. Enrollments lists each
 * application the base class reports as available, together with its activation time.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.PasswordSelfService;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.AccessControl.Controllers;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Totp;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.PasswordSelfService.Totp;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Totp
{
    [ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.Interface)]
    public class TotpController : TotpBaseController
    {
        /// <summary>
        /// Both providers share one interface type. This one supplies the user object behind the
        /// enrollment operations.
        /// </summary>
        private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
        /// <summary>
        /// This one supplies the user info that Enrollments passes to the base-class application
        /// lookup.
        /// </summary>
        private readonly IAuthenticatedUserInfoProvider authenticatedUserInfoProvider;

        public TotpController(AppHttpRequestState requestState, IDirectoryObjectProvider admObjectProvider,
            IWebUIConfigurationAvailabilityChecker webUiConfigurationAvailabilityChecker,
            IAuthenticatedUserInfoProvider authUserInfoProvider,
            IAuthenticatedUserInfoProvider authenticatedUserInfoProvider)
            : base(requestState, admObjectProvider, webUiConfigurationAvailabilityChecker)
        {
            ExceptionHelper.ThrowIfNull(authUserInfoProvider, nameof(authUserInfoProvider));
            ExceptionHelper.ThrowIfNull(authenticatedUserInfoProvider, nameof(authenticatedUserInfoProvider));
            this.authUserInfoProvider = authUserInfoProvider;
            this.authenticatedUserInfoProvider = authenticatedUserInfoProvider;
        }

        /// <summary>
        /// Returns available TOTP enrollments.
        /// </summary>
        [HttpGet]
        [ActionName("Enrollments")]
        public async Task<TotpEnrollment[]> Enrollments()
        {
            var authenticatedUser = authUserInfoProvider.GetAuthUser();
            var userInfo = authenticatedUserInfoProvider.GetAuthUserInfo();
            // The base class works out the candidate applications from both the user object and
            // its info.
            var availableApplications = await GetTotpEnrolledApplicationsForUser(authenticatedUser, userInfo);
            var enrollmentOps = authenticatedUser.As<ITotpEnrollmentOps>();
            // The capacity is set to the candidate count, which is an upper bound because
            // applications can be skipped.
            var enrollments =
                new System.Collections.Generic.List<TotpEnrollment>(availableApplications.Count);
            foreach (var application in availableApplications)
            {
                DateTime? activationTime = null;
                try
                {
                    // A null activation time is still added as an enrollment; only an
                    // InvalidOperationException drops the application from the list.
                    activationTime = enrollmentOps.GetActivationTime(application);
                }
                catch (InvalidOperationException ex)
                {
                    continue; //Totp enrollment missed for the requested application
                }

                enrollments.Add(new TotpEnrollment(application, activationTime));
            }

            // For example, three available applications where one throws give a two-element array,
            // in the order the base class returned them.
            return enrollments.ToArray();
        }

        /// <summary>
        /// Assign non-activated application-specific TOTP token to a user.
        /// </summary>
        /// <param name="id">Application to assign TOTP token to</param>
        /// <param name="totpEnrollModel">Parameters for token activation</param>
        [HttpPost]
        [ActionName("Enroll")]
        public async Task<OperationResult> Enroll([FromUri] ADM_TOTPENROLLMENTAPPLICATION_ENUM id,
            TotpEnrollParameters totpEnrollModel)
        {
            // Only the body is checked here; the application id is bound from the URI.
            EnsureThatNotNull(totpEnrollModel, nameof(totpEnrollModel));
            var authenticatedUser = authUserInfoProvider.GetAuthUser();
            var enrollmentOps = authenticatedUser.As<ITotpEnrollmentOps>();
            // The secret key and code are forwarded unchanged and not checked by this controller;
            // the OperationResult comes from EnrollTotp.
            return await enrollmentOps.EnrollTotp(id, totpEnrollModel.SecretKey, totpEnrollModel.Code);
        }

        /// <summary>
        /// Generate secret key with the related QR-code for TOTP setup process.
        /// </summary>
        [HttpGet]
        [ActionName("SetupParameters")]
        public TotpSetupParameters SetupParameters()
        {
            var authenticatedUser = authUserInfoProvider.GetAuthUser();
            var enrollmentOps = authenticatedUser.As<ITotpEnrollmentOps>();
            // Synchronous, and the controller stores nothing, so the client has to keep the
            // returned secret to send it back to Enroll.
            return enrollmentOps.GenerateSetupParams();
        }
    }
}
