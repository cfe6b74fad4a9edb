/*
 * Removes a stored directory search by its Guid. The request only carries an id fixed at
 * construction, and the handler passes it to the base class's DeleteItem. It then completes
 * synchronously with Unit, so no await is involved.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

using Daldalio.Adaxes.Web.Core.Common.Api;
using System.Security.Principal;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api
{
    /// <summary>
    /// Request for deleting directory object by id
    /// </summary>
    public class DeleteDirectorySearchRequest: IRequest<Unit>
    {
        private readonly Guid id;

        /// <summary>
        /// Init instance with id
        /// </summary>
        /// <param name="id"></param>
        public DeleteDirectorySearchRequest(Guid id)
        {
            // The id is read-only after construction, so a request always deletes the search it
            // was built for.
            this.id = id;
        }

        /// <summary>
        /// Get search identifier to delete
        /// </summary>
        public Guid Id => id;
    }

    [ServiceRegistration(typeof(IRequestHandler<DeleteDirectorySearchRequest, Unit>))]
    public class DeleteDirectorySearchRequestHandler: CrossRequestHandlerBase, IRequestHandler<DeleteDirectorySearchRequest, Unit>
    {
        public DeleteDirectorySearchRequestHandler(HttpRequestState requestState, ICrossRequestScopeStorage scopeStorage):base(requestState, scopeStorage) { }

        public Task<Unit> Handle(DeleteDirectorySearchRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // The id is passed on as is; this handler does no lookup of its own and reports Unit
            // once DeleteItem returns.
            DeleteItem(request.Id);

            return Task.FromResult(Unit.Value);
        }
    }
}
