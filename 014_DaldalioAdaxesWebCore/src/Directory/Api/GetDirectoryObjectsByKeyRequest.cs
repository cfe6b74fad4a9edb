using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    /// <summary>
    /// Represents a request to resolve the directory objects by the directory object identity.
    /// </summary>
    public class GetDirectoryObjectsByKeyRequest : IRequest<DirectoryObjectDto[]>
    {
        [Required]
        public DirectoryObjectKey[] Keys { get; set; }

        public DirectoryObjectFetchParametersClientData Select { get; set; }
    }

    /// <summary>
    /// Provides handling for the <see cref="GetDirectoryObjectsByKeyRequest"/> request.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetDirectoryObjectsByKeyRequest, DirectoryObjectDto[]>))]
    public class GetDirectoryObjectsByKeyRequestHandler
        : DirectoryObjectRequestHandlerBase, IRequestHandler<GetDirectoryObjectsByKeyRequest, DirectoryObjectDto[]>
    {
        private readonly IDirectoryObjectKeyResolver directoryObjectKeyResolver;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetDirectoryObjectsByKeyRequestHandler"/> class.
        /// </summary>
        /// <param name="context">The <see cref="IDirectoryObjectRequestHandlerContext"/> instance.</param>
        /// <param name="directoryObjectKeyResolver"><see cref="IDirectoryObjectKeyResolver"/> implementation to perform actual object resolving.</param>
        public GetDirectoryObjectsByKeyRequestHandler(
            IDirectoryObjectRequestHandlerContext context,
            IDirectoryObjectKeyResolver directoryObjectKeyResolver)
            : base(context)
        {
            if (directoryObjectKeyResolver == null)
            {
                throw new ArgumentNullException(nameof(directoryObjectKeyResolver));
            }

            this.directoryObjectKeyResolver = directoryObjectKeyResolver;
        }

        /// <summary>
        /// Resolves the requested objects.
        /// </summary>
        /// <param name="request">The <see cref="GetDirectoryObjectsByKeyRequest"/> instance.</param>
        /// <param name="cancellationToken">Request cancellation token.</param>
        /// <returns>The array of the <see cref="DirectoryObjectDto"/> with requested objects.</returns>
        /// <exception cref="ArgumentNullException">The /<paramref name="request"/> is <c>null</c>.</exception>
        /// <exception cref="ActionHandlingExceptionBase">An error occurred while directory object resolving.</exception>
        public async Task<DirectoryObjectDto[]> Handle(GetDirectoryObjectsByKeyRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var createObjectParams = BuildCreateDirectoryObjectParameters(request.Select);
            // The first pass binds live objects only; keys it could not resolve come back with
            // null values.
            var resolvedObjectMap = await directoryObjectKeyResolver.ResolveObjectKeysAsync(request.Keys, createObjectParams);

            // Despite the name, these are the keys still unresolved after the first pass.
            var resolvedObjectKeys = resolvedObjectMap
                .Where(x => x.Value == null)
                .Select(x => x.Key)
                .ToArray();

            if (resolvedObjectKeys.Length > 0)
            {
                // The second pass resolves all keys again with deleted objects allowed, but only
                // fills gaps, so a live match always wins over a deleted one.
                var resolvedDeletedObjectMap = await directoryObjectKeyResolver.ResolveObjectKeysAsync(request.Keys, createObjectParams, searchTombstone: true);
                foreach (var resolvedDeletedObject in resolvedDeletedObjectMap)
                {
                    if (resolvedDeletedObject.Value != null
                        && (!resolvedObjectMap.TryGetValue(resolvedDeletedObject.Key, out var existingObject) || existingObject == null))
                    {
                        resolvedObjectMap[resolvedDeletedObject.Key] = resolvedDeletedObject.Value;
                    }
                }
            }

            // Hidden entries are collected first and nulled afterwards, because changing the
            // dictionary while enumerating it would throw.
            var keysToRemove = new List<DirectoryObjectKey>();

            foreach (var (resKey, resObj) in resolvedObjectMap)
            {
                if (resObj != null && !Context.CanObjectBeRead(resObj))
                {
                    keysToRemove.Add(resKey);
                }
            }

            foreach (var key in keysToRemove)
            {
                resolvedObjectMap[key] = null;
            }
            
            // The output follows the request order and length; unresolved, unreadable or duplicate
            // keys each map to their own slot, null where there is nothing.
            var result = new DirectoryObjectDto[request.Keys.Length];
            for (int i = 0; i < request.Keys.Length; i++)
            {
                var key = request.Keys[i];
                resolvedObjectMap.TryGetValue(key, out var obj);
                result[i] = obj;
            }
            
            return result;
        }
    }
}
