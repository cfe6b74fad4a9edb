/*
 * Defines a MediatR request with the fields for a new web interface configuration, plus its
 * handler, which is registered through ServiceRegistration. The handler gets the configuration
 * container from the injected context and passes the request fields straight to
 * CreateWebInterfaceConfigurationAsync. It returns that call's OperationResult unchanged and does
 * no validation of its own beyond null checks.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using MediatR;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Api;

public class CreateWebInterfaceRequest : IRequest<OperationResult>
{
    public string Name { get; set; } = default!;
    public string PrototypeConfigurationId { get; set; } = default!;
    public string DisplayName { get; set; } = default!;
    public string Description { get; set; } = default!;
    public int Priority { get; set; }
    public bool Enabled { get; set; }
}

[ServiceRegistration(typeof(IRequestHandler<CreateWebInterfaceRequest, OperationResult>))]
public class CreateWebInterfaceRequestHandler : IRequestHandler<CreateWebInterfaceRequest, OperationResult>
{
    private readonly WebInterfaceRequestHandlerContext context;

    public CreateWebInterfaceRequestHandler(
            WebInterfaceRequestHandlerContext context)
    {
        // A null context fails here, at construction, instead of on the first request.
        ExceptionHelper.ThrowIfNull(context, nameof(context));

        this.context = context;
    }

    public async Task<OperationResult> Handle(CreateWebInterfaceRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // The container is fetched from the context on every call and never cached in the handler.
        IWebInterfaceConfigurationDirectoryContainer configurationContainer = await this.context.GetConfigurationContainer();
        // The arguments are positional, so their order must match the container method's parameter
        // order exactly.
        var result = await configurationContainer.CreateWebInterfaceConfigurationAsync(
                request.Name,
                request.PrototypeConfigurationId,
                request.DisplayName,
                request.Description,
                request.Priority,
                request.Enabled);

        return result;
    }
}
