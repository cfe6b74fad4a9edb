/*
 * Web API authorization filter that answers 403 Forbidden unless the request's ExecutionContext
 * has a principal. Where request signing applies, the request must also carry a signature that
 * matches the principal's verification key. Services come from the request's dependency scope, and
 * leaving actionContext.Response unset lets the action run.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.Http
{
	using System;
	using System.Globalization;
	using System.Net;
	using System.Net.Http;
	using System.Web.Http;
	using System.Web.Http.Controllers;
	using System.Web.Http.Filters;
	using Core;
	using Resources;
	using Utils.Http;

	/// <summary>
	/// Attribute that checks if user provided valid authentication to application API.
	/// </summary>
	public class AdmAuthorizeAttribute : AuthorizationFilterAttribute
	{
		public override void OnAuthorization(HttpActionContext actionContext)
		{
			if (actionContext == null)
			{
				throw new ArgumentNullException("actionContext");
			}

			var context = GetService<ExecutionContext>(actionContext);
			
			if (context.Principal == null)
			{
				var error = new HttpError(
					string.Format(
						CultureInfo.CurrentCulture,
						Strings.ErrorRequestIsForbiddenTemplate,
						HttpHeaders.Authorization));
				// This Reason value lets clients tell a missing sign-in apart from other 403
				// answers.
				error.Add("Reason", "authRequired");

				var responseMessage = actionContext.Request.CreateErrorResponse(HttpStatusCode.Forbidden, error);
				actionContext.Response = responseMessage;
				return;
			}

			var isNoSignIsAllowedExplicitly = actionContext.ActionDescriptor.GetCustomAttributes<NoSignIsAllowedAttribute>();

			// The signature is checked only when a configuration is active, that configuration
			// enables request signing, and the action method has no NoSignIsAllowedAttribute.
			if (context.ActiveConfiguration != null &&
			    context.ActiveConfiguration.AdvancedParameters.RequestSigningEnabled &&
			    isNoSignIsAllowedExplicitly.Count == 0)
			{
				if (context.Principal.RequestSignatureVerificationKey == null)
				{
					// Strictly prohibits access when signature verification is enabled
					// but no signature verification key is known for the user.
					var responseMessage = actionContext.Request.CreateErrorResponse(
						HttpStatusCode.Forbidden,
						Strings.ErrorVerifySignatureNoKeySpecified);
					actionContext.Response = responseMessage;
					return;
				}

				var verificator = GetService<IDigitalSignatureVerificator>(actionContext);

				// The check runs on the underlying HTTP request taken from the message, using the
				// key stored on the principal.
				var haveSignature = verificator.Verify(actionContext.Request.GetHttpContext().Request, context.Principal.RequestSignatureVerificationKey);

				if (!haveSignature)
				{
					string reason = string.Format(CultureInfo.CurrentCulture, Strings.ErrorRequestSignatureInvalidTemplate, HttpHeaders.AdmSignature);

					var responseMessage = actionContext.Request.CreateErrorResponse(HttpStatusCode.Forbidden, reason);
					actionContext.Response = responseMessage;
					return;
				}
			}
		}

		private static T GetService<T>(HttpActionContext actionContext)
		{
			// The service is cast directly, so a registration of the wrong type throws
			// InvalidCastException.
			object service = actionContext.Request.GetDependencyScope().GetService(typeof(T));

			return (T)service;
		}
	}
}
