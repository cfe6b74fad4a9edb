using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.Reports;

/// <summary>
/// Contains extension methods for the <see cref="IListItems"/> interface.
/// </summary>
public static class ListItemsExtensions
{
    /// <summary>
    /// Determines if an array of item identifiers contains some not readable items.
    /// </summary>
    /// <param name="listItems">Items of the <see cref="IListItems"/> interface.</param>
    /// <param name="itemIds">Item identifiers to check for availability.</param>
    /// <param name="hostAppSettings">Hosting application operations settings.</param>
    /// <returns><b>true</b>, if at least one item is not readable; otherwise <b>false</b>.</returns>
    public static bool HasUnreadableItems(this IListItems listItems, int[] itemIds,
        IHostAppOperationsSettings hostAppSettings
    )
    {
        ExceptionHelper.ThrowIfNull(listItems, nameof(listItems));
        ExceptionHelper.ThrowIfNull(itemIds, nameof(itemIds));
        ExceptionHelper.ThrowIfNull(hostAppSettings, nameof(hostAppSettings));

        if (itemIds.Length == 0)
        {
            return false;
        }

        ListItemTypeInfo[] itemTypes = listItems.GetItemTypes(itemIds);
        foreach (ListItemTypeInfo itemType in itemTypes)
        {
            // consider only directory objects, all other item types are treated as readable
            if (itemType.EntityType != ListItemEntityType.DirectoryObject)
            {
                continue;
            }

            // never should happen
            if (itemType.EntitySubtype is not DirectoryObjectEntitySubtype directoryObjectEntitySubtype)
            {
                // likely, never should happen
                return true;
            }

            if (!hostAppSettings.IsObjectTypeReadable(directoryObjectEntitySubtype.ObjectType))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes not readable item identifiers from an item identifiers array.
    /// </summary>
    /// <param name="listItems">Items of the <see cref="IListItems"/> interface.</param>
    /// <param name="itemIds">Item identifiers to check for availability.</param>
    /// <param name="hostAppSettings">Hosting application operations settings.</param>
    /// <returns>The array of item identifiers without not available.</returns>
    public static int[] RemoveUnreadableItemIds(this IListItems listItems, int[] itemIds,
        IHostAppOperationsSettings hostAppSettings
    )
    {
        ExceptionHelper.ThrowIfNull(listItems, nameof(listItems));
        ExceptionHelper.ThrowIfNull(itemIds, nameof(itemIds));
        ExceptionHelper.ThrowIfNull(hostAppSettings, nameof(hostAppSettings));

        if (itemIds.Length == 0)
        {
            return itemIds;
        }

        var readableItemIds = new System.Collections.Generic.List<int>(itemIds.Length);
        IListItemValues[] itemValues = listItems.GetColumnValues(itemIds, new object[] { "objectClass" });
        for (int i = 0; i < itemValues.Length; ++i)
        {
            // the most specific object class is the last one
            object[] objectClasses = itemValues[i].GetColumnValues("objectClass");
            if (objectClasses != null && objectClasses.Length != 0)
            {
                string objectType = objectClasses[objectClasses.Length - 1] as string;
                if (!string.IsNullOrEmpty(objectType) && !hostAppSettings.IsObjectTypeReadable(objectType))
                {
                    continue;
                }
            }

            readableItemIds.Add(itemIds[i]);
        }

        return [.. readableItemIds];
    }
}
