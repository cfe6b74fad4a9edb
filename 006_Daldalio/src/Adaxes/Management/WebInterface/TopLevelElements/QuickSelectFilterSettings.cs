/*
 * Keeps two independent sets of quick filter items, one for the Select mode and one for the Filter
 * mode, each keyed by item id so that at most one item per id is held. XML serialization reaches
 * the dictionaries through the array properties, whose setters clear and rebuild them, while
 * callers change single ids through the Get, Set and Reset methods. ToDto starts from a fixed list
 * of twelve default items, swaps in the stored item wherever one exists for that id, and sorts
 * both arrays. FromDto applies DTO items on top of the current state without clearing it, removing
 * the id whenever QuickSelectFilterItem.FromDto yields null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.Configuration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements;

/// <summary>
/// Represents settings of the fast filters.
/// </summary>
[XmlRoot(ElementName, Namespace = AdaxesXml.NamespaceUri)]
public class QuickSelectFilterSettings : ConfigurationSettingsContainer
{
    /// <summary>
    /// Select-mode items keyed by ItemId; an id with no entry is shown with its default settings by
    /// ToDto.
    /// </summary>
    private Dictionary<QuickSelectQuickFilterItem, QuickSelectFilterItem> selectItems = new();
    private Dictionary<QuickSelectQuickFilterItem, QuickSelectFilterItem> filterItems = new();

    /// <summary>
    /// Items configure filters that will be displayed in the 'Select' mode.
    /// </summary>
    [XmlArray("selectItems", Namespace = AdaxesXml.NamespaceUri)]
    [XmlArrayItem("add", Namespace = AdaxesXml.NamespaceUri)]
    public QuickSelectFilterItem[] SelectItems
    {
        // Returns a new array holding the stored item instances, or null rather than an empty
        // array when no items are stored.
        get => ConvertToArray(selectItems);
        // Replaces the whole Select set with the given array; see ConvertFromArray for how nulls
        // and duplicate ids are handled.
        set => ConvertFromArray(selectItems, value);
    }

    /// <summary>
    /// Items configure filters that will be displayed in the 'Filter' mode.
    /// </summary>
    [XmlArray("filterItems", Namespace = AdaxesXml.NamespaceUri)]
    [XmlArrayItem("add", Namespace = AdaxesXml.NamespaceUri)]
    public QuickSelectFilterItem[] FilterItems
    {
        get => ConvertToArray(filterItems);
        set => ConvertFromArray(filterItems, value);
    }

    /// <summary>
    /// Returns <see cref = "QuickSelectFilterItem">quick select filter item</see>
    /// used in <see cref = "SelectItems">Select mode</see>.
    /// </summary>
    /// <param name="itemIdArg">Id of a quick select filter item.</param>
    public QuickSelectFilterItem GetSelectItem(QuickSelectQuickFilterItem itemIdArg)
    {
        // Yields null when no Select item is stored for the id.
        return GetItem(itemIdArg, selectItems);
    }

    /// <summary>
    /// Sets/Overrides <see cref = "QuickSelectFilterItem">quick select filter item</see>
    /// as <see cref = "SelectItems">Select item</see>.
    /// </summary>
    /// <param name="itemArg">Filter item.</param>
    public void SetSelectItem(QuickSelectFilterItem itemArg)
    {
        if (itemArg == null)
            throw new System.ArgumentNullException(nameof(itemArg));

        // Stores a new instance built from itemArg under its ItemId, replacing any existing entry
        // with that id.
        SetItem(itemArg, selectItems);
    }

    /// <summary>
    /// Resets/Deletes <see cref = "QuickSelectFilterItem">quick select filter item</see> with
    /// specified <paramref name="itemIdArg">Id</paramref> from <see cref = "SelectItems">Select items</see>.
    /// </summary>
    /// <param name="itemIdArg">Id of a quick select filter item.</param>
    public void ResetSelectItem(QuickSelectQuickFilterItem itemIdArg)
    {
        // Removing an id that is not stored does nothing, so resetting twice is harmless.
        selectItems.Remove(itemIdArg);
    }

    /// <summary>
    /// Returns <see cref = "QuickSelectFilterItem">quick select filter item</see> used in
    /// <see cref = "FilterItems">Filter mode</see>.
    /// </summary>
    /// <param name="itemIdArg">Id of a quick select filter item.</param>
    public QuickSelectFilterItem GetFilterItem(QuickSelectQuickFilterItem itemIdArg)
    {
        return GetItem(itemIdArg, filterItems);
    }

    /// <summary>
    /// Sets/Overrides <see cref = "QuickSelectFilterItem">quick select filter item</see>
    /// as <see cref = "FilterItems">Filter item</see>.
    /// </summary>
    /// <param name="itemArg">Filter item.</param>
    public void SetFilterItem(QuickSelectFilterItem itemArg)
    {
        if (itemArg == null)
            throw new System.ArgumentNullException(nameof(itemArg));

        SetItem(itemArg, filterItems);
    }

    /// <summary>
    /// Resets/Deletes <see cref = "QuickSelectFilterItem">quick select filter item</see> with
    /// specified <paramref name="itemIdArg">Id</paramref> from <see cref = "FilterItems">Filter items</see>.
    /// </summary>
    /// <param name="itemIdArg">Id of a quick select filter item.</param>
    public void ResetFilterItem(QuickSelectQuickFilterItem itemIdArg)
    {
        filterItems.Remove(itemIdArg);
    }

    private static QuickSelectFilterItem GetItem(QuickSelectQuickFilterItem itemId,
        Dictionary<QuickSelectQuickFilterItem, QuickSelectFilterItem> items)
    {
        if (items.TryGetValue(itemId, out QuickSelectFilterItem result))
            return result;
        return null;
    }

    /// <summary>
    /// Uses the indexer rather than Add so an existing entry with the same ItemId is overwritten
    /// instead of throwing.
    /// </summary>
    private static void SetItem(QuickSelectFilterItem itemToAdd,
        Dictionary<QuickSelectQuickFilterItem, QuickSelectFilterItem> items)
    {
        items[itemToAdd.ItemId] = new QuickSelectFilterItem(itemToAdd);
    }

    private static QuickSelectFilterItem[] ConvertToArray(
        Dictionary<QuickSelectQuickFilterItem, QuickSelectFilterItem> items)
    {
        // An empty set comes back as null, not as a zero-length array.
        if (items.Count == 0)
            return null;

        QuickSelectFilterItem[] result = new QuickSelectFilterItem[items.Count];
        // Only references are copied, so the returned array holds the very instances kept in the
        // dictionary.
        items.Values.CopyTo(result, 0);
        return result;
    }

    private static void ConvertFromArray(
        Dictionary<QuickSelectQuickFilterItem, QuickSelectFilterItem> items, QuickSelectFilterItem[] arrayValue)
    {
        // Clearing first makes the array a full replacement; a null array leaves the set empty.
        items.Clear();
        if (arrayValue == null)
            return;
        foreach (QuickSelectFilterItem item in arrayValue)
        {
            // Null elements are skipped and the first item of each id wins; for [A with id Type, B
            // with id Type] only A is kept. Unlike SetItem, the given instances are stored
            // directly.
            if (item != null && !items.ContainsKey(item.ItemId))
                items.Add(item.ItemId, item);
        }
    }

    /// <summary>
    /// Creates a DTO (Data Transfer Object) representation of the quick select filter settings.
    /// </summary>
    public QuickSelectFilterSettingsDto ToDto()
    {
        QuickSelectFilterItemDto[] itemsFilter = CreateDefaultItems();
        // Clone is shallow, so both arrays start with the same default DTO objects; the loops
        // below only replace array slots and never change those objects, so filling one array does
        // not affect the other.
        QuickSelectFilterItemDto[] itemsSelect = (QuickSelectFilterItemDto[])itemsFilter.Clone();

        for (int i = 0; i < itemsFilter.Length; i++)
        {
            QuickSelectFilterItemDto itemDto = itemsFilter[i];
            // Ids with no stored Filter item keep their default DTO in this slot.
            QuickSelectFilterItem filterItem = GetFilterItem(itemDto.Id);

            if (filterItem != null)
                itemsFilter[i] = filterItem.ToDto();
        }

        QuickSelectFilterItemComparer comparer = new();
        // Sorting happens after the replacements, so stored items move by their own InMore and
        // Priority values rather than the defaults.
        System.Array.Sort(itemsFilter, comparer);

        for (int i = 0; i < itemsSelect.Length; i++)
        {
            QuickSelectFilterItemDto itemDto = itemsSelect[i];
            QuickSelectFilterItem filterItem = GetSelectItem(itemDto.Id);

            if (filterItem != null)
                itemsSelect[i] = filterItem.ToDto();
        }

        System.Array.Sort(itemsSelect, comparer);

        return new QuickSelectFilterSettingsDto
        {
            SelectItems = itemsSelect,
            FilterItems = itemsFilter
        };
    }

    /// <summary>
    /// Populates this instance from a <see cref="QuickSelectFilterSettingsDto"/>.
    /// </summary>
    public void FromDto(QuickSelectFilterSettingsDto dto)
    {
        // A fresh default list, passed to QuickSelectFilterItem.FromDto for every incoming item.
        QuickSelectFilterItemDto[] defaultItems = CreateDefaultItems();

        if (dto.SelectItems != null)
        {
            foreach (QuickSelectFilterItemDto itemDto in dto.SelectItems)
            {
                // Null entries in the DTO array are ignored rather than treated as resets.
                if (itemDto == null)
                    continue;

                QuickSelectFilterItem item = QuickSelectFilterItem.FromDto(itemDto, defaultItems);

                // A null result removes the stored item, so ToDto falls back to the default entry
                // for that id.
                if (item == null)
                    ResetSelectItem(itemDto.Id);
                else
                    SetSelectItem(item);
            }
        }

        if (dto.FilterItems != null)
        {
            foreach (QuickSelectFilterItemDto itemDto in dto.FilterItems)
            {
                if (itemDto == null)
                    continue;

                QuickSelectFilterItem item = QuickSelectFilterItem.FromDto(itemDto, defaultItems);

                // Ids not mentioned in dto.FilterItems keep whatever item is already stored.
                if (item == null)
                    ResetFilterItem(itemDto.Id);
                else
                    SetFilterItem(item);
            }
        }
    }

    /// <summary>
    /// Builds a new array on every call, so callers can replace its slots freely. Priorities step
    /// by 10 from 10 to 120; the first five items have InMore false and the last seven true.
    /// </summary>
    private static QuickSelectFilterItemDto[] CreateDefaultItems()
    {
        return
        [
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.Type,
                Enabled = true,
                Priority = 10,
                InMore = false
            },
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.Path,
                Enabled = true,
                Priority = 20,
                InMore = false
            },
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.ModifyDate,
                Enabled = true,
                Priority = 30,
                InMore = false
            },
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.IsMembershipUpdateInProgress,
                Enabled = true,
                Priority = 40,
                InMore = false
            },
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.DisabledUsers,
                Enabled = true,
                Priority = 50,
                InMore = false
            },
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.LockoutDetected,
                Enabled = true,
                Priority = 60,
                InMore = true
            },
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.ExpiredUserAccounts,
                Enabled = true,
                Priority = 70,
                InMore = true
            },
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.IsRecentlyCreated,
                Enabled = true,
                Priority = 80,
                InMore = true
            },
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.IsRecentlyDeleted,
                Enabled = true,
                Priority = 90,
                InMore = true
            },
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.IsRecentlyModified,
                Enabled = true,
                Priority = 100,
                InMore = true
            },
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.PasswordMustBeChanged,
                Enabled = true,
                Priority = 110,
                InMore = true
            },
            new QuickSelectFilterItemDto
            {
                Id = QuickSelectQuickFilterItem.LockedUsers,
                Enabled = true,
                Priority = 120,
                InMore = true
            }
        ];
    }

    /// <summary>
    /// Orders DTOs with InMore false ahead of those with InMore true, then by ascending Priority
    /// within each group.
    /// </summary>
    private class QuickSelectFilterItemComparer : Comparer<QuickSelectFilterItemDto>
    {
        public override int Compare(QuickSelectFilterItemDto x, QuickSelectFilterItemDto y)
        {
            // Path (Priority 20, InMore false) sorts before LockoutDetected (Priority 60, InMore
            // true) whatever the priorities, because the InMore groups are compared first.
            if (x.InMore != y.InMore)
                return x.InMore ? 1 : -1;

            // Within one group the sign of the difference decides; Path against ModifyDate gives
            // 20 - 30 = -10, so Path comes first, and equal priorities give 0.
            return x.Priority - y.Priority;
        }
    }

    /// <summary>
    /// Root XML element name.
    /// </summary>
    protected const string ElementName = "quickSelectFilterSettings";
}
