/*
 * Turns a client search request into a stored, user-scoped directory searcher and returns the Guid
 * under which it is kept. The handler asks the cross-request scope factory for a new scope. Inside
 * that scope's callback it resolves the DTO parameter factory, the searcher factory, an optional
 * session manager and the user-search wrapper, so every resolved service comes from that scope.
 * The finished scope is then added to the scope storage together with the caller's principal, and
 * the Guid returned by the storage identifies it afterwards.
 */
using Autofac;
using MediatR;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;

/// <summary>
/// Request for creating directory search of any type
/// </summary>
public class CreateDirectorySearchRequest: IRequest<Guid>
{
    public DirectorySearchScopeDto Scope { get; set; }
    public DirectoryObjectFetchParametersClientData Select { get; set; }
    public string ObjectName { get; set; }
    public int PageSize { get; set; }
    public int SizeLimit { get; set; }
    public SortParamsDto SortBy { get; set; }
    public Guid? SessionId { get; set; }
}

[ServiceRegistration(typeof(IRequestHandler<CreateDirectorySearchRequest, Guid>))]
public class CreateDirectorySearchRequestHandler: CrossRequestHandlerBase, IRequestHandler<CreateDirectorySearchRequest, Guid>
{
    private readonly ICrossRequestScopeFactory scopeFactory;

    public CreateDirectorySearchRequestHandler(HttpRequestState requestState, ICrossRequestScopeStorage scopeStorage, ICrossRequestScopeFactory scopeFactory)
        : base(requestState, scopeStorage) { this.scopeFactory = scopeFactory; }


    public async Task<Guid> Handle(CreateDirectorySearchRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
            throw new ArgumentNullException(nameof(request));

        var userScope = await scopeFactory.CreateCrossRequestScope(RequestState, userSearchScope =>
        {
            var dtoParametersFactory = userSearchScope.Resolve<CreateDirectoryObjectDtoParametersFactory>();

            // A missing scope falls back to a new EverywhereScopeDto, whose criteria, default
            // domain and allowed domains are all left null.
            var scope = request.Scope ?? new EverywhereScopeDto();

            string[] properties = null;
            var thumbnailPhoto = false;
            if (request.Select != null)
            {
                if (request.Select.Properties != null)
                {
                    // The requested properties are copied into a new array; when Select or its
                    // Properties is null, null is handed to the parameter factory instead.
                    properties = [.. request.Select.Properties];
                }

                thumbnailPhoto = request.Select.ThumbnailPhoto;
            }
            var dtoParameters = dtoParametersFactory(properties, thumbnailPhoto);
            var searcherFactory = userSearchScope.Resolve<IDirectorySearcherFactory>();

            IDirectorySearchSession session = null;
            // The session manager is resolved only when a session id is given; otherwise the
            // searcher is created with a null session.
            if (request.SessionId != null)
            {
                var sessionManager = userSearchScope.Resolve<IDirectorySearchSessionManager>();
                session = sessionManager.GetSession(request.SessionId.Value);
            }

            var innerSearcher = searcherFactory.CreateSearcher(scope, dtoParameters, request.ObjectName, session, CreateSearcherOptions.None);
            // Size limit, page size and sort order are copied from the request unchanged after
            // creation, so zero or null values reach the searcher as sent.
            innerSearcher.SizeLimit = request.SizeLimit;
            innerSearcher.PageSize = request.PageSize;
            innerSearcher.SortBy = request.SortBy;

            var userSearcherFactory = userSearchScope.Resolve<Func<IDirectorySearcher, IUserDirectorySearch>>();
            var result = userSearcherFactory(innerSearcher);

            return Task.FromResult(result);
        });

        // The scope is stored against the current principal, and the storage's Guid becomes the
        // handler's result.
        return ScopeStorage.Add(userScope, RequestState.Principal);
    }
}
