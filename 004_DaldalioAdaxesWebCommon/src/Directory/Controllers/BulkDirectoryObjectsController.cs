/*
 * Exposes POST actions that resolve many directory objects at once: by key with readable-only
 * filtering, by name with a cap on request size, and by key for thumbnail photos. Each action
 * builds fetch parameters from the active configuration of the shared ExecutionContext and hands
 * them to a key or name resolver. For key lookups, objects the caller may not read are replaced
 * with null rather than dropped.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net;
    using System.Threading.Tasks;
    using System.Web.Http;
    using AccessControl.Http;
    using Configuration;
    using Configuration.Restrictors;
    using Core;
    using Resources;
    using Search;
    using Utils.Http;

    /// <summary>
    /// Provides API for small-scale bulk operations on directory objects.
    /// </summary>
    [AdmAuthorize]
    [ConfigurationTypeRestrictFilter(WebUIConfigurationType.WebUIType, WebUIConfigurationType.Configurator)]
    public class BulkDirectoryObjectsController : DirectoryController
    {
        /// <summary>
        /// Requests with up to this many names are accepted; one more is rejected with 400 Bad
        /// Request.
        /// </summary>
        private const int NameResolveLimit = 500;
        private IDirectoryObjectKeyResolver directoryObjectKeyResolver;
        private IDirectoryObjectNameResolver directoryObjectNameResolver;
        private ExecutionContext executionContext;

        public BulkDirectoryObjectsController(
            IAdmObjectProvider admObjectProvider,
            IConfigurationRestrictor configurationRestrictor,
            IDirectoryObjectKeyResolver directoryObjectKeyResolver,
            IDirectoryObjectNameResolver directoryObjectNameResolver,
            ExecutionContext executionContext)
            : base(admObjectProvider, configurationRestrictor)
        {
            // All three dependencies are required; a missing one fails construction rather than
            // the first request.
            if (directoryObjectKeyResolver == null)
            {
                throw new ArgumentNullException("directoryObjectKeyResolver");
            }

            if (directoryObjectNameResolver == null)
            {
                throw new ArgumentNullException("directoryObjectNameResolver");
            }
            
            if (executionContext == null)
            {
                throw new ArgumentNullException("executionContext");
            }

            this.directoryObjectKeyResolver = directoryObjectKeyResolver;
            this.directoryObjectNameResolver = directoryObjectNameResolver;
            this.executionContext = executionContext;
        }

        [HttpPost]
        public async Task<IDictionary<DirectoryObjectKey, DirectoryObject>> GetObjects(GetDirectoryObjectsParameters parameters)
        {
            EnsureThatNotNull(parameters, "parameters");

            // Fetch options come from the request's Select data combined with the active
            // configuration.
            CreateDirectoryObjectParameters createParameters = BuildCreateDirectoryObjectParameters(parameters.Select, executionContext.ActiveConfiguration);

            IDictionary<DirectoryObjectKey, DirectoryObject> objects = await this.directoryObjectKeyResolver.ResolveObjectKeysAsync(parameters.Keys, createParameters);

            // Sanitize results.
            List<DirectoryObjectKey> forbiddenKeys = new List<DirectoryObjectKey>();
            // Null values are left as they are; only non-null objects that fail the readability
            // check are recorded.
            foreach (var kvPair in objects)
            {
                if (kvPair.Value != null && !this.IsDirectoryObjectReadable(kvPair.Value))
                {
                    forbiddenKeys.Add(kvPair.Key);
                }
            }

            // Nulling happens in a second pass so the dictionary is not changed while it is being
            // enumerated; the key stays in the result with a null value.
            foreach (DirectoryObjectKey key in forbiddenKeys)
            {
                objects[key] = null;
            }

            return objects;
        }

        [HttpPost]
        public Task<ResolveDirectoryObjectNameResult[]> GetObjectsByNames(GetDirectoryObjectsByNamesParameters parameters)
        {
            EnsureThatNotNull(parameters, "parameters");

            // A null or empty name list returns an empty array without calling the resolver.
            if (parameters.Names == null || parameters.Names.Length == 0)
            {
                return Task.FromResult<ResolveDirectoryObjectNameResult[]>(new ResolveDirectoryObjectNameResult[0]);
            }

            // With NameResolveLimit at 500, 500 names pass and 501 throw a WebApiException
            // carrying status 400 and the formatted limit.
            if (parameters.Names.Length > NameResolveLimit)
            {
                throw new WebApiException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorNamesToBeResolvedToManyTemplate,
                        NameResolveLimit),
                    HttpStatusCode.BadRequest);
            }

            CreateDirectoryObjectParameters createParameters = BuildCreateDirectoryObjectParameters(parameters.Select, executionContext.ActiveConfiguration);

            // Without a scope in the request, names are searched with an EverywhereSearchScope.
            return directoryObjectNameResolver.ResolveObjectNamesAsync(parameters.Names, parameters.Scope ?? new EverywhereSearchScope(), createParameters);
        }

        /// <summary>
        /// Returns one entry per requested key, in request order, so duplicate keys yield duplicate
        /// entries. An entry stays null when the key did not resolve, the object is not a person,
        /// or the object is not readable.
        /// </summary>
        [HttpPost]
        public async Task<byte[][]> GetThumbnailPhotos(DirectoryObjectKey[] keys, [FromUri] bool highQuality = false)
        {
            EnsureThatNotNull(keys, "keys");

            DirectoryObjectFetchParametersClientData parameters = new DirectoryObjectFetchParametersClientData();
            // The only fetch option set is the thumbnail, in high or low quality as the query
            // string asks.
            parameters.ThumbnailPhoto = (highQuality ? FetchDirectoryObjectThumbnailMode.HighQuality : FetchDirectoryObjectThumbnailMode.LowQuality);

            CreateDirectoryObjectParameters createParameters = BuildCreateDirectoryObjectParameters(parameters, executionContext.ActiveConfiguration);

            // The result has one entry per distinct key, so every position of a duplicated key
            // reads the same entry below.
            IDictionary<DirectoryObjectKey, DirectoryObject> objects = await this.directoryObjectKeyResolver.ResolveObjectKeysAsync(keys, createParameters);

            // Slots default to null, so keys missing from the result need no extra handling.
            byte[][] thumbnails = new byte[keys.Length][];

            for (int i = 0; i < keys.Length; i++)
            {
                DirectoryObjectKey key = keys[i];

                DirectoryObject o;
                if (objects.TryGetValue(key, out o))
                {
                    // Only persons provide a thumbnail photo.
                    DirectoryPerson person = o as DirectoryPerson;
                    if (person != null && this.IsDirectoryObjectReadable(person))
                    {
                        thumbnails[i] = person.ThumbnailPhoto;
                    }
                }
            }

            return thumbnails;
        }
    }
}
