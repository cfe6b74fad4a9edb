/*
 * Runs the directory tree requests. Create starts a tree build in the background and returns an
 * id, get returns the next batch of nodes, and delete discards the build. Each build lives in a
 * cross-request lifetime scope stored in scope storage with the creating principal. Later get
 * calls look it up by id and the current principal. A null batch from get marks the end of the
 * build and removes its stored item.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api.Tree;

[ServiceRegistration(typeof(IRequestHandler<CreateDirectoryTreeRequest, Guid>))]
[ServiceRegistration(typeof(IRequestHandler<GetDirectoryTreeRequest, DirectoryTreeNodeDto[]?>))]
[ServiceRegistration(typeof(IRequestHandler<DeleteDirectoryTreeRequest, Unit>))]
public class DirectoryTreeRequestsHandler : CrossRequestHandlerBase,
     IRequestHandler<CreateDirectoryTreeRequest, Guid>,
    IRequestHandler<GetDirectoryTreeRequest, DirectoryTreeNodeDto[]?>,
    IRequestHandler<DeleteDirectoryTreeRequest, Unit>
{
    /// <summary>
    /// Creates the cross-request scopes that hold tree builds; the base class's ScopeStorage keeps
    /// them between requests.
    /// </summary>
    private readonly ICrossRequestScopeFactory scopeFactory;

    public DirectoryTreeRequestsHandler(
        HttpRequestState requestState, ICrossRequestScopeStorage scopeStorage,
        ICrossRequestScopeFactory scopeFactory)
        : base(requestState, scopeStorage)
    {
        ExceptionHelper.ThrowIfNull(scopeFactory, nameof(scopeFactory));
        this.scopeFactory = scopeFactory;
    }

    public async Task<Guid> Handle(CreateDirectoryTreeRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // The callback resolves the build job inside the new scope, passes this request to it as a
        // typed constructor parameter, and returns the job to the factory.
        ILifetimeScope treeHolderScope = await this.scopeFactory.CreateCrossRequestScope(
            this.RequestState, lifetimeScope =>
            {
                var job = lifetimeScope.Resolve<BuildDirectoryTreeJob>(new TypedParameter(typeof(CreateDirectoryTreeRequest), request));

                // The job runs on the thread pool and the id is returned at once; exceptions from
                // Start are caught and logged so a failing job cannot bring down the process.
                ThreadPool.QueueUserWorkItem(static state =>
                {
                    try
                    {
                        ((BuildDirectoryTreeJob)state!).Start();
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(ex.ToString());
                    }
                }, job);

                return Task.FromResult(job);
            });

        // The id comes from scope storage, not from the job, and clients pass it to get and
        // delete.
        return this.ScopeStorage.Add(treeHolderScope, this.RequestState.Principal);
    }

    public Task<DirectoryTreeNodeDto[]?> Handle(GetDirectoryTreeRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        try
        {
            CrossRequestDataHolder<BuildDirectoryTreeJob> dataHolder =
                ScopeStorage.Get(request.Id, RequestState.Principal).Resolve<CrossRequestDataHolder<BuildDirectoryTreeJob>>();

            DirectoryTreeNodeDto[]? page = dataHolder.Instance.GetNextResult();
            if (page == null) // Means end of pages
            {
                // The finished build's item is deleted here, so clients need not send a delete
                // after the last batch.
                this.DeleteItem(request.Id);
            }

            return Task.FromResult(page);
        }
        catch (CrossRequestScopeNotFoundException)
        {
            // When no scope can be found for this id and principal, the caller gets a not-found
            // error, not an empty result.
            throw new ItemNotFoundException(Strings.ErrorNoSearchFound);
        }
    }

    public Task<Unit> Handle(DeleteDirectoryTreeRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        this.DeleteItem(request.Id);
        return Task.FromResult(Unit.Value);
    }
}
