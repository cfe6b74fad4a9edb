/*
 * Password-editor callback handler for the password self-service pages, which accept requests
 * without a signed-in user. It replaces the policy and password-generation executors with versions
 * that go through a self password reset manager. That manager is obtained from the nearest service
 * using the lock cookie kept in session under PssCookieSessionKey. Both operations therefore work
 * only once that session value is set, and fail with HTTP 401 without it.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.SessionState;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.PasswordSelfService.Controls
{
    public class PssPasswordEditorCallbackRequestHandler : PasswordEditorCallbackRequestHandler
    {
        public const string Key = "PssPasswordEditorHandler";
        /// <summary>
        /// This is the session entry GetPasswordResetManager reads the lock cookie from.
        /// </summary>
        internal const string PssCookieSessionKey = "PasswordSelfServiceCookie";

        /// <inheritdoc />
        protected override bool AllowAnonymousAccess
        {
            // Returning true lets callback requests run anonymously. The lock cookie check in
            // GetPasswordResetManager is what refuses requests lacking a session cookie.
            get
            {
                return true;
            }
        }

        /// <inheritdoc />
        protected override CallbackRequestOperationExecutor CreateGetPasswordPoliciesExecutor()
        {
            return new PssGetPasswordPoliciesOperationExecutor();
        }

        /// <inheritdoc />
        protected override CallbackRequestOperationExecutor CreateGeneratePasswordExecutor()
        {
            return new PssGeneratePasswordOperationExecutor();
        }

        /// <summary>
        /// Resolves the reset manager for the current session in three steps. It requires a
        /// non-empty lock cookie, or throws 401. It connects to the nearest service, turning a COM
        /// failure into FeatureNotSupportedException. It requires that service to implement
        /// IAdmService3, or throws with the service's host name in the message.
        /// </summary>
        private static IAdmSelfPasswordResetManager GetPasswordResetManager(IHttpContext httpContext)
        {
            string lockCookie = (string)httpContext.Session[PssCookieSessionKey];
            if (string.IsNullOrEmpty(lockCookie))
            {
                throw new HttpException(401, Strings.AccessDenied);
            }

            IAdmService nearestService;

            try
            {
                nearestService = AdaxesServiceFactory.Instance.GetNearestService(httpContext);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                throw new FeatureNotSupportedException(Strings.ErrorConnectNearestService, e);
            }

            // A service without IAdmService3 cannot hand out a reset manager, so it is reported as
            // not supporting self-service.
            var adaxesService = nearestService as IAdmService3;

            if (adaxesService == null)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorPssNotSupportedTemplate,
                    nearestService.DnsHostName);

                throw new FeatureNotSupportedException(message);
            }

            return adaxesService.GetSelfPasswordResetManager(lockCookie);
        }

        /// <summary>
        /// Содержит логику получения и предоставления политики паролей.
        /// </summary>
        private class PssGetPasswordPoliciesOperationExecutor : GetPasswordPoliciesOperationExecutor
        {
            /// <inheritdoc />
            protected override IAdmPasswordPolicyInfo GetPolicyInfo(System.Collections.Generic.IDictionary<string, object> arguments, IHttpContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                // The policy comes from the reset manager bound to the session's lock cookie, not
                // from a signed-in user.
                IAdmSelfPasswordResetManager passwordManager = GetPasswordResetManager(context);
                return passwordManager.GetPasswordPolicy();
            }
        }

        /// <summary>
        /// Generates a new password through the same session-bound reset manager and returns it as
        /// the callback result.
        /// </summary>
        private class PssGeneratePasswordOperationExecutor : GeneratePasswordOperationExecutor
        {
            /// <inheritdoc />
            public override object Execute(System.Collections.Generic.IDictionary<string, object> arguments, IHttpContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                IAdmSelfPasswordResetManager passwordManager = GetPasswordResetManager(context);
                return passwordManager.GeneratePassword();
            }
        }
    }
}
