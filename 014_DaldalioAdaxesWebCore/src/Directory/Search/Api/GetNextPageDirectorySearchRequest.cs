/*
 * Fetches the next page of a search whose state lives in a cross-request lifetime scope, looked up
 * by the request's id and the current principal. The handler pulls up to five pages so that empty
 * ones are skipped. It deletes the stored search when the search ends or fetching throws. A null
 * result means no more pages. An empty array means five empty pages came back in a row while the
 * search stays stored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;

public class GetNextPageDirectorySearchRequest : IRequest<DirectoryObjectDto[]?>
{
    private readonly Guid id;

    public GetNextPageDirectorySearchRequest(Guid id)
    {
        this.id = id;
    }

    public Guid Id => this.id;
}

[ServiceRegistration(typeof(IRequestHandler<GetNextPageDirectorySearchRequest, DirectoryObjectDto[]?>))]
public class GetNextPageDirectorySearchRequestHandler : CrossRequestHandlerBase, IRequestHandler<GetNextPageDirectorySearchRequest, DirectoryObjectDto[]?>
{
    public GetNextPageDirectorySearchRequestHandler(HttpRequestState requestState, ICrossRequestScopeStorage scopeStorage)
        : base(requestState, scopeStorage)
    {
    }

    public async Task<DirectoryObjectDto[]?> Handle(GetNextPageDirectorySearchRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        CrossRequestDataHolder<IUserDirectorySearch> dataHolder;
        try
        {
            // The lookup uses the principal as well as the id; when no scope is found, the caller
            // gets a not-found error instead.
            var lifetimeScope = this.ScopeStorage.Get(request.Id, this.RequestState.Principal);
            dataHolder = lifetimeScope.Resolve<CrossRequestDataHolder<IUserDirectorySearch>>();
        }
        catch (CrossRequestScopeNotFoundException)
        {
            throw new ItemNotFoundException(Strings.ErrorNoSearchFound);
        }

        try
        {
            // Example: if pages one and two are empty and page three has objects, page three is
            // returned. Five empty pages give an empty array without deleting the search.
            const int maxEmptyPages = 5;
            for (int i = 0; i < maxEmptyPages; i++)
            {
                DirectoryObjectDto[] page;
                try
                {
                    page = await dataHolder.Instance.GetNextPageAsync();
                }
                catch (Exception)
                {
                    // Any failure while fetching deletes the stored search before the exception is
                    // rethrown unchanged.
                    this.DeleteItem(request.Id);
                    throw;
                }

                if (page == null)
                {
                    this.DeleteItem(request.Id);
                    return null;
                }
                if (page.Length > 0)
                {
                    return page;
                }
            }
            return Array.Empty<DirectoryObjectDto>();

        }
        catch (SizeLimitExceededException)
        {
            // A size-limit failure ends paging for the caller with null, just as the normal end of
            // results does.
            return null;
        }
        catch (ServiceUnavailableException)
        {
            // The scope or its data are already disposed.
            // This could be the case after a service restart.

            throw new ItemNotFoundException(Strings.ErrorNoSearchFound);
        }
    }
}
