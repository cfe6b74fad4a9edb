/*
 * Runs directory searches for two request shapes. The legacy shape is converted into the current
 * one and sent down the same path. Handle builds a search scope from the request and fetch
 * parameters from its Select data. It then gets a searcher from the factory, collects all results,
 * and reports a missing base object as ItemNotFoundException. The legacy Handle turns its filter
 * text into a TOTP scope, a lockout criteria or an advanced filter criteria before delegating.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Models.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Div = Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.App.Directory.Api;

/// <summary>
/// The class is registered under both request interfaces, so one handler type serves the current
/// and the legacy requests.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<SearchDirectoryObjectsRequest, IList<Div.DirectoryObjectDto>>))]
[ServiceRegistration(typeof(IRequestHandler<SearchDirectoryObjectsLegacyRequest, IList<Div.DirectoryObjectDto>>))]
public class SearchDirectoryObjectsRequestHandler
    : DirectoryObjectRequestHandlerBase
    , IRequestHandler<SearchDirectoryObjectsRequest, IList<Div.DirectoryObjectDto>>
    , IRequestHandler<SearchDirectoryObjectsLegacyRequest, IList<Div.DirectoryObjectDto>>
{
    private readonly IDirectorySearcherFactory searcherFactory;

    public SearchDirectoryObjectsRequestHandler(
        IDirectoryObjectRequestHandlerContext context,
        IDirectorySearcherFactory searcherFactory
    ) : base(context)
    {
        this.searcherFactory = searcherFactory;
    }

    public async Task<IList<Div.DirectoryObjectDto>> Handle(
        SearchDirectoryObjectsRequest request,
        CancellationToken cancellationToken
    )
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        DirectorySearchScopeDto scope = CreateSearchScope(request);
        CreateDirectoryObjectDtoParameters createDirectoryObjectParameters = BuildCreateDirectoryObjectParameters(request.Select);

        // The await sits inside the try, so a not-found error from creating the searcher or from
        // reading its results is mapped alike. An example is a BaseObject that no longer exists.
        try {
            IDirectorySearcher searcher = searcherFactory.CreateSearcher(scope, createDirectoryObjectParameters);
            return await ExecuteDirectorySearcher(searcher, request.SizeLimit);
        } catch (DirectoryObjectNotFoundException doe) {
            throw new ItemNotFoundException(doe.Message);
        }
    }

    public Task<IList<Div.DirectoryObjectDto>> Handle(
        SearchDirectoryObjectsLegacyRequest request,
        CancellationToken cancellationToken
    )
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        SearchDirectoryObjectsRequest converted = new SearchDirectoryObjectsRequest {
            BaseObject = request.BaseObject,
            OneLevel = request.OneLevel,
            SizeLimit = request.SizeLimit,
        };

        // Select is set only when properties or a thumbnail were asked for; otherwise it stays
        // null.
        if (request.Properties != null || request.ThumbnailPhoto) {
            converted.Select = new DirectoryObjectFetchParametersClientData {
                Properties = request.Properties,
                ThumbnailPhoto = request.ThumbnailPhoto,
            };
        }

        if (!string.IsNullOrEmpty(request.Filter)) {
            // The two special filter names match without regard to case, so "lockedoutaccounts"
            // also picks the lockout criteria. Any other non-empty text is parsed as an advanced
            // filter.
            if (request.Filter.Equals(LegacyWkFilters.TotpEnrolledAccounts, StringComparison.OrdinalIgnoreCase)) {
                converted.Scope = SearchDirectoryObjectsRequestScope.TotpEnrolledAccounts;
            } else if (request.Filter.Equals(LegacyWkFilters.LockedOutAccounts, StringComparison.OrdinalIgnoreCase)) {
                converted.Criteria = global::Daldalio.Adaxes.Directory.Criteria.Criteria.Create("adm-SearchAttrLockout", true, "user").ToDto();
            } else {
                converted.Criteria = global::Daldalio.Adaxes.Directory.Criteria.Criteria.CreateAdvanced(request.Filter).ToDto();
            }
        }

        // The task for the converted request is returned directly, so this overload does no
        // awaiting of its own.
        return Handle(converted, cancellationToken);
    }

    private static async Task<Div.DirectoryObjectDto[]> ExecuteDirectorySearcher(
        IDirectorySearcher directorySearcher,
        int sizeLimit
    )
    {
        if (directorySearcher == null) {
            throw new ArgumentNullException(nameof(directorySearcher));
        }

        // A positive limit caps the number of results. Zero or a negative value sets no cap, and
        // results are fetched in pages of 500 instead.
        if (sizeLimit > 0) {
            directorySearcher.SizeLimit = sizeLimit;
        } else {
            directorySearcher.PageSize = 500;
        }

        using IDirectorySearchResultIterator iterator = directorySearcher.Execute();
        // The iterator is disposed only after GetAllAsync has gathered every result into the
        // returned array.
        return await iterator.GetAllAsync();
    }

    private static CriteriaAwareScopeDto CreateSearchScope(SearchDirectoryObjectsRequest request)
    {
        CriteriaAwareScopeDto scope;
        // Without a base object the search covers everywhere. With one, OneLevel chooses direct
        // children over all descendants.
        if (request.BaseObject == null) {
            scope = new EverywhereScopeDto {
                Criteria = request.Criteria,
            };
        } else {
            scope = new ChildObjectsScopeDto {
                BaseObject = request.BaseObject,
                Depth = request.OneLevel ? ChildObjectsScopeDepth.OneLevel : ChildObjectsScopeDepth.Descendants,
                Criteria = request.Criteria,
            };
        }

        // The TOTP scope adds an enrolled post filter. Existing criteria keep their conditions,
        // but any earlier post filter is overwritten, and because scope.Criteria is
        // request.Criteria, the request object changes too. With no criteria, the search is
        // limited to user objects.
        if (request.Scope == SearchDirectoryObjectsRequestScope.TotpEnrolledAccounts) {
            if (scope.Criteria != null) {
                scope.Criteria.PostFilter = new TotpEnrolledCriteriaPostFilterDto {
                    Enrolled = true,
                };
            } else {
                scope.Criteria = new CriteriaDto {
                    ObjectTypes = [
                        new ObjectTypeCriteriaDto {
                            Type = "user",
                        },
                    ],
                    PostFilter = new TotpEnrolledCriteriaPostFilterDto {
                        Enrolled = true,
                    },
                };
            }
        }

        return scope;
    }

    /// <summary>
    /// These are the legacy Filter values that map to special searches instead of being parsed as
    /// filter text.
    /// </summary>
    private static class LegacyWkFilters
    {
        public const string TotpEnrolledAccounts = "TotpEnrolledAccounts";
        public const string LockedOutAccounts = "LockedOutAccounts";
    }
}
