using System;
using System.Web.Http;

using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Directory.Totp;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    /// <summary>
    /// This class serves requests from auth view that are specific to TOTP_<i>suffix</i>
    /// auth parameters types.
    /// </summary>
    public class AuthTotpController : AuthBaseController
    {
        public AuthTotpController(
            AppHttpRequestState requestState,
            ICryptoManager cryptoManager,
            IResourceProvider resourceProvider,
            ILogger logger)
            : base(requestState, cryptoManager, resourceProvider, logger) 
        {
        }


        /// <summary>
        /// Retrieves a new randomly generated TOTP secret.
        /// </summary>
        /// <param name="id">ID of the session to perform the operation in.</param>
        /// <response code="200">Secret key and data encoded in QR barcode URL.</response>
        /// <response code="500">Internal server error occurred while handling the request or
        /// the request that we sent to LDAP server was bad.</response>
        /// <response code="503">Directory services required to perform the operation are
        /// unavailable at the moment.</response>
        [HttpPost]
        [ActionName("setup")]
        [SessionServiceUnavailableExceptionFilter]
        public TotpSetupParameters GetSetupParameters([FromUri] string id)
        {
            const string methodName = "AuthTotpController.GetSetupParameters";
            Logger.Trace("Enter {0}", methodName);

            // Generates a new secret without storing it. The key is only saved once Enroll
            // succeeds with a matching code.
            IAdmTotpSecretKeyInfo totpKeyInfo = GetTotpOps(id).GenerateSecretKey();

            Logger.Trace("Exit {0}", methodName);

            return new TotpSetupParameters(
                totpKeyInfo.BarcodeUrl, totpKeyInfo.Username, totpKeyInfo.SecretKey);
        }


        /// <summary>
        /// Verifies the specified code.
        /// </summary>
        /// <param name="id">ID of the session to perform the operation in.</param>
        /// <param name="parameters">TOTP-related parameters wrapped in a structure.</param>
        /// <returns>Will return <see langword="true"/> if the code is considered valid.
        /// Will return <see langword="false"/> if the code is not valid or there is no TOTP
        /// configuration for such a user.</returns>
        /// <response code="200">Returns <see langword="true"/> if code is OK
        /// and <see langword="false"/> otherwise.</response>
        /// <response code="500">Internal server error occurred while handling the request or
        /// the request that we sent to LDAP server was bad.</response>
        /// <response code="503">Directory services required to perform the operation are
        /// unavailable at the moment.</response>
        /// <exception cref="ArgumentNullException"><paramref name="parameters"/> is
        /// <see langword="null"/>.</exception>
        [HttpPost]
        [ActionName("verify")]
        [SessionServiceUnavailableExceptionFilter]
        public bool VerifyCode([FromUri] string id, TotpVerifyCodeParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            const string methodName = "AuthTotpController.VerifyCode";
            Logger.Trace("Enter {0}", methodName);

            IAuthenticationTotpOps totpOps = GetTotpOps(id);

            try
            {
                // Verify signals an invalid code by throwing. Any exception, including directory
                // errors, is reported as false.
                totpOps.Verify(parameters.Code);

                Logger.Trace("Exit {0}", methodName);
                
                return true;
            }
            catch (Exception ex)
            {
                Logger.Trace("Exit {0}. Exception {1}", methodName, ex);
                
                return false;
            }
        }


        /// <summary>
        /// Adds the provided TOTP secret key to the user object in AD.
        /// </summary>
        /// <param name="id">ID of the session to perform the operation in.</param>
        /// <param name="parameters">TOTP-related parameters wrapped in a structure.</param>
        /// <returns>Will return <see langword="true"/> if the key was successfully added.
        /// In any other case will return <see langword="false"/>.</returns>
        /// <response code="200">Returns <see langword="true"/> if enroll is OK
        /// and <see langword="false"/> otherwise.</response>
        /// <response code="500">Internal server error occurred while handling the request or
        /// the request that we sent to LDAP server was bad.</response>
        /// <response code="503">Directory services required to perform the operation are
        /// unavailable at the moment.</response>
        /// <exception cref="ArgumentNullException"><paramref name="parameters"/> is
        /// <see langword="null"/>.</exception>
        [HttpPost]
        [ActionName("enroll")]
        [SessionServiceUnavailableExceptionFilter]
        public bool Enroll([FromUri] string id, TotpEnrollParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            const string methodName = "AuthTotpController.Enroll";
            Logger.Trace("Enter {0}", methodName);

            IAuthenticationTotpOps totpOps = GetTotpOps(id);

            bool result;

            try
            {
                // ArgumentException means the code did not match the key and becomes false. Every
                // other exception is logged and rethrown.
                totpOps.Enroll(parameters.SecretKey, parameters.Code);
                result = true;
            }
            // Ignore incorrect value exception. The client had provided incorrect code
            catch (ArgumentException)
            {
                result = false;
            }
            catch (Exception ex)
            {
                Logger.Trace("Exit {0}. Exception {1}", methodName, ex);
                throw;
            }

            Logger.Trace("Exit {0}. Result {1}", methodName, result);

            return result;
        }


        /// <summary>
        /// Throws action-not-allowed when the session's authenticator has no TOTP support, so the
        /// endpoints above never see a null.
        /// </summary>
        private IAuthenticationTotpOps GetTotpOps(string sessionId)
        {
            IExplicitCredAuthenticator authenticator = GetAuthenticator(sessionId);
            if (authenticator.Totp == null)
            {
                throw ErrorUtils.CreateActionNotAllowedException();
            }

            return authenticator.Totp;
        }
    }
}
