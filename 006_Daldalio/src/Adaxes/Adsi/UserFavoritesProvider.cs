/*
 * Hands out one favorites collection per storage id for a given object, creating each on first
 * request and caching it. The Admc storage id maps to its own attribute; every other id shares the
 * general favorites attribute.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

#nullable disable
namespace Daldalio.Adaxes.Adsi;

internal class UserFavoritesProvider
{
    private readonly IAdmObject parentObject;

    private readonly Dictionary<FavoritesStorageId, IAdmFavorites> favoritesMap = [];

    public UserFavoritesProvider(IAdmObject parentObject)
    {
        this.parentObject = parentObject ?? throw new ArgumentNullException("parentObject");
    }

    public IAdmFavorites GetFavorites(FavoritesStorageId storageId)
    {
        // Repeated requests for the same id return the same instance.
        if (!favoritesMap.TryGetValue(storageId, out var value))
        {
            value = new AdmFavorites(parentObject, GetFavoritesProperty(storageId));
            favoritesMap.Add(storageId, value);
        }
        return value;
    }

    private string GetFavoritesProperty(FavoritesStorageId storageId)
    {
        switch (storageId)
        {
            case FavoritesStorageId.Admc:
                return "adm-AdmcFavoriteObjects";
            default:
                return "adm-FavoriteObjects";
        }
    }
}
