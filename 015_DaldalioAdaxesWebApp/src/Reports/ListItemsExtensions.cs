using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.ListItems;
using System.Collections.Generic;
using static Daldalio.Adaxes.Web.Core.Common.WellKnownDirectoryObjects;

namespace Daldalio.Adaxes.Web.App.Reports
{
    public static class ListItemsExtensions
    {
        /// <summary>
        /// Returns true at the first directory-object type that is unknown or not readable. Items
        /// that are not directory objects are never counted. An empty id array gives false.
        /// </summary>
        public static bool HasUnreadableItems(this IListItems listItems, int[] itemIds, IHostApplicationRestrictions restrictions)
        {
            ExceptionHelper.ThrowIfNull(listItems, nameof(listItems));
            ExceptionHelper.ThrowIfNull(itemIds, nameof(itemIds));
            ExceptionHelper.ThrowIfNull(restrictions, nameof(restrictions));

            if (itemIds.Length == 0)
            {
                // no items, nothing is unreadable
                return false;
            }

            // The returned infos are grouped by type rather than by item, so the loop checks types
            // and not ids.
            ListItemTypeInfo[] typeInfos = listItems.GetItemTypes(itemIds);

            foreach (ListItemTypeInfo typeInfo in typeInfos)
            {
                if (typeInfo.EntityType == ListItemEntityType.DirectoryObject)
                {
                    // A directory object without a known subtype is treated as unreadable, so the
                    // check fails closed.
                    if (typeInfo.EntitySubtype is not DirectoryObjectEntitySubtype dirEntitySubtype)
                    {
                        // some directory object, but we don't know the type
                        return true;
                    }

                    if (!restrictions.IsObjectTypeReadable(dirEntitySubtype.ObjectType))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the ids in their original order, leaving out only items whose most specific
        /// object class the restrictions mark as unreadable. Items with no objectClass value are
        /// kept. An empty input is returned as the same array.
        /// </summary>
        public static int[] RemoveUnreadableItemIds(this IListItems listItems, int[] itemIds, IHostApplicationRestrictions restrictions)
        {
            ExceptionHelper.ThrowIfNull(listItems, nameof(listItems));
            ExceptionHelper.ThrowIfNull(itemIds, nameof(itemIds));
            ExceptionHelper.ThrowIfNull(restrictions, nameof(restrictions));

            if (itemIds.Length == 0)
            {
                // no items, nothing is unreadable
                return itemIds;
            }

            List<int> filteredItemIds = new List<int>(itemIds.Length);
            // The values are matched to itemIds by index, so the result must hold one entry per id
            // in the same order.
            IListItemValues[] itemValues = listItems.GetColumnValues(itemIds, new[] { WellKnownAttrNames.objectClass });

            for (int i = 0; i < itemValues.Length; i++)
            {
                object[] allObjClassValues = itemValues[i].GetColumnValues(WellKnownAttrNames.objectClass);

                if (allObjClassValues != null && allObjClassValues.Length != 0)
                {
                    // the last value is the most specific object class
                    string objClass = allObjClassValues[allObjClassValues.Length - 1] as string;

                    if (!string.IsNullOrEmpty(objClass) && !restrictions.IsObjectTypeReadable(objClass))
                    {
                        // some object with restricted type - skip it
                        continue;
                    }
                }

                filteredItemIds.Add(itemIds[i]);
            }

            return filteredItemIds.ToArray();
        }
    }
}
