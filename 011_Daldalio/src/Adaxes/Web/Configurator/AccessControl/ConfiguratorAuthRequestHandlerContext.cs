/*
 * Provides the context used by Configurator authentication request handlers. It keeps the current
 * HTTP request state alongside the service and logger passed to the base context. When an
 * authenticator is requested, it builds creation parameters from a fixed Configurator label and
 * the caller's host. It also reports that generic errors are not shown.
 */
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Configurator.AccessControl;

/// <summary>
/// Context for Configurator authentication request handlers
/// </summary>
[ServiceRegistration(typeof(AuthRequestHandlerContext))]
public class ConfiguratorAuthRequestHandlerContext : AuthRequestHandlerContext
{
    /// <summary>
    /// Per-request state; only its user host is read here, when an authenticator is created.
    /// </summary>
    private readonly AppHttpRequestState requestState;


    /// <inheritdoc />
    public ConfiguratorAuthRequestHandlerContext(IAdaxesService adaxesService,
        ILogger logger, AppHttpRequestState requestState)
        : base(adaxesService, logger)
    {
        this.requestState = requestState;
    }


    /// <inheritdoc />
    public override bool ShowGenericError => false;


    /// <inheritdoc />
    protected override IAuthenticator CreateAuthenticator(IAuthenticationManager authManager)
    {
        // The label stands in for a client name, and the user host is converted to text, so the
        // authenticator is created for the address seen in this request.
        var @params = new CreateAuthenticatorParams(
            "<Web Interface Configurator>",
            requestState.UserHost.ToString());

        return authManager.CreateAuthenticator(@params);
    }
}
