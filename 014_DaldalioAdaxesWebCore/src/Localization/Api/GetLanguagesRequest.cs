/*
 * Defines a parameterless MediatR request for the language list and its handler, which the
 * registration attribute binds to that request. The handler answers synchronously, wrapping the
 * injected resource provider's array in a completed task.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Localization.Api;

public class GetLanguagesRequest : IRequest<LanguageInfo[]>
{
}

[ServiceRegistration(typeof(IRequestHandler<GetLanguagesRequest, LanguageInfo[]>))]
public class GetLanguagesRequestHandler : IRequestHandler<GetLanguagesRequest, LanguageInfo[]>
{
    private readonly IResourceProvider resourceProvider;

    public GetLanguagesRequestHandler(IResourceProvider resourceProvider)
    {
        this.resourceProvider = resourceProvider;
    }

    public Task<LanguageInfo[]> Handle(GetLanguagesRequest request, CancellationToken cancellationToken)
    {
        return Task.FromResult(this.resourceProvider.GetAvailableLanguages());
    }
}
