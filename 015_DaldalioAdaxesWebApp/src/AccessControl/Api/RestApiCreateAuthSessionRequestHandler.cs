/*
 * Turns a REST username and password into an authentication session. An explicit-credential
 * authenticator from the shared context receives the credentials and is registered with that
 * context, and the registration's id and expiry become the returned session. If setting or
 * registering throws, the handler waits a random delay bounded by maxDelayMs and then rethrows as
 * AuthFailedException.
 */
using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.AccessControl.Dto;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.AccessControl.Api;

[ServiceRegistration(typeof(IRequestHandler<RestApiCreateAuthSessionRequest, RestApiAuthSessionDto>))]
public class RestApiCreateAuthSessionRequestHandler : IRequestHandler<RestApiCreateAuthSessionRequest, RestApiAuthSessionDto>
{
    private const int maxDelayMs = 1000;

    private readonly AuthRequestHandlerContext context;

    private readonly IDelayer delayer;

    public RestApiCreateAuthSessionRequestHandler(AuthRequestHandlerContext context, IDelayer delayer)
    {
        this.context = context;
        this.delayer = delayer;
    }

    public async Task<RestApiAuthSessionDto> Handle(RestApiCreateAuthSessionRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        // Created outside the try, so a failure here escapes unwrapped and without the delay.
        var authenticator = context.CreateExplicitCredAuthenticator();

        try
        {
            authenticator.SetCredentials(new(request.Username, request.Password, null));

            var authenticatorRegistration = context.RegisterAuthenticator(authenticator);

            return new RestApiAuthSessionDto
            {
                SessionId = authenticatorRegistration.Id,
                ExpiresAtUtc = authenticatorRegistration.ExpireAtUtc
            };
        }
        catch (Exception e)
        {
            await delayer.RandomDelay(maxDelayMs);

            // Carries over the caught exception's message and inner exception, but not the caught
            // exception itself.
            throw new AuthFailedException(e.Message, e.InnerException);
        }
    }
}
