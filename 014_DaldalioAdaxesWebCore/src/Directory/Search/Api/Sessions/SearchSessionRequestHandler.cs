/*
 * Serves the create, renew and delete requests for search sessions by passing each one to a single
 * session manager. Create waits for the manager and returns the new session's id, roots and idle
 * timeout. Renew and delete finish as soon as the manager call returns. None of the three catches
 * exceptions from the manager, so they reach the caller.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api.Sessions;

[ServiceRegistration(typeof(IRequestHandler<CreateSearchSessionRequest, DirectorySearchSessionDto>))]
[ServiceRegistration(typeof(IRequestHandler<RenewSearchSessionRequest>))]
[ServiceRegistration(typeof(IRequestHandler<DeleteSearchSessionRequest>))]
public class SearchSessionRequestHandler : IRequestHandler<CreateSearchSessionRequest, DirectorySearchSessionDto>,
    IRequestHandler<RenewSearchSessionRequest>, IRequestHandler<DeleteSearchSessionRequest>
{
    private readonly IDirectorySearchSessionManager sessionManager;

    public SearchSessionRequestHandler(IDirectorySearchSessionManager sessionManager)
    {
        this.sessionManager = sessionManager;
    }

    public async Task<DirectorySearchSessionDto> Handle(CreateSearchSessionRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // The roots from the request go to the manager as they are; the roots returned are the
        // ones the session reports.
        IDirectorySearchSession session = await this.sessionManager.CreateSession(request.Roots);
        return new()
        {
            Id = session.Id,
            Roots = session.Roots,
            IdleTimeout = (int)session.IdleInterval.TotalMilliseconds
        };
    }

    public Task Handle(RenewSearchSessionRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        this.sessionManager.Renew(request.Id);
        return Task.CompletedTask;
    }

    public Task Handle(DeleteSearchSessionRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        this.sessionManager.Delete(request.Id);
        return Task.CompletedTask;

    }
}
