using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;
using ExecutionContext = Daldalio.Adaxes.Web.Common.Core.ExecutionContext;

namespace Daldalio.Adaxes.Web.App.Core.Controllers
{
    /// <summary>
    /// Issues an authentication token cookie and stores the signature key that JavaScript-based
    /// .aspx pages need to sign single-use tokens.
    /// </summary>
    public class LegacyAuthController : ApiController
    {
        private const string AuthTokenCookieKey = "AuthTokenCookieKey";
        private ExecutionContext executionContext;
        private IAuthenticationUtils authenticationUtils;
        private ILogonSessionStorage logonSessionStorage;

        public LegacyAuthController(ExecutionContext executionContext, IAuthenticationUtils authenticationUtils,
            ILogonSessionStorage logonSessionStorage)
        {
            // Rejecting nulls here lets the actions use these fields without further checks.
            if (executionContext == null)
                throw new ArgumentNullException("executionContext");
            if (authenticationUtils == null)
                throw new ArgumentNullException("authenticationUtils");
            if (logonSessionStorage == null)
                throw new ArgumentNullException("logonSessionStorage");

            this.executionContext = executionContext;
            this.authenticationUtils = authenticationUtils;
            this.logonSessionStorage = logonSessionStorage;
        }

        /// <summary>
        /// POST https://&lt;adaxes_rest_api_address&gt;/api/v1/LegacyAuth/SignIn - authenticate with new REST API and get authentication token.
        /// </summary>
        /// <remarks>
        /// This request verifies the provided credentials and returns a new 
        /// authentication token in a cookie.
        ///  
        /// @samplerequest 
        /// POST /RestApi/api/v1/LegacyAuth/SignIn { 
        /// "Username": "&lt;username&gt;", 
        /// "Password": "P@$$w0rd" 
        /// }
        /// </remarks>
        /// <response code="204">OK</response> 
        [HttpPost]
        [ActionName("SignIn")]
        public async Task<HttpResponseMessage> SignIn(AuthenticationParameters authParameters)
        {
            // A missing request body arrives as null and fails here before any credential check.
            if (authParameters == null)
                throw new ArgumentNullException("authParameters");

            // Sign-in carries no security question data, so both values are null.
            var secQueryParameters = new SecurityQuestionParameters(null, null);
            // verify credentials
            var token = await authenticationUtils.VerifyCredentialAsync(authParameters, secQueryParameters, null);

            // The 204 response has no body, so the token reaches the client only through the
            // cookie.
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.NoContent);

            var cookie = new CookieHeaderValue(AuthTokenCookieKey, token);
            // The cookie lasts one hour from the server's local time, e.g. signed in at 14:00, it
            // expires at 15:00. This does not depend on AuthTicketLifeTime.
            cookie.Expires = DateTime.Now.AddHours(1);
            cookie.Path = "/";
            // Secure follows the request scheme, so a token issued over plain HTTP is also sent
            // back over plain HTTP.
            cookie.Secure = Request.RequestUri.Scheme == Uri.UriSchemeHttps;
            response.Headers.AddCookies(new CookieHeaderValue[] { cookie });
            return response;
        }

        /// <summary>
        /// POST https://&lt;adaxes_rest_api_address&gt;/api/v1/LegacyAuth/UpdateAuthSession - save signature key for the authentication session
        /// </summary>
        /// <remarks>
        /// This request saves signature key needed for JavaScript based .aspx pages
        ///  
        /// @samplerequest 
        /// POST /RestApi/api/v1/LegacyAuth/UpdateAuthSession { 
        /// "SignatureKey": "P@$$w0rd", 
        /// "Token": "HDFU*S^846GU3&amp;874*)" 
        /// }
        /// </remarks>
        [HttpPost]
        [ActionName("UpdateAuthSession")]
        public void UpdateSession(UpdateSessionModel updateSessionModel)
        {
            if (updateSessionModel == null)
                throw new ArgumentNullException("updateSessionModel");

            // AuthTicketLifeTime is read as minutes, e.g. 30 keeps the key for 30 minutes.
            var lifetime = TimeSpan.FromMinutes(
                            executionContext.ActiveConfiguration.AdvancedParameters.AuthTicketLifeTime);

            logonSessionStorage.AddSignatureKey(updateSessionModel.Token, updateSessionModel.SignatureKey, lifetime);
        }
    }

    public class UpdateSessionModel
    {
        public UpdateSessionModel(string token, RsaPublicKey signatureKey)
        {
            this.token = token;
            this.signatureKey = signatureKey;
        }

        // Authorization token. 
        public string Token { get { return token; } }
        private string token;

        // Public signature key (from the client's browser public/private key pair)
        // required for signing of single-use tokens computed by JavaScript-based authentication scheme
        public RsaPublicKey SignatureKey { get { return signatureKey; } }
        private RsaPublicKey signatureKey;
    }
}
