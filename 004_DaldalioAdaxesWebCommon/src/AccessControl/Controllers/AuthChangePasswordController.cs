using System;
using System.Web.Http;

using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using Daldalio.Adaxes.Web.Common.Directory;
using SignInSettings =
    Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.BruteForceProtectionSettingsDto;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    /// <summary>
    /// This class serves requests from auth view that are specific to PWD_EXPIRED_AUTH client view parameter.
    /// </summary>
    public class AuthChangePasswordController : AuthBaseController
    {
        private readonly IAdsiConvert adsiConvert;


        /// <summary>
        /// Throws if adsiConvert is null. The base constructor handles the other dependencies.
        /// </summary>
        public AuthChangePasswordController(
            AppHttpRequestState requestState,
            ICryptoManager cryptoManager,
            IResourceProvider resourceProvider,
            IAdsiConvert adsiConvert,
            ILogger logger)
            : base(requestState, cryptoManager, resourceProvider, logger)
        {
            ExceptionHelper.ThrowIfNull(adsiConvert, "adsiConvert");
            this.adsiConvert = adsiConvert;
        }


        /// <summary>
        /// Changes the user's password using the specified authentication session manager.
        /// </summary>
        /// <param name="id">ID of the session to perform the operation in.</param>
        /// <param name="parameters">New password wrapped in a structure along with some other stuff
        /// that may come in handy, e.g. encryption key.</param>
        /// <remarks>
        /// Call this HTTP method using the following formatters:
        /// - application/x-www-form-urlencoded
        /// - application/json
        /// - text/xml
        /// </remarks>
        /// <response code="200">Operation has executed. Should check the <see cref="OperationResult"/> object
        /// to determine success.</response>
        /// <response code="500">Internal server error occurred while handling the request or
        /// the request that we sent to LDAP server was bad.</response>
        /// <response code="503">Directory services required to perform the operation are
        /// unavailable at the moment.</response>
        /// <exception cref="ArgumentNullException"><paramref name="parameters"/> is
        /// <see langword="null"/>.</exception>
        [HttpPost]
        [SessionServiceUnavailableExceptionFilter]
        public OperationResult ChangePassword(
            [FromUri] string id, AuthChangePasswordParameters parameters)
        {
            ExceptionHelper.ThrowIfNull(parameters, "parameters");

            const string methodName = "AuthChangePasswordController.ChangePassword";
            Logger.Trace("Enter {0}", methodName);

            // The access check runs before any session lookup or password work.
            EnsureUserAccessIsAllowed();

            // Changing a password is refused outright when the active configuration signs in
            // through SAML or another configuration, which take no explicit credentials here.
            var logonType = RequestState.ActiveConfiguration.AutoLogon.LogonType;
            if (logonType != Models.WebApp.WebInterfaceConfiguration.SignIn.AutoLogonType.Disabled &&
                logonType != Models.WebApp.WebInterfaceConfiguration.SignIn.AutoLogonType.Windows)
            {
                throw ErrorUtils.CreateActionNotAllowedException();
            }

            IExplicitCredAuthenticator authenticator = GetAuthenticator(id);

            // A missing NewPassword is sent on as an empty string rather than rejected here.
            string newPassword = string.Empty;
            if (parameters.NewPassword != null)
            {
                // The password arrives encrypted and is decrypted in place with the session's
                // crypto manager before its value is read.
                parameters.NewPassword.Decrypt(CryptoManager);
                newPassword = parameters.NewPassword.Value;
            }

            // Stays null on success. On failure it holds either the raw exception or a generic
            // replacement.
            Exception bruteForceSafeException = null;

            try
            {
                authenticator.ChangePassword(newPassword);
            }
            catch (Exception ex)
            {
                // With brute-force protection and generic messages both enabled, the real cause is
                // hidden behind a fixed localized message, so error text cannot be used to probe
                // accounts. ShowGenericErrorMessageEnabled is nullable, so null counts as off.
                SignInSettings bruteForceProtectionSettings = RequestState.ActiveConfiguration.BruteForceProtection;
                bruteForceSafeException =
                    bruteForceProtectionSettings.Enabled 
                        && bruteForceProtectionSettings.ShowGenericErrorMessageEnabled == true
                            ? new Adsi.Exceptions.DirectoryComException(
                                ResourceProvider.GetString("SignIn.GenericChangePwdError_Srv"))
                            : ex;
            }

            // Failures are not rethrown. They are folded into the OperationResult, which is why
            // callers get 200 and must check the result.
            OperationResult operationResult = adsiConvert.CreateLastOperationResult(
                (IAdmLastOperationOps)authenticator, bruteForceSafeException);

            Logger.Trace("Exit {0}. Result {1}", methodName, operationResult);

            return operationResult;
        }


        /// <summary>
        /// Generates a new password that satisfies password policy.
        /// </summary>
        /// <param name="id">ID of the session to perform the operation in.</param>
        /// <response code="200">New password.</response>
        /// <response code="500">Internal server error occurred while handling the request or
        /// the request that we sent to LDAP server was bad.</response>
        /// <response code="503">Directory services required to perform the operation are
        /// unavailable at the moment.</response>
        [HttpGet]
        [ActionName("generate")]
        [SessionServiceUnavailableExceptionFilter]
        public string Generate([FromUri] string id)
        {
            return GetAuthenticator(id).GenerateNewPassword();
        }


        /// <summary>
        /// Returns password policy in HTML form.
        /// </summary>
        /// <param name="id">ID of the session to perform the operation in.</param>
        /// <response code="200">HTML encoding of password policy.</response>
        /// <response code="500">Internal server error occurred while handling the request or
        /// the request that we sent to LDAP server was bad.</response>
        /// <response code="503">Directory services required to perform the operation are
        /// unavailable at the moment.</response>
        [HttpGet]
        [ActionName("policy")]
        [SessionServiceUnavailableExceptionFilter]
        public string GetPolicy([FromUri] string id)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            // The annotations flag is required by the call but ignored. Only the HTML is returned.
            bool showAnnotations;
            // Assumes the policy object supports IAdmPasswordPolicyInfo3. Any other implementation
            // fails the cast.
            return ((IAdmPasswordPolicyInfo3)GetAuthenticator(id).GetPasswordPolicy())
                .GetPolicyRequirementsHtml(out showAnnotations);
#pragma warning restore CS0618 // Type or member is obsolete
        }
    }
}
