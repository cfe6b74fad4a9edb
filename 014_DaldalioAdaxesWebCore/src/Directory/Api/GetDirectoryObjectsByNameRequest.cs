/*
 * Resolves names to directory objects within a search scope, for at most 500 names per request.
 * The request is a read-only carrier of the names, scope and selection data. The handler checks
 * the count, resolves all names in one resolver call and then clears the object from any result
 * whose type the host settings do not allow reading, keeping the name in that slot.
 */
using MediatR;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public class GetDirectoryObjectsByNameRequest : IRequest<ResolveDirectoryObjectNameResult[]>
    {
        private readonly string[] names;
        private readonly DirectorySearchScopeDto scope;
        private readonly DirectoryObjectFetchParametersClientData select;

        public GetDirectoryObjectsByNameRequest(string[] names, DirectorySearchScopeDto scope, DirectoryObjectFetchParametersClientData select)
        {
            this.names = names;
            this.scope = scope;
            this.select = select;
        }

        public string[] Names { get { return names; } }

        public DirectorySearchScopeDto Scope { get { return scope; } }

        public DirectoryObjectFetchParametersClientData Select { get { return select; } }
    }

    [ServiceRegistration(typeof(IRequestHandler<GetDirectoryObjectsByNameRequest, ResolveDirectoryObjectNameResult[]>))]
    public class GetDirectoryObjectsByNameRequestHandler
        : DirectoryObjectRequestHandlerBase,
        IRequestHandler<GetDirectoryObjectsByNameRequest, ResolveDirectoryObjectNameResult[]>
    {
        /// <summary>
        /// Upper bound on names per request: 500 are accepted and 501 are rejected.
        /// </summary>
        private const int nameResolveLimit = 500;
        private readonly IDirectoryObjectNameResolver directoryObjectNameResolver;

        public GetDirectoryObjectsByNameRequestHandler(
            IDirectoryObjectRequestHandlerContext context,
            IDirectoryObjectNameResolver directoryObjectNameResolver)
            : base(context)
        {
            this.directoryObjectNameResolver = directoryObjectNameResolver;
        }

        public async Task<ResolveDirectoryObjectNameResult[]> Handle(GetDirectoryObjectsByNameRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // A null or empty name list returns an empty array without calling the resolver.
            if (request.Names == null || request.Names.Length == 0)
            {
                return Array.Empty<ResolveDirectoryObjectNameResult>();
            }

            if (request.Names.Length > nameResolveLimit)
            {
                // The message template gets the limit value, formatted with the current culture.
                throw new InvalidRequestException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorNamesToBeResolvedToManyTemplate, nameResolveLimit));
            }

            var createObjectParams = BuildCreateDirectoryObjectParameters(request.Select);
            // A missing scope defaults to searching everywhere.
            var result = await directoryObjectNameResolver.ResolveObjectNamesAsync(request.Names, request.Scope ?? new EverywhereScopeDto(), createObjectParams);

            for (int i = 0; i < result.Length; i++)
            {
                var item = result[i];
                if (item.DirectoryObject != null && !Context.CanObjectBeRead(item.DirectoryObject))
                {
                    // Uses request.Names[i], so it depends on the resolver returning one result
                    // per name in request order. An unreadable object appears to the caller as an
                    // unresolved name.
                    result[i] = new ResolveDirectoryObjectNameResult(request.Names[i], null);
                }
            }

            return result;
        }
    }
}
