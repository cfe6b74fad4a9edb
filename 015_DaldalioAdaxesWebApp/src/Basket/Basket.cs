/*
 * Keeps a basket of directory object GUIDs for each user and web interface, stored as a JSON
 * property among the authenticated user's own properties and mirrored in a per-principal cache.
 * Every read goes through LoadContent. It returns the cached copy only when its modify timestamp
 * equals the stored one; otherwise it searches the directory again to drop GUIDs that are not
 * found or whose type is not readable. Add and Remove work on a copy of the loaded set and write
 * back with a fresh timestamp only when something changed. A fresh load also clears basket
 * properties of web interfaces whose ids are missing from a static id set that is refreshed
 * hourly.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Globalization;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.App.Basket;

/// <summary>
/// Added holds the caller's own keys, not resolved GUIDs, for objects that were newly placed in the
/// basket; SizeLimitExceeded stays null unless Add stopped at the limit.
/// </summary>
public class AddToBasketResult
{
    public IList<DirectoryObjectKey> Added { get; } = new List<DirectoryObjectKey>();

    public AddToBasketResultSizeLimit SizeLimitExceeded { get; set; }
}

public class AddToBasketResultSizeLimit
{
    public int Limit { get; set; }
}

[ServiceRegistration(typeof(IBasket))]
public class Basket(
        AppHttpRequestState requestState,
        IAuthenticatedUserInfoProvider authUserProvider,
        IDirectoryObjectProvider objectProvider,
        IBasketCache cache,
        IHostAppOperationsSettings hostAppSettings) : IBasket
{
    /// <summary>
    /// Upper bound on the number of GUIDs in one basket; Add checks it before each key, so the
    /// stored set never grows past it.
    /// </summary>
    private const int sizeLimit = 1000;
    /// <summary>
    /// The web interface id follows in "D" format; cleanup relies on this prefix to recognise
    /// basket properties among all of the user's own properties.
    /// </summary>
    private const string propertyNamePrefix = "Basket.";
    private static readonly object webInterfaceIdsSyncRoot = new();
    /// <summary>
    /// Static, so one id set is shared by every Basket instance; it is replaced under
    /// webInterfaceIdsSyncRoot.
    /// </summary>
    private static WebInterfaceIdsCache webInterfaceIds;
    /// <summary>
    /// Loaded lazily and reused for the life of this instance, so loads and saves act on the same
    /// property object.
    /// </summary>
    private IUserOwnProperties authUserOwnProps;

    /// <summary>
    /// Passing true skips the cache comparison and always re-checks the stored GUIDs against the
    /// directory.
    /// </summary>
    public int GetCount(bool ignoreCache)
    {
        var content = LoadContent(ignoreCache);
        return content.ObjectIds.Count;
    }

    public IReadOnlyList<Guid> GetObjectGuids()
    {
        var content = LoadContent(false);
        return content.ObjectIds;
    }

    public RemoveFromBasketResult Clear()
    {
        var content = LoadContent(false);

        // Saving null writes an empty property and drops the cache entry; the removed list comes
        // from the content loaded before the save.
        SaveContent(null);

        var result = new RemoveFromBasketResult();
        foreach (var guid in content.ObjectIds)
        {
            result.Removed.Add(new GuidDirectoryObjectKey(guid));
        }

        return result;
    }

    public AddToBasketResult Add(DirectoryObjectKey[] ids)
    {
        if (ids.IsNullOrEmpty())
        {
            return new AddToBasketResult();
        }

        var content = LoadContent(false);

        // Capacity is capped at sizeLimit because the loop below never lets the set grow past it.
        var objectIds = new HashSet<Guid>(Math.Min(content.ObjectIds.Count + ids.Length, sizeLimit));
        objectIds.UnionWith(content.ObjectIds);

        var result = new AddToBasketResult();
        foreach (var key in ids)
        {
            // Example: a basket of 998 with five new keys gains two, the third pass sees 1000,
            // records the limit and ignores the rest. A full basket reports the limit even if
            // every key is already in it.
            if (objectIds.Count >= sizeLimit)
            {
                result.SizeLimitExceeded = new AddToBasketResultSizeLimit { Limit = sizeLimit };
                break;
            }

            // Keys that do not resolve, or that resolve to an unreadable type, are skipped
            // silently; duplicates, whether within ids or already stored, do not appear in Added.
            var guid = GetObjectGuid(key);
            if (guid.HasValue)
            {
                if (objectIds.Add(guid.Value))
                {
                    result.Added.Add(key);
                }
            }
        }

        // Do nothing if no new objects were added
        if (result.Added.Count == 0)
        {
            return result;
        }

        // A new timestamp makes cached copies held elsewhere fail the timestamp check in
        // LoadContent and reload.
        content = new BasketContent(objectIds, GetModifyTimestamp());
        SaveContent(content);

        return result;
    }

    public RemoveFromBasketResult Remove(DirectoryObjectKey[] ids)
    {
        var result = new RemoveFromBasketResult();

        if (ids.IsNullOrEmpty())
        {
            return result;
        }

        var content = LoadContent(false);

        // There are no objects to remove
        if (content.ObjectIds.Count == 0)
        {
            return result;
        }

        // Copy the loaded list, so the cached content is not changed unless the save below
        // happens.
        var objectIds = new HashSet<Guid>(content.ObjectIds);

        foreach (var key in ids)
        {
            var guid = GetObjectGuid(key);
            if (guid.HasValue)
            {
                if (objectIds.Remove(guid.Value))
                {
                    result.Removed.Add(key);
                }
            }
        }

        // Do nothing if no objects were removed
        if (result.Removed.Count == 0)
        {
            return result;
        }

        content = new BasketContent(objectIds, GetModifyTimestamp());
        SaveContent(content);

        return result;
    }

    /// <summary>
    /// A missing property yields an empty basket without consulting the cache. The filtered list is
    /// cached under the stored timestamp but not written back, so later loads reuse it until the
    /// stored timestamp changes.
    /// </summary>
    private BasketContent LoadContent(bool ignoreCache)
    {
        var ownProps = GetAuthUserOwnProperties();

        var dto = ownProps.GetJsonSerializedProperty<BasketContentDto>(GetBasketPropertyName());
        if (dto == null)
        {
            return new BasketContent();
        }

        BasketContent content;
        if (!ignoreCache)
        {
            content = cache.Get(requestState.Principal);
            if (content != null && content.ModifyTimestamp == dto.ModifyTimestamp)
            {
                return content;
            }
        }

        content = new BasketContent(
            FilterNonExistentObjectGuids(dto.ObjectIds),
            dto.ModifyTimestamp);
        cache.Set(content, requestState.Principal);

        // Cleanup runs only on this reload path, not on cache hits, which keeps ordinary calls
        // cheap.
        CleanupBasketsOfUnknownWebInterfaces(ownProps);

        return content;
    }

    /// <summary>
    /// Null or empty content writes a null DTO and removes the cache entry instead of storing an
    /// empty basket.
    /// </summary>
    private void SaveContent(BasketContent content)
    {
        var props = GetAuthUserOwnProperties();

        BasketContentDto dto = null;
        if (content is { ObjectIds.Count: > 0 })
        {
            dto = new BasketContentDto
            {
                ModifyTimestamp = content.ModifyTimestamp,
                ObjectIds = content.ObjectIds.ToArray()
            };
        }
        else
        {
            content = null;
        }

        // Properties are written to the directory before the cache is updated.
        props.SetJsonSerializedProperty(GetBasketPropertyName(), dto);
        props.WriteProperties();

        cache.Set(content, requestState.Principal);
    }

    private IList<Guid> FilterNonExistentObjectGuids(IList<Guid> input)
    {
        if (input.Count == 0)
        {
            return [];
        }

        // Searches all managed domains for the given GUIDs in pages of 500. The result follows the
        // order of the search results, and objects whose type is not readable are dropped.
        var wellKnownObject = objectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.ManagedDomains);
        var search = wellKnownObject.As<ICrossDomainSearch>().FindInAllDomains();
        search.Criteria = Criteria.Create(input, "*");
        search.PageSize = 500;
        var searchResults = search.ExecuteAsSearchResults(["objectGuid", "objectClass"]);

        var result = new List<Guid>(searchResults.Length);
        foreach (var searchResult in searchResults)
        {
            var guid = searchResult.GetObjectGuid();
            if (guid.HasValue && hostAppSettings.IsObjectTypeReadable(searchResult.ObjectType))
            {
                result.Add(guid.Value);
            }
        }

        return result;
    }

    /// <summary>
    /// GUID keys are returned as they are, with no existence or readability check; those checks
    /// happen later when LoadContent filters. Other keys are resolved through the object provider,
    /// and an object that is not found gives null.
    /// </summary>
    private Guid? GetObjectGuid(DirectoryObjectKey id)
    {
        if (id is GuidDirectoryObjectKey guidKey)
        {
            return guidKey.ObjectGuid;
        }

        try
        {
            var obj = objectProvider.GetObject(id);
            return hostAppSettings.IsObjectTypeReadable(obj.Class) ? obj.GetObjectGuid() : null;
        }
        catch (DirectoryObjectNotFoundException)
        {
            return null;
        }
    }

    /// <summary>
    /// Basket operations need a WebInterfaceConfiguration; any other active configuration throws
    /// NotSupportedException.
    /// </summary>
    private string GetBasketPropertyName()
    {
        if (requestState.ActiveConfiguration is not WebInterfaceConfiguration configuration)
        {
            throw new NotSupportedException();
        }

        return propertyNamePrefix + configuration.Id.ToString("D", CultureInfo.InvariantCulture);
    }

    private void CleanupBasketsOfUnknownWebInterfaces(IUserOwnProperties ownProps)
    {
        // Well, it would be nice if we could always do cleanup when the object
        // is saved, but we can't do this in a simple manner due to performance
        // reasons: on a site with a lot of interfaces (say, hundreds) it would
        // make basket operations too heavy.

        try
        {
            var allPropNames = ownProps.GetAllPropertyNames();
            var ids = GetWebInterfaceIds();
            var propsChanged = false;
            foreach (var name in allPropNames)
            {
                if (!name.StartsWith(propertyNamePrefix, StringComparison.Ordinal))
                {
                    continue;
                }

                // A prefixed name whose suffix is not a GUID, or whose id is not a current web
                // interface, is cleared.
                if (!Guid.TryParse(name.AsSpan(propertyNamePrefix.Length), out var id) ||
                    !ids.Contains(id))
                {
                    ownProps.SetProperty(name, (string)null);
                    propsChanged = true;
                }
            }

            if (propsChanged)
            {
                ownProps.WriteProperties();
            }
        }
        catch (Exception)
        {
            // Ignore errors on cleanup. If the data written by us is corrupted,
            // it shouldn't affect the rest of the application.
        }
    }

    /// <summary>
    /// The lock covers only the expiry check and refresh; callers get the shared set and only read
    /// it.
    /// </summary>
    private HashSet<Guid> GetWebInterfaceIds()
    {
        lock (webInterfaceIdsSyncRoot)
        {
            if (webInterfaceIds == null || webInterfaceIds.ExpiresAt < DateTime.Now)
            {
                // Invalidate cache every hour
                webInterfaceIds = new WebInterfaceIdsCache(LoadWebInterfaceIds(),
                    DateTime.Now.AddHours(1));
            }
        }

        return webInterfaceIds.Ids;
    }

    private HashSet<Guid> LoadWebInterfaceIds()
    {
        var container = objectProvider.GetWellKnownObject<IWebInterfaceConfigurationDirectoryContainer>(WellKnownDirectoryObject.WebUIConfigurationContainer);
        // Configurations without an id are skipped.
        var webInterfaces = container.GetWebInterfaceConfigurationsDto(["id"], false);
        var ids = new HashSet<Guid>(webInterfaces.Length);
        foreach (var dto in webInterfaces)
        {
            if (dto.Id.HasValue)
            {
                ids.Add(dto.Id.Value);
            }
        }
        return ids;
    }

    private IUserOwnProperties GetAuthUserOwnProperties()
    {
        if (authUserOwnProps == null)
        {
            var authUser = authUserProvider.GetAuthUser();
            authUserOwnProps = authUser.As<IUserOwnProperties>();
            // The first call reads the properties from the directory; later calls reuse them
            // without reading again.
            authUserOwnProps.ReadProperties();
        }

        return authUserOwnProps;
    }

    /// <summary>
    /// Used only as a change marker that LoadContent compares for equality.
    /// </summary>
    private static long GetModifyTimestamp()
    {
        return DateTime.Now.ToFileTime();
    }

    /// <summary>
    /// Shape serialized as JSON into the user's basket property.
    /// </summary>
    private class BasketContentDto
    {
        public Guid[] ObjectIds { get; set; }
        public long ModifyTimestamp { get; set; }
    }

    private class WebInterfaceIdsCache(HashSet<Guid> ids, DateTime expiresAt)
    {
        public HashSet<Guid> Ids { get; } = ids;
        public DateTime ExpiresAt { get; } = expiresAt;
    }
}
