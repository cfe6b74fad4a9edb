/*
 * Action filter that checks a digital signature over an authenticated request before the action
 * runs. It reads the principal and the signing-enabled switch from HttpRequestState. It skips the
 * check for unauthenticated requests, when signing is disabled, or when the endpoint carries
 * NoSignIsAllowedAttribute. A missing verification key or an invalid signature is turned into an
 * error action result, which stops the pipeline so the action never runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc.Filters;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Http;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Http
{
    public class VerifyRequestSignatureFilter : IAsyncActionFilter
    {
        private readonly IDigitalSignatureVerificator signatureVerificator;
        private readonly HttpRequestState requestState;

        public VerifyRequestSignatureFilter(IDigitalSignatureVerificator signatureVerificator, HttpRequestState requestState)
        {
            this.signatureVerificator = signatureVerificator;
            this.requestState = requestState;
        }

        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));
            ExceptionHelper.ThrowIfNull(next, nameof(next));
            try
            {
                if (requestState.Principal == null)
                {
                    // Continue pipeline if the request is not authenticated
                    await next();
                    return;
                }

                // True when the endpoint metadata includes NoSignIsAllowedAttribute, which exempts
                // the endpoint from the check below.
                bool isSignatureChecked = context.ActionDescriptor.EndpointMetadata.FirstOrDefault(item => item is NoSignIsAllowedAttribute) != null;
                if (requestState.SigningVerificationEnabled && !isSignatureChecked)
                {
                    // Signing is required but the principal has no key, so the request is refused
                    // rather than passed through unverified.
                    if (requestState.Principal.RequestSignatureVerificationKey == null)
                    {
                        throw new UnauthorizedAccessException(Resources.Strings.ErrorVerifySignatureNoKeySpecified);
                    }

                    bool signatureIsValid = await signatureVerificator.VerifyAsync(
                        context.HttpContext.Request,
                        requestState.Principal.RequestSignatureVerificationKey);

                    if (!signatureIsValid)
                    {
                        throw new UnauthorizedAccessException(
                            string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Strings.ErrorRequestSignatureInvalidTemplate, "Adm-Signature"));
                    }
                }
            }
            catch (Exception exception)
            {
                // Setting Result without calling next short-circuits the action and returns the
                // error response.
                context.Result = exception.ToErrorResult().ToActionResult();
                return;
            }

            // Called outside the try, so exceptions from later filters or the action on this path
            // are not turned into a signature error here.
            await next();
        }
    }
}
