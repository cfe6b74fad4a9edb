using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Filters;

using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.App.AccessControl.Controllers
{
   /// <summary>
   /// Controller which is used for backward compatibility with the old admin
   /// </summary>
   public class LegacyAuthController : ApiController
   {
      #region private fields

      private ITempTicketStorage tempTicketStorage;

      private AppHttpRequestState requestState;

      private IDelayer delayer;

      /// <summary>
      /// The cookie name is this literal string; any reader of the cookie must use the same name.
      /// </summary>
      private const string AuthTokenCookieKey = "AuthTokenCookieKey";
      /// <summary>
      /// The upper bound handed to the delayer on every sign-in.
      /// </summary>
      private const int maxDelay = 1000;
      #endregion

      #region .ctor

      /// <summary>
      /// Creates an instance of <see cref="LegacyAuthController"/>
      /// </summary>
      public LegacyAuthController(ITempTicketStorage tempTicketStorage, AppHttpRequestState requestState, IDelayer delayer) : base()
      {
         if (tempTicketStorage == null)
         {
            throw new ArgumentNullException("tempTicketStorage");
         }

         if (requestState == null)
         {
            throw new ArgumentNullException("requestState");
         }

         if (delayer == null)
         {
            throw new ArgumentNullException("delayer");
         }

         this.tempTicketStorage = tempTicketStorage;
         this.requestState = requestState;
         this.delayer = delayer;
      }

      #endregion

      /// <summary>
      /// Perform user authentication and create auth token cookie
      /// </summary>
      /// <param name="authParameters">Authentication parameter.</param>
      /// <returns></returns>
      [HttpPost]
      [ActionName("SignIn")]
      public async Task<HttpResponseMessage> SignIn(AuthenticationParameters authParameters)
      {
         if (authParameters == null)
         {
            throw new ArgumentNullException("authParameters");
         }

         // Checked before the delay, so a disabled endpoint fails at once.
         if (!requestState.ActiveConfiguration.AdvancedParameters.IsLegacyAuthEndpointEnabled)
         {
            throw ErrorUtils.CreateActionNotAllowedException();
         }

         // delay to create a more steady authentication interface 
         await delayer.RandomDelay(maxDelay);         

         IAuthenticationManager authManager = requestState.AdaxesService.GetAuthenticationManager();         

         CreateAuthenticatorParams parameters = new CreateAuthenticatorParams(requestState.ActiveConfiguration.Name, requestState.UserHost.ToString());
         IAuthenticator authenticator = authManager.CreateAuthenticator(parameters);

         // Only authenticators that accept explicit credentials are supported; any other kind ends
         // the request with an exception.
         IExplicitCredAuthenticator explicitlyAuthenticatror = authenticator as IExplicitCredAuthenticator;
         if (explicitlyAuthenticatror == null)
         {
            throw new ServiceNotSupportFeatureException();
         }

         AuthSetCredentialsParams setCredParams = new AuthSetCredentialsParams(authParameters.Username, authParameters.Password);
         explicitlyAuthenticatror.SetCredentials(setCredParams);

         // It is important to remember that auth ticket consumes the authenticator. So it is the
         // only time where we have to create it without AuthTicket. Other models does not follow
         // this rule because the will initialize all contexts on restore.
         AuthenticatorTempAuthTicket ticket = new AuthenticatorTempAuthTicket(authenticator);
         // The returned key is the only link between the client and the stored ticket; it becomes
         // the cookie value.
         string ticketKey = tempTicketStorage.Add(ticket);

         // 204 No Content: the outcome is carried only by the cookie.
         HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.NoContent);
         CookieHeaderValue authTokenCookie = new CookieHeaderValue(AuthTokenCookieKey, ticketKey);

         // The one-hour lifetime is set here independently of the ticket storage; changing one
         // does not change the other.
         authTokenCookie.Expires = DateTime.Now.AddHours(1); // temp store time.
         // "/" sends the cookie with every request to the host, not only to this controller's
         // route.
         authTokenCookie.Path = "/";
         authTokenCookie.Secure = Request.RequestUri.Scheme == Uri.UriSchemeHttps;
         response.Headers.AddCookies(new CookieHeaderValue[] { authTokenCookie });

         return response;
      }
   }
}
