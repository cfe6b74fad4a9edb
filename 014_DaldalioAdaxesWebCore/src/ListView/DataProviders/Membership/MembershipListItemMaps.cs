using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership
{
    /// <summary>
    /// Maps between list items stored by a membership data provider and
    /// an IFetchMembershipListItemTask instance that populates them.
    /// </summary>
    public class MembershipListItemMaps
    {
        /// <summary>
        /// Each GUID maps to exactly one item ID, and each item ID to its flags. Both dictionaries
        /// are filled together by the fetchers while holding a lock on this instance.
        /// </summary>
        private readonly Dictionary<Guid, int> guids2ItemIds = new Dictionary<Guid, int>();
        private readonly Dictionary<int, MembershipListItemFlags> itemIds2Flags = new Dictionary<int, MembershipListItemFlags>();

        /// <summary>
        /// Maps between list item GUIDs and IDs.
        /// </summary>
        public IDictionary<Guid, int> Guids2ItemIds
        {
            get => this.guids2ItemIds;
        }

        /// <summary>
        /// Maps between list item IDs and flags.
        /// </summary>
        public IDictionary<int, MembershipListItemFlags> ItemIds2Flags
        {
            get => this.itemIds2Flags;
        }

        /// <summary>
        /// Adds <see cref="MembershipListItemFlags.IsRemoved"/> flag to the specified items.
        /// </summary>
        public void MarkItemsAsRemoved(int[] itemIds)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException(nameof(itemIds));
            }

            // update item flags
            for (int i = 0; i < itemIds.Length; i++)
            {
                int itemId = itemIds[i];
                if (this.itemIds2Flags.TryGetValue(itemId, out var itemFlags))
                {
                    itemFlags |= MembershipListItemFlags.IsRemoved;
                    this.itemIds2Flags[itemId] = itemFlags;
                }
            }
        }
    }
}
