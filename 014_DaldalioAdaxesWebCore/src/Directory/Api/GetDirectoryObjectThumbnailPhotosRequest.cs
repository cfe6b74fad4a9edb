using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    /// <summary>
    /// Defines a request to obtain thumbnail photos of DirectoryObjects by a given set of keys.
    /// Returns a sequence of byte[], containing a thumbnail photo for every given key. If a thumbnail photo is null
    /// or an object can't be get, a null value is returned.
    /// </summary>
    public class GetDirectoryObjectThumbnailPhotosRequest : IRequest<byte[][]>
    {
        /// <summary>
        /// Null keys are rejected at construction; an empty array is allowed and yields an empty
        /// result.
        /// </summary>
        public GetDirectoryObjectThumbnailPhotosRequest(DirectoryObjectKey[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }

            Keys = keys;
        }

        public DirectoryObjectKey[] Keys { get; }
    }

    /// <summary>
    /// Provides handling for the <see cref="GetDirectoryObjectThumbnailPhotosRequest"/> request.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetDirectoryObjectThumbnailPhotosRequest, byte[][]>))]
    public class GetDirectoryObjectThumbnailPhotosRequestHandler
        : DirectoryObjectRequestHandlerBase, IRequestHandler<GetDirectoryObjectThumbnailPhotosRequest, byte[][]>
    {
        private readonly IDirectoryObjectKeyResolver directoryObjectKeyResolver;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetDirectoryObjectThumbnailPhotosRequestHandler"/> class.
        /// </summary>
        /// <param name="context">The <see cref="IDirectoryObjectRequestHandlerContext"/> instance.</param>
        /// <param name="directoryObjectKeyResolver"><see cref="IDirectoryObjectKeyResolver"/> implementation to perform actual object resolving.</param>
        public GetDirectoryObjectThumbnailPhotosRequestHandler(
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
        /// Resolves the requested objects, returns the array of thumbnail photos of objects.
        /// </summary>
        /// <param name="request">The <see cref="GetDirectoryObjectThumbnailPhotosRequest"/> instance.</param>
        /// <param name="cancellationToken">Request cancellation token.</param>
        /// <returns>The array of thumbnail photos for requested objects.</returns>
        /// <exception cref="ArgumentNullException">The /<paramref name="request"/> is <c>null</c>.</exception>
        /// <exception cref="ActionHandlingExceptionBase">An error occurred while directory object resolving.</exception>
        public async Task<byte[][]> Handle(GetDirectoryObjectThumbnailPhotosRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Only the thumbnail is requested, and no extra properties are loaded.
            var createObjectParams = BuildCreateDirectoryObjectParameters(new DirectoryObjectFetchParametersClientData
            {
                Properties = null,
                ThumbnailPhoto = true
            });

            // Only live objects are resolved here, with no deleted-object retry.
            var resolvedObjMap = await directoryObjectKeyResolver.ResolveObjectKeysAsync(request.Keys, createObjectParams);

            // One slot per requested key, in request order; a slot stays null when the key is
            // unresolved, the object is not a person or not readable, or it has no photo.
            var result = new byte[request.Keys.Length][];

            for (int i = 0; i < request.Keys.Length; i++)
            {
                var key = request.Keys[i];
                if (resolvedObjMap.TryGetValue(key, out var obj))
                {
                    if (obj is DirectoryPersonDto person && Context.CanObjectBeRead(person))
                    {
                        result[i] = person.ThumbnailPhoto;
                    }
                }
            }

            return result;
        }
    }
}
