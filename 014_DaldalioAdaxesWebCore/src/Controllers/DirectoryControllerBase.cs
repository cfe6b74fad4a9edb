using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Controllers
{
    /// <summary>
    /// Base controller class for directory operation-based controllers.
    /// </summary>
    public abstract class DirectoryControllerBase : ControllerBase
    {
        /// <summary>
        /// Fixed name used only for the unbound child created in TryToCreateUnboundChild, so
        /// callers can recognize that placeholder.
        /// </summary>
        internal const string FakeChildName = "BADCODE6-C2FE-4CE5-89C3-EF071F8EF7A6";

        private readonly IDirectoryObjectProvider directoryObjectProvider;
        private readonly IHostAppOperationsSettings hostAppSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryControllerBase"/> class
        /// that uses a specified directory object provider and set of host application settings.
        /// </summary>
        /// <param name="directoryObjectProvider">
        /// Directory object provider.
        /// </param>
        /// <param name="hostAppSettings">
        /// Host application settings.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Either <paramref name="directoryObjectProvider"/> or <paramref name="hostAppSettings"/> is <c>null</c>.
        /// </exception>
        protected DirectoryControllerBase(IDirectoryObjectProvider directoryObjectProvider, IHostAppOperationsSettings hostAppSettings)
        {
            // Both dependencies are required; a null fails construction rather than a later
            // request.
            this.directoryObjectProvider = directoryObjectProvider ?? throw new ArgumentNullException(nameof(directoryObjectProvider));
            this.hostAppSettings = hostAppSettings ?? throw new ArgumentNullException(nameof(hostAppSettings));
        }

        /// <summary>
        /// Gets the directory object provider for this session.
        /// </summary>
        protected IDirectoryObjectProvider DirectoryObjectProvider => directoryObjectProvider;

        /// <summary>
        /// Gets the host application operations settings for this controller.
        /// </summary>
        protected IHostAppOperationsSettings HostAppOperationsSettings => hostAppSettings;

        /// <summary>
        /// Gets the <see cref="DirectoryObjectDto"/> object that represents the directory object identified by the specified key.
        /// </summary>
        /// <param name="key">Key of the object to get.</param>
        /// <param name="fetchParametersData">
        /// Information about additional parameters controlling set of data in the result object.
        /// If <c>null</c>, the result will have default set of data.
        /// </param>
        /// <param name="createParamsFactory">Factory for creating default parameters. Must not be <c>null</c>.</param>
        /// <returns>A <see cref="DirectoryObjectDto"/> object that represents found directory object.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="key"/> or <paramref name="createParamsFactory"/> is <c>null</c>.</exception>
        protected async Task<DirectoryObjectDto> GetObject(
            DirectoryObjectKey key,
            DirectoryObjectFetchParametersClientData fetchParametersData,
            CreateDirectoryObjectDtoParametersFactory createParamsFactory)
        {
            // Argument checks come first so no directory lookup is made for an invalid call.
            if (key is null)
                throw new ArgumentNullException(nameof(key));

            if (createParamsFactory is null)
                throw new ArgumentNullException(nameof(createParamsFactory));

            // Parameters are built before the lookup, so a bad factory fails without a round trip
            // to the directory.
            var createObjectParams = BuildCreateDirectoryObjectParameters(createParamsFactory, fetchParametersData);
            // Throws ItemNotFoundException when the object is missing or its type is not readable
            // here.
            var directoryObject = await GetDirectoryObjectAsync(key);
            return await directoryObject.ToDtoAsync(createObjectParams);
        }

        /// <summary>
        /// Creates <see cref="CreateDirectoryObjectDtoParameters"/> object using given parameters.
        /// </summary>
        /// <param name="factory">
        /// Factory to use for building parameters if they are not provided by client.
        /// </param>
        /// <param name="clientData">
        /// Parameters provided by client via 'Options' property.
        /// Can be <c>null</c>, if there are no parameters.
        /// </param>
        /// <returns>A <see cref="CreateDirectoryObjectDtoParameters"/> object.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="factory"/> is <c>null</c>.</exception>
        protected static CreateDirectoryObjectDtoParameters BuildCreateDirectoryObjectParameters(
            CreateDirectoryObjectDtoParametersFactory factory,
            DirectoryObjectFetchParametersClientData? clientData)
        {
            if (factory is null)
                throw new ArgumentNullException(nameof(factory));

            // Null properties and false thumbnail are what the factory gets when the client sends
            // no options.
            string[]? properties = null;
            bool thumbnailPhoto = false;

            if (clientData != null)
            {
                // The client list is copied to an array, so later changes to the client data do
                // not affect the parameters.
                if (clientData.Properties != null)
                    properties = clientData.Properties.ToArray();

                thumbnailPhoto = clientData.ThumbnailPhoto;
            }

            return factory(properties, thumbnailPhoto);
        }

        /// <summary>
        /// Gets the <see cref="IDirectoryObject"/> object for the specified directory object.
        /// </summary>
        /// <param name="key">Key of the object to get.</param>
        /// <exception cref="ItemNotFoundException">If directory object cannot be found.</exception>
        /// <returns>The <see cref="IDirectoryObject"/> object for the specified directory object.</returns>
        protected async Task<IDirectoryObject> GetDirectoryObjectAsync(DirectoryObjectKey key)
        {
            // Throwing variant: a missing or unreadable object becomes ItemNotFoundException.
            return await GetDirectoryObjectAsync(key, false);
        }

        /// <summary>
        /// Gets the <see cref="IDirectoryObject"/> object for the specified directory object.
        /// </summary>
        /// <param name="key">Key of the object to get.</param>
        /// <param name="doNotThrowException">Issue no exception if the directory object cannot be found.</param>
        /// <exception cref="ItemNotFoundException">
        /// If directory object cannot be found and <paramref name="doNotThrowException"/> is <c>false</c>.
        /// </exception>
        /// <returns>The <see cref="IDirectoryObject"/> object for the specified directory object.</returns>
        protected async Task<IDirectoryObject> GetDirectoryObjectAsync(DirectoryObjectKey key, bool doNotThrowException)
        {
            // A disallowed type throws DirectoryObjectNotFoundException, so it lands in the catch
            // below and looks the same as a missing object.
            try
            {
                var admTop = await directoryObjectProvider.GetObjectAsync(key);
                // With doNotThrowException set, a disallowed type yields null instead of the
                // object.
                if (!EnsureObjectTypeIsAllowed(admTop, doNotThrowException))
                    return null;

                return admTop;
            }
            catch (DirectoryObjectNotFoundException ex)
            {
                if (doNotThrowException)
                    return null;

                // Only the message is kept; the original exception and its stack trace are
                // dropped.
                throw new ItemNotFoundException(ex.Message);
            }
        }

        /// <summary>
        /// Tries to create an unbound child for the specified container.
        /// </summary>
        /// <param name="targetContainerKey">Key of the target container.</param>
        /// <param name="objectType">Type of the child to create (can be <c>null</c>).</param>
        /// <returns>An unbound child in the specified container.</returns>
        protected async Task<IDirectoryObject> TryToCreateUnboundChild(DirectoryObjectKey targetContainerKey, string? objectType)
        {
            // The container is fetched without the type check that GetDirectoryObjectAsync
            // applies.
            var fakeContainer = await DirectoryObjectProvider.GetObjectAsync(targetContainerKey);
            // Throws if the object at the key is not a container; the child gets the fixed
            // placeholder name.
            var result = fakeContainer.As<IDirectoryContainer>()
                .CreateHere(FakeChildName, objectType);
            return result;
        }

        private bool EnsureObjectTypeIsAllowed(IDirectoryObject admTop, bool doNotThrowException)
        {
            // Readability is decided by object class alone, through the host application settings.
            if (!hostAppSettings.IsObjectTypeReadable(admTop.Class))
            {
                // Containers under the hidden user objects root are let through even if their type
                // is not readable.
                if (string.Equals(admTop.Class, "container", StringComparison.OrdinalIgnoreCase))
                {
                    // Distinguished names are compared by hierarchy, so any depth below the hidden
                    // root qualifies.
                    var dn = new DN(admTop.GetObjectDN());
                    var hiddenObjectsDN = new DN(directoryObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.HiddenUserObjectsRootContainer));
                    if (dn.IsDescendantOf(hiddenObjectsDN))
                    {
                        // Это скрытые объекты
                        return true;
                    }
                }

                if (doNotThrowException)
                    return false;

                // Thrown rather than returned so the caller maps it exactly like a missing object.
                throw new DirectoryObjectNotFoundException();
            }

            return true;
        }

        /// <summary>
        /// Gets a value that indicates whether the specified directory object can be viewed by the current host application.
        /// </summary>
        /// <param name="directoryObject">The directory object to check.</param>
        /// <returns>
        /// <c>true</c> if the specified directory object can be viewed (read) in the current host application;
        /// otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="directoryObject"/> is <c>null</c>.</exception>
        protected bool IsDirectoryObjectReadable(DirectoryObjectDto directoryObject)
        {
            if (directoryObject is null)
                throw new ArgumentNullException(nameof(directoryObject));

            if (hostAppSettings.IsObjectTypeReadable(directoryObject.ObjectType))
            {
                return true;
            }

            // For the DTO form the container exception rests on the directory type being Active,
            // not on the hidden root.
            return StringComparer.OrdinalIgnoreCase
                       .Equals(directoryObject.ObjectType, "container")
                && directoryObject.DirectoryType == DirectoryType.OnPremise;
        }

        protected static void EnsureThatNotNull(object? value, string name)
        {
            // Reuses the standard ArgumentNullException message but reports it to the client as
            // 400.
            if (value == null)
                throw new WebApiException(new ArgumentNullException(name).Message, HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// Выполняет поиск с помощью указанного поисковика.
        /// </summary>
        /// <param name="directorySearcher">Объект поисковика.</param>
        /// <param name="sizeLimit">Количество найденных элементов, которых будет возвращено. Если не больше нуля, используется постраничный поиск.</param>
        protected static async Task<DirectoryObjectDto[]> ExecuteDirectorySearcher(
            IDirectorySearcher directorySearcher, int sizeLimit)
        {
            if (directorySearcher is null)
                throw new ArgumentNullException(nameof(directorySearcher));

            // A positive limit caps results; zero or negative switches to paged search that
            // fetches everything.
            if (sizeLimit > 0)
            {
                // If size limit has been specified, then there are no more objects to receive, otherwise use paged search
                directorySearcher.SizeLimit = sizeLimit;
            }
            else
            {
                // Use page size menaging for performance improvment when collecting many items
                directorySearcher.PageSize = 500;
            }

            using IDirectorySearchResultIterator directorySearchResults = directorySearcher.Execute();
            // Only up to 'sizeLimit' objects. Anyway, enumeration ends after sizeLimit items collected.
            var result = await directorySearchResults.GetAllAsync();
            // Gathers every result into one array, so an unlimited search holds all matches in
            // memory.
            return result;
        }
    }
}
