/*
 * ASP.NET Core authentication handler for the AdmAuth scheme. To authenticate, it takes
 * HttpRequestState from the request's services and asks IUserPrincipalFactory to build a principal
 * from the request. On success it stores the principal on that state and returns a ticket; when no
 * principal is built it returns NoResult rather than a failure. A challenge answers with a JSON
 * ErrorDto whose message names Adm-Authorization.
 */
using System;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Authentication;

using Daldalio.Adaxes.Web.Core.Common.Errors.Dto;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Http
{
    public class AdmAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        private readonly IUserPrincipalFactory userPrincipalFactory;

        public AdmAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger,
            UrlEncoder encoder, IUserPrincipalFactory userPrincipalFactory)
            : base(options, logger, encoder)
        {
            this.userPrincipalFactory = userPrincipalFactory;
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var requestState = Context.RequestServices.GetService<HttpRequestState>();
            // The null-forgiving operator assumes HttpRequestState is registered; GetService
            // returns null otherwise.
            UserPrincipal? principal = await this.userPrincipalFactory.CreatePrincipalAsync(Request, requestState!);

            if (principal == null)
            {
                return AuthenticateResult.NoResult();
            }

            // Set on the request state so code that reads HttpRequestState, such as
            // VerifyRequestSignatureFilter, can see who is authenticated.
            requestState!.Principal = principal;
            return AuthenticateResult.Success(new AuthenticationTicket(principal, "AdmAuth"));
        }

        protected override async Task HandleChallengeAsync(AuthenticationProperties properties)
        {
            // Unauthenticated requests get 403, not the usual 401. The content type is set before
            // writing because headers cannot change once the body has started.
            Response.StatusCode = StatusCodes.Status403Forbidden;
            var error = new ErrorDto
            {
                Code = "unauthenticated",
                Message = string.Format(System.Globalization.CultureInfo.InvariantCulture, Resources.Strings.ErrorRequestIsForbiddenTemplate, "Adm-Authorization")
            };

            Context.Response.ContentType = "application/json";
            await Context.Response.WriteAsync(JsonSerializationHelper.Serialize(error));
        }
    }
}
