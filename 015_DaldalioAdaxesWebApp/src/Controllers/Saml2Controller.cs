/*
 * Runs the web side of SAML 2 sign-in and sign-out. Init builds a sign-in request for a named
 * configuration on the nearest service and packs the configuration name and service id into the
 * relay state. The response arrives at the Saml2 endpoint, where the relay state selects that
 * service and configuration again and a SAML authenticator processes the response. The outcome,
 * success or error, is stored as a temporary ticket whose token is set in a cookie before the
 * redirect to the web UI. Logout requests are answered through the service's authentication
 * manager with the binding they arrived on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;

using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.App.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Pss;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Saml;
using Daldalio.Saml.Saml2P;
using Daldalio.Saml.Web;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	public class Saml2Controller : Controller
	{
		/// <summary>
		/// Cookie name for the temporary ticket's token; it is set after every processed sign-in
		/// response, whether it succeeded or failed.
		/// </summary>
		private const string authTokenCookieKey = "AuthTokenCookieKey";
		/// <summary>
		/// Form field names the binding uses for the outgoing message: SAMLRequest for sign-in
		/// requests, SAMLResponse for logout responses.
		/// </summary>
		private const string signInRequestBindingPropertyName = "SAMLRequest";
		private const string signOutResponseBindingPropertyName = "SAMLResponse";

		private readonly IAdaxesServiceProvider adaxesServiceProvider;
		private readonly ITempTicketStorage tempTicketStorage;
		private readonly ILogger logger;

		public Saml2Controller(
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

		[HttpGet]
		[Route("Saml2/Init")]
		public ActionResult Init(string configurationName)
		{
			// Only null is rejected; an empty name is passed on to the authentication manager as
			// it is.
			if (configurationName == null)
				throw new ArgumentNullException(nameof(configurationName));

			logger.Trace("SAML authentication: init (configurationName: {0})", configurationName);

			IAdaxesService service = adaxesServiceProvider.GetNearestAvailableService();
			Guid serviceId = service.Id;

			// The return URL is this request's URL cut back to its parent path, which is the Saml2
			// endpoint that receives the response; see BuildActionPath.
			string returnUrl = BuildReturnUrl(new Uri(Request.GetEncodedUrl()));
			ISamlAuthenticator samlAuthenticator =
				GetSamlAuthenticator(service, configurationName);
			SamlRequestInfo samlRequestInfo =
				samlAuthenticator.BuildSignInRequest(returnUrl);

			Saml2Binding binding = Daldalio.Saml.Web.Saml2Binding.Get(Saml2BindingType.HttpPost);

			// The relay state travels to the identity provider and back, so ProcessSamlResponse
			// can reach the same service and configuration again.
			var relayState = new RelayState(configurationName, serviceId);
			string relayStateStr = relayState.ToString();
			var requestData = new RequestData(
				samlRequestInfo.SamlRequest,
				relayStateStr,
				samlRequestInfo.DestinationUrl,
				signInRequestBindingPropertyName);
			BindResult bindResult = binding.Bind(requestData);

			logger.Trace("SAML authentication: redirect to ID provider (relay state: {0}).", relayStateStr);

			return ToActionResult(bindResult);
		}

		[HttpPost]
		[Route("Saml2")]
		public ActionResult SignIn()
		{
			return ProcessSamlResponse(Request, Saml2BindingType.HttpPost);
		}

		[HttpGet]
		[Route("Saml2")]
		public ActionResult SignInGet()
		{
			return ProcessSamlResponse(Request, Saml2BindingType.HttpRedirect);
		}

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
		/// Shared by the POST and GET sign-in endpoints; the binding type decides how the SAML
		/// message is read from the request.
		/// </summary>
		private ActionResult ProcessSamlResponse(HttpRequest request, Saml2BindingType bindingType)
		{
			logger.Trace("SAML authentication: response has been received.");

			HttpRequestData requestData = ToHttpRequestData(request);

			Saml2Binding binding = Daldalio.Saml.Web.Saml2Binding.Get(bindingType);
			UnbindResult unbindResult = binding.Unbind(requestData);
			// A null result means no SAML message could be read with this binding: a GET then
			// throws NotAppropriateEndpointException, and a POST gets 400.
			if (unbindResult == null)
			{
				if (bindingType == Saml2BindingType.HttpRedirect)
					throw new NotAppropriateEndpointException();

				return new BadRequestResult();
			}

			logger.Trace("SAML authentication: parse response (relay state: {0})", unbindResult.RelayState);

			RelayState relayState;
			try
			{
				// If the relay state cannot be parsed, the user is sent to the default web UI with
				// no ticket and no cookie.
				relayState = RelayState.Parse(unbindResult.RelayState);
			}
			catch (FormatException)
			{
				logger.Trace("SAML authentication: relay state is invalid.");
				return RedirectToWebUI("CommonSignIn"); // Default configuration
			}

			string configurationName = relayState.ConfigurationName;
			if (string.IsNullOrEmpty(configurationName))
				configurationName = "CommonSignIn"; // Default configuration

			// The service recorded in the relay state is preferred; when that lookup yields null,
			// the nearest available service is used.
			IAdaxesService service = adaxesServiceProvider.GetService(relayState.ServiceId);
			if (service == null)
				service = adaxesServiceProvider.GetNearestAvailableService();
			TempAuthTicket tempTicket;
			try
			{
				ISamlAuthenticator samlAuthenticator = GetSamlAuthenticator(service, configurationName);
				samlAuthenticator.SetSignInResponse(unbindResult.Data);

				tempTicket = new AuthenticatorTempAuthTicket(samlAuthenticator);
			}
			catch (InvalidSamlResponseException exc)
			{
				logger.Trace("SAML authentication: failed to process response. {0}", exc);

				// An InvalidRequestId restarts sign-in through Init with the same configuration
				// instead of storing an error ticket.
				if (exc.Reason == InvalidSamlResponseReason.InvalidRequestId)
				{
					// Try again
					return RedirectToInitAuthAction(configurationName);
				}

				// Any other failure is stored as an error ticket, so it follows the same store,
				// cookie and redirect path as a success.
				tempTicket = new ErrorTempAuthTicket(exc);
			}
			catch (Exception exc)
			{
				logger.Trace("SAML authentication: failed to process response. {0}", exc);
				tempTicket = new ErrorTempAuthTicket(exc);
			}

			string authenticationToken = tempTicketStorage.Add(tempTicket);
			AddAuthenticationTokenToCookie(authenticationToken);

			return RedirectToWebUI(configurationName);
		}

		/// <summary>
		/// Answers a logout request with a logout response bound the same way the request arrived.
		/// configurationName comes from the optional route segment and may be null.
		/// </summary>
		private ActionResult ProcessSamlLogoutRequest(
			HttpRequest request,
			Saml2BindingType bindingType,
			string configurationName)
		{
			logger.Trace("SAML logout: logout request has been received.");

			HttpRequestData requestData = ToHttpRequestData(request);

			Saml2Binding binding = Daldalio.Saml.Web.Saml2Binding.Get(bindingType);
			UnbindResult unbindResult = binding.Unbind(requestData);
			if (unbindResult == null)
			{
				return new BadRequestResult();
			}

			// Logout always uses the nearest service, not a relay state. The cast throws
			// InvalidCastException if that service's manager is not an ISamlAuthenticationManager.
			IAdaxesService service = adaxesServiceProvider.GetNearestAvailableService();
			var samlAuthenticationManager =
				(ISamlAuthenticationManager) service.GetAuthenticationManager();

			var requestInfo = new SignOutSamlRequestInfo(
				unbindResult.Data,
				configurationName);
			SamlResponseInfo responseInfo = samlAuthenticationManager.ProcessSignOutRequest(
				requestInfo);

			logger.Trace("SAML logout: user successfully logged out.");

			// The incoming relay state is echoed back unchanged with the response.
			var responseData = new RequestData(
				responseInfo.SamlResponse,
				unbindResult.RelayState,
				responseInfo.DestinationUrl,
				signOutResponseBindingPropertyName);

			BindResult bindResult = binding.Bind(responseData);

			return ToActionResult(bindResult);
		}

		private static string BuildReturnUrl(Uri initialRequestUri)
		{
			string rootUrl = initialRequestUri.GetLeftPart(UriPartial.Authority);
			string actionPath = BuildActionPath(initialRequestUri);
			return rootUrl + actionPath;
		}

		private static string BuildActionPath(Uri initialRequestUri)
		{
			var actionPathBuilder = new StringBuilder();
			string[] initialPathSegments = initialRequestUri.Segments;
			for (int i = 0; i < initialPathSegments.Length - 1; i++)
			{
				actionPathBuilder.Append(initialPathSegments[i]);
			}

			actionPathBuilder.Remove(actionPathBuilder.Length - 1, 1);

			return actionPathBuilder.ToString();
		}

		private ActionResult RedirectToInitAuthAction(string configurationName)
		{
			var routeValues = new Dictionary<string, object> { ["configurationName"] = configurationName };
			return RedirectToAction("Init", new RouteValueDictionary(routeValues));
		}

		private ActionResult RedirectToWebUI(string configurationName)
		{
			string redirectUrl = BuildRedirectUrl(new Uri(Request.GetEncodedUrl()), configurationName);
			return Redirect(redirectUrl);
		}

		private static string BuildRedirectUrl(Uri initialRequestUri, string configurationName)
		{
			var urlSegments = new List<string>(initialRequestUri.Segments);
			if (urlSegments.Count >= 2)
			{
				urlSegments.RemoveAt(urlSegments.Count - 1);
			}

			if (!StringComparer.OrdinalIgnoreCase.Equals(configurationName, "CommonSignIn"))
				urlSegments.Add(configurationName);

			var urlBuilder = new StringBuilder();
			for (int i = 0; i < urlSegments.Count; i++)
			{
				if (i == 0)
				{
					urlBuilder.Append(urlSegments[i]);
				}
				else
				{
					if (urlBuilder[urlBuilder.Length - 1] != '/')
						urlBuilder.Append('/');
					urlBuilder.Append(urlSegments[i]);
				}
			}

			var builder = new UriBuilder(initialRequestUri);
			builder.Path = urlBuilder.ToString();
			builder.Query = string.Empty;
			builder.Fragment = string.Empty;

			return builder.Uri.ToString();
		}

		/// <summary>
		/// Copies the method, full encoded URL, path base and form fields into the SAML library's
		/// request type. Requests without a form get an empty form, and a repeated form key is
		/// stored as its values joined by the StringValues string conversion.
		/// </summary>
		private static HttpRequestData ToHttpRequestData(HttpRequest requestBase)
		{
			ExceptionHelper.ThrowIfNull(requestBase, nameof(requestBase));

			var form = new Dictionary<string, string>();

			if (requestBase.HasFormContentType)
			{
				IFormCollection requestForm = requestBase.Form;
				foreach (var pair in requestForm)
				{
					form.Add(pair.Key, pair.Value);
				}
			}

			return new HttpRequestData(
				requestBase.Method,
				new Uri(requestBase.GetEncodedUrl()),
				requestBase.PathBase,
				form);
		}

		/// <summary>
		/// Maps a bind result to MVC. 200 becomes a content result with the bound body, plus its
		/// content type when one is given; 303 becomes a redirect to the bind location; any other
		/// status throws NotSupportedException.
		/// </summary>
		private static ActionResult ToActionResult(BindResult commandResult)
		{
			ExceptionHelper.ThrowIfNull(commandResult, nameof(commandResult));

			switch (commandResult.HttpStatusCode)
			{
				case HttpStatusCode.OK:
					var result = new ContentResult
					{
						Content = commandResult.Content
					};
					if (!string.IsNullOrEmpty(commandResult.ContentType))
						result.ContentType = commandResult.ContentType;

					return result;

				case HttpStatusCode.RedirectMethod:
					return new RedirectResult(commandResult.Location.OriginalString);

				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// The cookie expires one hour after local server time, is visible on every path, and is
		/// marked Secure only when the request came over HTTPS.
		/// </summary>
		private void AddAuthenticationTokenToCookie(string authenticationToken)
		{
			Response.Cookies.Append(
				authTokenCookieKey,
				authenticationToken,
				new CookieOptions { Expires = DateTime.Now.AddHours(1), Path = "/", Secure = Request.IsHttps });
		}

		/// <summary>
		/// Creates an authenticator for the configuration through the service's authentication
		/// manager, passing the client host info as text. If that configuration's authenticator is
		/// not a SAML one, this throws InvalidOperationException with a localized message.
		/// </summary>
		private ISamlAuthenticator GetSamlAuthenticator(IAdaxesService service, string configurationName)
		{
			IAuthenticationManager authenticationManager = service.GetAuthenticationManager();

			ClientUserHostInfo clientUserHostInfo = ClientUserHostInfo.Create(HttpContext);
			var createAuthenticatorParams = new CreateAuthenticatorParams(
				configurationName,
				clientUserHostInfo.ToString());
			IAuthenticator authenticator = authenticationManager.CreateAuthenticator(createAuthenticatorParams);

			var samlAuthenticator = authenticator as ISamlAuthenticator;
			if (samlAuthenticator == null)
			{
				string message = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorConfigurationDoesNotHaveSamlSettings,
					configurationName);
				throw new InvalidOperationException(message);
			}

			return samlAuthenticator;
		}

		/// <summary>
		/// The text carried through the identity provider as relay state: the configuration name,
		/// then '#' and the service id as 32 hex digits. An empty id writes only the name. A name
		/// containing '#' cannot be read back, because Parse then finds three parts.
		/// </summary>
		private struct RelayState
		{
			private const char separator = '#';

			private readonly string configurationName;
			private readonly Guid serviceId;

			public RelayState(string configurationName, Guid serviceId)
			{
				this.configurationName = configurationName;
				this.serviceId = serviceId;
			}

			private RelayState(string configurationName)
			{
				this.configurationName = configurationName;
				serviceId = Guid.Empty;
			}

			public string ConfigurationName => configurationName;

			public Guid ServiceId => serviceId;

			public override string ToString()
			{
				if (serviceId == Guid.Empty)
					return configurationName ?? string.Empty;

				var sb = new StringBuilder();
				if (!string.IsNullOrEmpty(configurationName))
					sb.Append(configurationName);

				sb.Append(separator);
				sb.Append(serviceId.ToString("N", CultureInfo.InvariantCulture));
				return sb.ToString();
			}

			/// <summary>
			/// Empty input yields an empty name and an empty id; one part is a name only; two parts
			/// are a name and a Guid, so "#" plus 32 hex digits gives an empty name, which the
			/// caller replaces with CommonSignIn. More than two parts or a bad Guid throw
			/// FormatException, which ProcessSamlResponse catches.
			/// </summary>
			public static RelayState Parse(string relayState)
			{
				if (string.IsNullOrEmpty(relayState))
					return new RelayState(string.Empty);

				string[] properties = relayState.Split(separator);
				if (properties.Length > 2)
					throw new FormatException(Strings.ErrorInvalidSamlRelayStateFormat);

				if (properties.Length == 1)
					return new RelayState(relayState);

				string configurationName = properties[0];
				string serviceIdStr = properties[1];
				if (!Guid.TryParse(serviceIdStr, out Guid serviceId))
					throw new FormatException(Strings.ErrorInvalidSamlRelayStateFormat);

				return new RelayState(configurationName, serviceId);
			}
		}
	}
}
