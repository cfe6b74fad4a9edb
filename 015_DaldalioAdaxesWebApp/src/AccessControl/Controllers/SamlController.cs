/*
 * Runs the web side of SAML 2.0 sign-in and logout, then hands the sign-in outcome to the client
 * through a short-lived ticket. Init asks a service's SAML authenticator for a sign-in request and
 * posts it to the identity provider, with a relay state that carries the configuration name and
 * service id. The provider's answer arrives at SignIn or SignInGet, where an authenticator of the
 * same configuration processes it. The result is wrapped either as a success ticket or as a ticket
 * holding the error; the ticket id goes into a cookie and the browser is sent back to the web UI.
 * TempTicketAuthController later trades that id, once, for an auth session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Core.Controllers;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Saml;
using Daldalio.Saml.Saml2P;
using Daldalio.Saml.Web;

namespace Daldalio.Adaxes.Web.App.AccessControl.Controllers
{
    public class SamlController : Controller
    {
        public SamlController(
            IAdaxesServiceProvider adaxesServiceProvider,
            ITempTicketStorage tempTicketStorage,
            ILogger logger)
        {
            ExceptionHelper.ThrowIfNull(adaxesServiceProvider, nameof(adaxesServiceProvider));
            ExceptionHelper.ThrowIfNull(tempTicketStorage, nameof(tempTicketStorage));
            ExceptionHelper.ThrowIfNull(logger, nameof(logger));

            this.adaxesServiceProvider = adaxesServiceProvider;
            this.tempTicketStorage = tempTicketStorage;
            this.logger = logger;
        }

        /// <summary>
        /// Turns any exception that escapes an action into a logged error and the Error view. An
        /// example is the InvalidOperationException that GetSamlAuthenticator raises during Init.
        /// </summary>
        protected override void OnException(ExceptionContext filterContext)
        {
            if (filterContext == null)
            {
                throw new ArgumentNullException(nameof(filterContext));
            }

            this.logger.Error("An unhandled exception occurred. {0}", filterContext.Exception);
            filterContext.ExceptionHandled = true;
            filterContext.Result = View("Error",
                new ErrorModel(Strings.Error, filterContext.Exception));
        }

        [HttpGet]
        [Route("Saml2/Init")]
        public ActionResult Init(string configurationName)
        {
            if (configurationName == null)
            {
                throw new ArgumentNullException(nameof(configurationName));
            }

            this.logger.Trace("SAML authentication: init (configurationName: {0})", configurationName);

            var service = this.adaxesServiceProvider.GetNearestAvailableService();
            var serviceId = service.Id;
            var returnUrl = BuildReturnUrl(Request.Url);
            var samlAuthenticator = GetSamlAuthenticator(service, configurationName);
            // The authenticator supplies the encoded request and the identity provider URL. The
            // HTTP POST binding then sends that request under the SAMLRequest field name.
            var requestInfo = samlAuthenticator.BuildSignInRequest(returnUrl);

            var binding = Saml2Binding.Get(Saml2BindingType.HttpPost);
            // The relay state records which configuration and which service started the sign-in,
            // so the response can be handled by the same service while it is available, for
            // example "HelpDesk#" followed by 32 hex digits.
            var relayState = new RelayState(configurationName, serviceId);
            var bindingData = new RequestData(
                requestInfo.SamlRequest,
                relayState.ToString(),
                requestInfo.DestinationUrl,
                SignInRequestBindingPropertyName);

            var result = binding.Bind(bindingData);
            this.logger.Trace("SAML authentication: redirect to ID provider (relay state: {0}).", relayState.ToString());
            return ToActionResult(result);
        }

        [HttpPost]
        [Route("Saml2")]
        public ActionResult SignIn()
        {
            return ProcessSamlResponse(Request, Saml2BindingType.HttpPost);
        }

        /// <summary>
        /// A GET on the same route is read with the redirect binding. If such a GET carries no SAML
        /// message, ProcessSamlResponse falls back to the home page.
        /// </summary>
        [HttpGet]
        [Route("Saml2")]
        public ActionResult SignInGet()
        {
            return ProcessSamlResponse(Request, Saml2BindingType.HttpRedirect);
        }

        /// <summary>
        /// The logout routes take an optional configuration name, which is passed into
        /// SignOutSamlRequestInfo.
        /// </summary>
        [HttpPost]
        [Route("Saml2/Logout/{configurationName?}")]
        public ActionResult Logout(string configurationName)
        {
            return ProcessSamlLogoutRequest(Request, Saml2BindingType.HttpPost, configurationName);
        }

        [HttpGet]
        [Route("Saml2/Logout/{configurationName?}")]
        public ActionResult LogoutGet(string configurationName)
        {
            return ProcessSamlLogoutRequest(Request, Saml2BindingType.HttpRedirect, configurationName);
        }

        /// <summary>
        /// Unbinds the response, restores the configuration and service from the relay state, and
        /// builds a ticket. It stores the ticket, puts its id in a cookie and redirects to the web
        /// UI. Processing errors go into the ticket instead of the response.
        /// </summary>
        private ActionResult ProcessSamlResponse(HttpRequestBase request, Saml2BindingType bindingType)
        {
            this.logger.Trace("SAML authentication: response has been received.");

            var requestData = ToHttpRequestData(request);
            var unbindResult = Saml2Binding.Get(bindingType).Unbind(requestData);

            // No SAML message was found. Only the redirect binding tries the home page; in every
            // other case the answer is 400.
            if (unbindResult == null)
            {
                if (bindingType == Saml2BindingType.HttpRedirect)
                {
                    var homeIndex = TryGetHomeIndex();
                    if (homeIndex != null)
                    {
                        return homeIndex;
                    }
                }

                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }

            this.logger.Trace("SAML authentication: parse response (relay state: {0})", unbindResult.RelayState);
            RelayState relayState;
            // A malformed relay state, such as one with two '#' separators or a bad GUID, sends
            // the browser to the common web UI without storing a ticket.
            try
            {
                relayState = RelayState.Parse(unbindResult.RelayState);
            }
            catch (FormatException)
            {
                this.logger.Trace("SAML authentication: relay state is invalid.");
                return RedirectToWebUI(CommonSignIn);
            }

            var configurationName = relayState.ConfigurationName;
            if (string.IsNullOrEmpty(configurationName))
            {
                configurationName = CommonSignIn;
            }

            // A relay state without an id yields Guid.Empty, and a service that can no longer be
            // found falls back to the nearest available one.
            var service = this.adaxesServiceProvider.GetService(relayState.ServiceId);
            if (service == null)
            {
                service = this.adaxesServiceProvider.GetNearestAvailableService();
            }

            TempAuthTicket ticket;
            // Failures while building the success ticket become an ErrorTempAuthTicket, so the
            // error surfaces when the client redeems the ticket rather than here.
            try
            {
                var samlAuthenticator = GetSamlAuthenticator(service, configurationName);
                samlAuthenticator.SetSignInResponse(unbindResult.Data);
                ticket = new AuthenticatorTempAuthTicket(samlAuthenticator);
            }
            catch (InvalidSamlResponseException e)
            {
                this.logger.Trace("SAML authentication: failed to process response. {0}", e);
                // When the InResponseTo check fails, sign-in restarts through Init with the same
                // configuration, and no error ticket is stored.
                if (e.Reason == InvalidSamlResponseReason.InvalidInResponseTo)
                {
                    return RedirectToInitAuthAction(configurationName);
                }

                ticket = new ErrorTempAuthTicket(e);
            }
            catch (Exception e)
            {
                this.logger.Trace("SAML authentication: failed to process response. {0}", e);
                ticket = new ErrorTempAuthTicket(e);
            }

            var tempTicketId = this.tempTicketStorage.Add(ticket);
            AddAuthenticationTokenToCookie(tempTicketId);
            return RedirectToWebUI(configurationName);
        }

        /// <summary>
        /// Processes a logout request from the identity provider through the nearest service's
        /// authentication manager, which is cast to ISamlAuthenticationManager. The logout response
        /// is sent back with the same binding type, and the incoming relay state is returned
        /// unchanged.
        /// </summary>
        private ActionResult ProcessSamlLogoutRequest(
            HttpRequestBase request,
            Saml2BindingType bindingType,
            string configurationName)
        {
            this.logger.Trace("SAML logout: logout request has been received.");

            var requestData = ToHttpRequestData(request);
            var binding = Saml2Binding.Get(bindingType);
            var unbindResult = binding.Unbind(requestData);
            if (unbindResult == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }

            var authenticationManager = (ISamlAuthenticationManager)adaxesServiceProvider.GetNearestAvailableService().GetAuthenticationManager();
            var requestInfo = new SignOutSamlRequestInfo(unbindResult.Data, configurationName);
            var responseInfo = authenticationManager.ProcessSignOutRequest(requestInfo);
            this.logger.Trace("SAML logout: user successfully logged out.");

            var bindingData = new RequestData(
                responseInfo.SamlResponse,
                unbindResult.RelayState,
                responseInfo.DestinationUrl,
                SignOutResponseBindingPropertyName);

            return ToActionResult(binding.Bind(bindingData));
        }

        /// <summary>
        /// Joins the scheme, host and port of the request with its action path.
        /// </summary>
        private static string BuildReturnUrl(Uri initialRequestUri)
        {
            var httpPrefix = initialRequestUri.GetLeftPart(UriPartial.Authority);
            var actionPath = BuildActionPath(initialRequestUri);

            return httpPrefix + actionPath;
        }

        /// <summary>
        /// Concatenates every segment except the last, then drops the final character, which is the
        /// trailing slash. For example, segments "/", "app/", "Saml2/", "Init" give "/app/Saml2".
        /// </summary>
        private static string BuildActionPath(Uri initialRequestUri)
        {
            var actionPathBuilder = new StringBuilder();
            var urlSegments = initialRequestUri.Segments;

            for (var index = 0; index < urlSegments.Length - 1; index++)
            {
                actionPathBuilder.Append(urlSegments[index]);
            }

            actionPathBuilder.Remove(actionPathBuilder.Length - 1, 1);
            return actionPathBuilder.ToString();
        }

        private ActionResult RedirectToInitAuthAction(string configurationName)
        {
            var routeValues = new Dictionary<string, object> {{"configurationName", configurationName}};
            return RedirectToAction(nameof(Init), new RouteValueDictionary(routeValues));
        }

        private ActionResult RedirectToWebUI(string configurationName)
        {
            var redirectUrl = BuildRedirectUrl(Request.Url, configurationName);
            return Redirect(redirectUrl);
        }

        /// <summary>
        /// Replaces the last path segment with the configuration name, or removes it when the name
        /// is CommonSignIn (compared case-insensitively). For example, /app/Saml2 with "HelpDesk"
        /// gives /app/HelpDesk, and with CommonSignIn gives /app/.
        /// </summary>
        private static string BuildRedirectUrl(Uri initialRequestUri, string configurationName)
        {
            var segments = new List<string>(initialRequestUri.Segments);
            if (segments.Count >= 2)
            {
                segments.RemoveAt(segments.Count - 1);
            }

            if (!StringComparer.OrdinalIgnoreCase.Equals(configurationName, CommonSignIn))
            {
                segments.Add(configurationName);
            }

            var urlBuilder = new StringBuilder();
            for (var index = 0; index < segments.Count; index++)
            {
                if (index == 0)
                {
                    urlBuilder.Append(segments[index]);
                    continue;
                }

                // Segments are joined with exactly one slash; a slash is added only when the text
                // so far does not already end with one.
                if (urlBuilder[urlBuilder.Length - 1] != '/')
                {
                    urlBuilder.Append('/');
                }

                urlBuilder.Append(segments[index]);
            }

            // The query and fragment are cleared, so none of the incoming request's parameters
            // carry over to the web UI address.
            return new UriBuilder(initialRequestUri)
            {
                Path = urlBuilder.ToString(),
                Query = string.Empty,
                Fragment = string.Empty
            }.Uri.ToString();
        }

        /// <summary>
        /// Copies the method, URL, application path and form fields into the SAML library's request
        /// type. Each distinct form key is copied once, and the NameValueCollection indexer joins
        /// repeated values with commas.
        /// </summary>
        private static HttpRequestData ToHttpRequestData(HttpRequestBase requestBase)
        {
            ExceptionHelper.ThrowIfNull(requestBase, nameof(requestBase));

            var formData = new Dictionary<string, string>();
            var form = requestBase.Form;
            for (var i = 0; i < form.AllKeys.Length; i++)
            {
                var key = form.AllKeys[i];
                formData.Add(key, form[key]);
            }

            return new HttpRequestData(
                requestBase.HttpMethod,
                requestBase.Url,
                requestBase.ApplicationPath,
                formData);
        }

        /// <summary>
        /// A 200 result becomes page content, keeping the default content type when the binding
        /// supplies none. A 303 result becomes a redirect to its Location. Any other status throws
        /// NotSupportedException.
        /// </summary>
        private static ActionResult ToActionResult(BindResult commandResult)
        {
            ExceptionHelper.ThrowIfNull(commandResult, nameof(commandResult));

            switch (commandResult.HttpStatusCode)
            {
                case HttpStatusCode.OK:
                    var contentResult = new ContentResult
                    {
                        Content = commandResult.Content
                    };

                    if (!string.IsNullOrEmpty(commandResult.ContentType))
                    {
                        contentResult.ContentType = commandResult.ContentType;
                    }

                    return contentResult;

                case HttpStatusCode.SeeOther:
                    return new RedirectResult(commandResult.Location.OriginalString);

                default:
                    throw new NotSupportedException();
            }
        }

        private void AddAuthenticationTokenToCookie(string authenticationToken)
        {
            // The cookie expires one hour after local server time, applies to the whole site, and
            // is marked Secure only when the request arrived over HTTPS.
            var authTokenCookie = new HttpCookie(AuthTokenCookieKey)
            {
                Value = authenticationToken,
                Expires = DateTime.Now.AddHours(1),
                Path = "/",
                Secure = Request.IsSecureConnection
            };

            Response.Cookies.Add(authTokenCookie);
        }

        /// <summary>
        /// Builds a HomeController from the dependency resolver, gives it this request's context
        /// and URL helper, and calls Index("Saml2"). A not-found result becomes null, so the caller
        /// answers 400.
        /// </summary>
        private ActionResult TryGetHomeIndex()
        {
            var homeController = DependencyResolver.Current.GetService<HomeController>();
            homeController.ControllerContext = new ControllerContext(Request.RequestContext, homeController);
            homeController.Url = Url;
            var result = homeController.Index("Saml2");

            if (result is HttpNotFoundResult)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Asks the service's authentication manager for an authenticator for the configuration and
        /// the client host. A result that is not an ISamlAuthenticator raises
        /// InvalidOperationException with a localized message. ProcessSamlResponse turns that
        /// exception into an error ticket, while Init lets it reach OnException.
        /// </summary>
        private ISamlAuthenticator GetSamlAuthenticator(IAdaxesService service, string configurationName)
        {
            var authenticationManager = service.GetAuthenticationManager();
            var userHostInfo = ClientUserHostInfo.Create(Request);
            var parameters = new CreateAuthenticatorParams(configurationName, userHostInfo.ToString());
            var samlAuthenticator = authenticationManager.CreateAuthenticator(parameters) as ISamlAuthenticator;

            if (samlAuthenticator == null)
            {
                throw new InvalidOperationException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorConfigurationDoesNotHaveSamlSettings,
                    configurationName));
            }

            return samlAuthenticator;
        }

        private const string AuthTokenCookieKey = "AuthTokenCookieKey";
        private const string SignInRequestBindingPropertyName = "SAMLRequest";
        private const string SignOutResponseBindingPropertyName = "SAMLResponse";
        /// <summary>
        /// The configuration name used when the relay state carries none; in BuildRedirectUrl it
        /// adds no path segment.
        /// </summary>
        private const string CommonSignIn = "CommonSignIn";
        private readonly IAdaxesServiceProvider adaxesServiceProvider;
        private readonly ITempTicketStorage tempTicketStorage;
        private readonly ILogger logger;

        /// <summary>
        /// Value carried through the identity provider as the SAML relay state. It holds the
        /// configuration name and, optionally, the id of the service that started sign-in.
        /// </summary>
        private struct RelayState
        {
            public RelayState(string configurationName, Guid serviceId)
            {
                this.configurationName = configurationName;
                this.serviceId = serviceId;
            }

            private RelayState(string configurationName)
                : this(configurationName, Guid.Empty)
            {
            }

            public string ConfigurationName => this.configurationName;

            public Guid ServiceId => this.serviceId;

            public override string ToString()
            {
                // Without a service id, the output is just the name, with null written as empty;
                // Parse reads this back as a single part.
                if (this.serviceId == Guid.Empty)
                {
                    return this.configurationName ?? string.Empty;
                }

                // With an id, the output is the name, '#', then the GUID in N format (32 hex
                // digits, no hyphens). An empty name gives '#' followed by the GUID.
                var relayStateBuilder = new StringBuilder();
                if (!string.IsNullOrEmpty(this.configurationName))
                {
                    relayStateBuilder.Append(this.configurationName);
                }

                relayStateBuilder.Append(separator);
                relayStateBuilder.Append(this.serviceId.ToString("N", CultureInfo.InvariantCulture));
                return relayStateBuilder.ToString();
            }

            public static RelayState Parse(string relayState)
            {
                // An empty relay state parses to an empty name with Guid.Empty.
                if (string.IsNullOrEmpty(relayState))
                {
                    return new RelayState(string.Empty);
                }

                var parts = relayState.Split(separator);
                // A name that itself contains '#' produces more than two parts, so "A#B#C" throws
                // FormatException.
                if (parts.Length > 2)
                {
                    throw new FormatException(Strings.ErrorInvalidSamlRelayStateFormat);
                }

                if (parts.Length == 1)
                {
                    return new RelayState(relayState);
                }

                var configurationName = parts[0];
                // Guid.TryParse accepts the N format that ToString writes; any other text after
                // '#' throws FormatException.
                if (!Guid.TryParse(parts[1], out var serviceId))
                {
                    throw new FormatException(Strings.ErrorInvalidSamlRelayStateFormat);
                }

                return new RelayState(configurationName, serviceId);
            }

            private const char separator = '#';
            private readonly string configurationName;
            private readonly Guid serviceId;
        }
    }

    /// <summary>
    /// Web API endpoint that redeems a temporary ticket id, issued by SamlController, for an auth
    /// session.
    /// </summary>
    public class TempTicketAuthController : System.Web.Http.ApiController
    {
        public TempTicketAuthController(
            ITempTicketStorage tempTicketStorage,
            Func<RsaPublicKey, string, TempAuthTicketContext> ticketContextFactory,
            IDelayer delayer)
        {
            if (tempTicketStorage == null)
            {
                throw new ArgumentNullException(nameof(tempTicketStorage));
            }

            if (ticketContextFactory == null)
            {
                throw new ArgumentNullException(nameof(ticketContextFactory));
            }

            if (delayer == null)
            {
                throw new ArgumentNullException(nameof(delayer));
            }

            this.tempTicketStorage = tempTicketStorage;
            this.ticketContextFactory = ticketContextFactory;
            this.delayer = delayer;
        }

        [System.Web.Http.HttpPost]
        public async System.Threading.Tasks.Task<AuthTicketInfo> Authenticate(TempTicketAuthModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // The ticket is removed as it is read, so each id works only once, even if
            // CreateAuthSession then throws.
            var ticket = this.tempTicketStorage.GetAndRemove(model.TempTicketId);
            if (ticket == null)
            {
                // For an unknown or already used id, the method awaits the delayer with the 1000
                // ms bound before answering 404.
                await this.delayer.RandomDelay(maxDelayMs);
                throw new WebApiException(Strings.ErrorAuthTokenIsInvalid, HttpStatusCode.NotFound);
            }

            // Builds the context from the caller's signature key and prototype token. For an
            // ErrorTempAuthTicket, CreateAuthSession rethrows the stored sign-in error here.
            var context = this.ticketContextFactory(model.SignatureKey, model.PrototypeToken);
            return ticket.CreateAuthSession(context);
        }

        private const int maxDelayMs = 1000;
        private readonly ITempTicketStorage tempTicketStorage;
        private readonly Func<RsaPublicKey, string, TempAuthTicketContext> ticketContextFactory;
        private readonly IDelayer delayer;
    }

    public class TempTicketAuthModel
    {
        public TempTicketAuthModel(string tempTicketId, RsaPublicKey signatureKey, string prototypeToken)
        {
            this.tempTicketId = tempTicketId;
            this.signatureKey = signatureKey;
            this.prototypeToken = prototypeToken;
        }

        /// <summary>
        /// Only the ticket id is marked Required; the signature key and prototype token are passed
        /// through as given.
        /// </summary>
        [Required]
        public string TempTicketId => this.tempTicketId;

        public RsaPublicKey SignatureKey => this.signatureKey;

        public string PrototypeToken => this.prototypeToken;

        private readonly string tempTicketId;
        private readonly RsaPublicKey signatureKey;
        private readonly string prototypeToken;
    }
}
