using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership
{
    /// <summary>
    /// Membership lists list item maps.
    /// </summary>
    public class MembershipListItemMaps
    {
        /// <summary>
        /// Both maps start empty and are exposed mutable through the properties, so callers fill
        /// them while the list is built.
        /// </summary>
        private readonly Dictionary<Guid, int> _guids2ItemIds = new Dictionary<Guid, int>();
        private readonly Dictionary<int, MembershipListItemFlags> _itemIds2Flags = new Dictionary<int, MembershipListItemFlags>();

        /// <summary>
        /// Gets the mappings from GUID to item ID for all the items in the list.
        /// </summary>
        public IDictionary<Guid, int> Guids2ItemIds { get { return _guids2ItemIds; } }

        /// <summary>
        /// Gets the mappings from item id to item flags for all the items in the list.
        /// </summary>
        public IDictionary<int, MembershipListItemFlags> ItemIds2Flags { get { return _itemIds2Flags; } }

        /// <summary>
        /// Marks an item as removed.
        /// </summary>
        /// <param name="itemIds">The identifiers of the item to mark as removed.</param>
        public void MarkItemsAsRemoved(int[] itemIds)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }

            foreach (int item in itemIds)
            {
                MembershipListItemFlags flags;
                // Only identifiers already present in the flags map are marked; unknown or
                // duplicate identifiers are skipped silently, and marking twice leaves the flag
                // set once.
                if (_itemIds2Flags.TryGetValue(item, out flags))
                {
                    // The flag is combined with OR so any other flags the item already carries are
                    // kept.
                    flags |= MembershipListItemFlags.IsRemoved;
                    // Writes the updated value back into the map, since the value obtained from
                    // TryGetValue is a separate copy.
                    _itemIds2Flags[item] = flags;
                }
            }
        }
    }
}
