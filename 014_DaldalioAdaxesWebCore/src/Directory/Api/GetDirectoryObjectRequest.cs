/*
 * Answers four read requests about one directory object: its DTO, its GUID, its photo bytes and
 * chosen property values. Each handler first loads the object through the base
 * GetDirectoryObjectAsync, which throws ItemNotFoundException for a missing or unreadable object,
 * so nothing is read from a hidden object. The DTO and property requests share GetProperties,
 * which gets values from a property handler and runs them through the client preparer before
 * returning them. The photo handler reads the binary value of the property named in the image
 * settings.
 */
using MediatR;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.PropertyValues;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public class GetDirectoryObjectRequest
        : DirectoryObjectRequestBase, IRequest<DirectoryObjectDto>
    {
        /// <summary>
        /// When null or empty, the DTO carries only its base properties; otherwise these names are
        /// fetched through GetProperties and merged in.
        /// </summary>
        public CommaSeparatedStringCollection Properties { get; set; }

        /// <summary>
        /// Passed into the DTO parameters so ToDtoAsync includes the thumbnail.
        /// </summary>
        public bool ThumbnailPhoto { get; set; }
    }

    /// <summary>
    /// One class serves four MediatR request types, so it is registered once per handler interface.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetDirectoryObjectRequest, DirectoryObjectDto>))]
    [ServiceRegistration(typeof(IRequestHandler<GetObjectGuidRequest, Guid>))]
    [ServiceRegistration(typeof(IRequestHandler<GetPhotoRequest, byte[]>))]
    [ServiceRegistration(typeof(IRequestHandler<GetDirectoryObjectPropertiesRequest, GetPropertyValuesResultDto>))]
    public class GetDirectoryObjectRequestHandler
        : DirectoryObjectRequestHandlerBase,
        IRequestHandler<GetDirectoryObjectRequest, DirectoryObjectDto>,
        IRequestHandler<GetObjectGuidRequest, Guid>,
        IRequestHandler<GetPhotoRequest, byte[]>
        , IRequestHandler<GetDirectoryObjectPropertiesRequest, GetPropertyValuesResultDto>
    {
        private readonly UserImagePropertySettings imagePropertySettings;
        private readonly IDirectoryPropertyValueHandlerFactory propertyHandlerFactory;
        private readonly IDirectoryPropertiesClientPreparer preparer;

        /// <summary>
        /// imagePropertySettings is optional; when it is absent the default settings pick the photo
        /// property.
        /// </summary>
        public GetDirectoryObjectRequestHandler(
            IDirectoryObjectRequestHandlerContext context,
            IDirectoryPropertyValueHandlerFactory propertyHandlerFactory,
            IDirectoryPropertiesClientPreparer preparer,
            UserImagePropertySettings imagePropertySettings = null)
            : base(context)
        {
            this.propertyHandlerFactory = propertyHandlerFactory;
            this.preparer = preparer;
            // Falls back to the default settings, so the photo handler always has a property name
            // to read.
            this.imagePropertySettings = imagePropertySettings ?? UserImagePropertySettings.Default;
        }

        public async Task<DirectoryObjectDto> Handle(GetDirectoryObjectRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var obj = await GetDirectoryObjectAsync(request.DirectoryObject);

            // Only the thumbnail choice is passed on; requested properties are fetched separately
            // below through the property handlers so they get client preparation.
            var createObjectParams = BuildCreateDirectoryObjectParameters(new()
            {
                ThumbnailPhoto = request.ThumbnailPhoto
            });

            // The base DTO is built from the object with only the thumbnail choice applied.
            var result = await obj.ToDtoAsync(createObjectParams);

            if (request.Properties is not null and { Count: > 0 })
            {
                var properties = await GetProperties(obj, request.Properties);

                // Each prepared value is copied into the DTO's property map under its own key.
                foreach (var prop in properties.Values)
                {
                    // Add throws if a requested property key is already in the base DTO
                    // properties.
                    result.Properties.Add(prop.Key, prop.Value);
                }
            }

            return result;
        }

        public async Task<Guid> Handle(GetObjectGuidRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var obj = await GetDirectoryObjectAsync(request.DirectoryObject);

            // Only the GUID is read; no DTO is built and no extra properties are fetched.
            return obj.GetObjectGuid();
        }

        public async Task<byte[]> Handle(GetPhotoRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var obj = await GetDirectoryObjectAsync(request.DirectoryObject);

            // Reads the property named by the settings chosen in the constructor, typed as a
            // binary blob.
            var photo = await obj.GetPropertyValueAsync<BinaryBlobDto>(imagePropertySettings.PropertyName);

            // Returns null when the object has no photo value.
            return photo?.Data;
        }

        public async Task<GetPropertyValuesResultDto> Handle(GetDirectoryObjectPropertiesRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var obj = await GetDirectoryObjectAsync(request.DirectoryObject);

            // The prepared values are returned as they are, without building the object DTO.
            var properties = await GetProperties(obj, request.Properties);

            return properties;
        }

        /// <summary>
        /// An empty or null request returns an empty result without touching the directory. Names
        /// are de-duplicated case-insensitively before fetching, e.g. "mail,Mail" asks for one
        /// property, but the preparer gets the original list.
        /// </summary>
        private async Task<GetPropertyValuesResultDto> GetProperties(
            IDirectoryObject directoryObj,
            CommaSeparatedStringCollection requestedProps)
        {
            if (requestedProps == null || requestedProps.Count == 0)
            {
                // No handler or preparer is called on this path.
                return new GetPropertyValuesResultDto(null);
            }

            var comparer = StringComparer.OrdinalIgnoreCase;
            // The set is what the handler fetches.
            var requestedPropsSet = new HashSet<string>(requestedProps, comparer);

            // The factory is asked for a handler on each call, and this class keeps no handler
            // between requests.
            var getPropsResult = await propertyHandlerFactory
                .Create()
                .GetValuesAsync(directoryObj, requestedPropsSet);

            // The prepare context gets the original list, with its casing and any repeats, not the
            // de-duplicated set.
            var context = DirectoryPropertiesClientPrepareContext.Create(directoryObj, requestedProps);
            // Prepare works on getPropsResult.Values, so whatever it changes there is what the
            // caller receives.
            preparer.Prepare(getPropsResult.Values, context);
            return getPropsResult;
        }
    }
}
