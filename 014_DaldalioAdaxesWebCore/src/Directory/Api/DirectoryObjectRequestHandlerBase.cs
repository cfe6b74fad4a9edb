/*
 * Base for request handlers that load directory objects through a shared context and hide any
 * object whose type the host operation settings mark as unreadable. Handlers fetch objects by key
 * through GetDirectoryObjectAsync, which also turns the provider's not-found error into
 * ItemNotFoundException. BuildCreateDirectoryObjectParameters turns optional client selection data
 * into the parameters that resolvers expect. IsUnboundChild and GetUnboundChildAsync are used
 * together for keys that name an object type under a container rather than an existing object.
 * EnsureOperationIsAllowed stops a request before any directory work when the configured operation
 * is disabled.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    /// <summary>
    /// Provides methods to obtain and perform initial checks on directory objects.
    /// </summary>
    public abstract class DirectoryObjectRequestHandlerBase
    {
        /// <summary>
        /// The object name to be used when real one is not needed. 
        /// </summary>
        protected const string FakeChildName = "BADCODE6-C2FE-4CE5-89C3-EF071F8EF7A6";
        /// <summary>
        /// Never null after construction, so members that use it need no null checks.
        /// </summary>
        private readonly IDirectoryObjectRequestHandlerContext context;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectRequestHandlerBase"/> class.
        /// </summary>
        /// <param name="context">The <see cref="IDirectoryObjectRequestHandlerContext"/> instance.</param>
        protected DirectoryObjectRequestHandlerBase(IDirectoryObjectRequestHandlerContext context)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
        }

        protected IDirectoryObjectRequestHandlerContext Context
        {
            get { return context; }
        }

        protected IHostAppOperationsSettings HostAppOperationsSettings
        {
            get { return context.HostAppOperationsSettings; }
        }

        /// <summary>
        /// Gets a directory object by specified identity.
        /// </summary>
        /// <typeparam name="T">The expected <see cref="IDirectoryObject"/> type.</typeparam>
        /// <param name="objectKey">The directory object identity.</param>
        /// <returns>Requested directory object.</returns>
        protected async Task<T> GetDirectoryObjectAsync<T>(DirectoryObjectKey objectKey)
            where T : IDirectoryObject
        {
            if (objectKey == null)
            {
                throw new ArgumentNullException(nameof(objectKey));
            }

            try
            {
                // Readability is checked only after the object is loaded, because the rule depends
                // on the object's class.
                var directoryObject = await Context.DirectoryObjectProvider.GetObjectAsync<T>(objectKey);
                Context.ThrowIfCanNotBeRead(directoryObject);

                return directoryObject;
            }
            catch (DirectoryObjectNotFoundException e)
            {
                // Wraps the inner exception of the provider error together with a localized "does
                // not exist" message.
                throw new ItemNotFoundException(Context.Resources.GetString("Directory.ErrorObjectDoesNotExist"), e.InnerException);
            }
        }

        /// <summary>
        /// Gets a directory object by specified identity.
        /// </summary>
        /// <param name="objectKey">The directory object identity.</param>
        /// <returns>Requested directory object.</returns>
        protected Task<IDirectoryObject> GetDirectoryObjectAsync(DirectoryObjectKey objectKey)
        {
            if (objectKey == null)
            {
                throw new ArgumentNullException(nameof(objectKey));
            }

            // Delegates with IDirectoryObject as the type, so any loaded object is accepted and
            // the same readability and not-found handling applies.
            return GetDirectoryObjectAsync<IDirectoryObject>(objectKey);
        }

        protected CreateDirectoryObjectDtoParameters BuildCreateDirectoryObjectParameters(DirectoryObjectFetchParametersClientData clientData)
        {
            // When clientData is null, the factory receives null properties and false for the
            // photo.
            string[] selectedProperties = null;
            bool isThumbnailPhotoSelected = false;

            if (clientData != null)
            {
                if (clientData.Properties != null)
                {
                    // Copies the client collection into an array, so later changes to the
                    // collection do not reach the parameters.
                    selectedProperties = clientData.Properties.ToArray();
                }
                isThumbnailPhotoSelected = clientData.ThumbnailPhoto;
            }

            // The factory is a delegate from the context, so the parameter type a handler gets is
            // decided by whoever builds the context.
            var factory = context.CreateDirectoryObjectDtoParamsFactory;
            return factory(selectedProperties, isThumbnailPhotoSelected);
        }

        /// <summary>
        /// Returns true only for a DN key whose leaf has the type adm-AnyChildOfType, compared
        /// case-insensitively. For example, adm-AnyChildOfType=user,OU=Staff gives parent OU=Staff
        /// and object type user. Every other key gives false and null info.
        /// </summary>
        protected static bool IsUnboundChild(DirectoryObjectKey id, out ChildDirectoryObjectInfo childInfo)
        {
            ArgumentNullException.ThrowIfNull(id);

            if (id is not DNDirectoryObjectKey dnId)
            {
                childInfo = null;
                return false;
            }

            var dn = dnId.GetDN();
            if (!StringComparer.OrdinalIgnoreCase.Equals(dn.Leaf.Type, "adm-AnyChildOfType"))
            {
                childInfo = null;
                return false;
            }

            childInfo = new ChildDirectoryObjectInfo(
                parentId: new DNDirectoryObjectKey(dn.Parent),
                objectType: dn.Leaf.Value);

            return true;
        }

        /// <summary>
        /// Call this after IsUnboundChild returns true. The parent container goes through the same
        /// readability check as any other object, and the object returned by CreateHere is then
        /// checked under its own class.
        /// </summary>
        protected async Task<IDirectoryObject> GetUnboundChildAsync(ChildDirectoryObjectInfo childInfo, string childName = null)
        {
            ArgumentNullException.ThrowIfNull(childInfo);

            try
            {
                var container = await GetDirectoryObjectAsync<IDirectoryContainer>(childInfo.ParentId);
                // When the caller gives no name, FakeChildName is used, for requests where only
                // the type matters.
                var result = container.CreateHere(childName ?? FakeChildName, childInfo.ObjectType);
                Context.ThrowIfCanNotBeRead(result);

                return result;
            }
            catch (DirectoryObjectNotFoundException e)
            {
                // Not-found errors from the container lookup are already converted by
                // GetDirectoryObjectAsync, so this catch only handles ones raised by the later
                // steps, and it keeps their own message.
                throw new ItemNotFoundException(e.Message, e.InnerException);
            }
        }

        protected void EnsureOperationIsAllowed(IConfigurationRestrictorOperation operation)
        {
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            // Throws ActionNotAllowedException when the operation's IsAllowed flag is false.
            if (!operation.IsAllowed)
                throw new ActionNotAllowedException();                
        }

        /// <summary>
        /// Immutable pair of the container key and the object type, built by IsUnboundChild.
        /// </summary>
        protected class ChildDirectoryObjectInfo
        {
            public ChildDirectoryObjectInfo(DirectoryObjectKey parentId, string objectType)
            {
                ParentId = parentId;
                ObjectType = objectType;
            }

            public DirectoryObjectKey ParentId { get; }
            public string ObjectType { get; }
        }
    }
}
