/*
 * Holds a list view's item filters plus its column filters and their operator, built from the
 * request DTO by FromDto. Value equality and hashing let two filter sets be compared: item filters
 * are matched in order, and column filters as an unordered set, with the operator counting only
 * when column filters exist. IsMoreSpecificFilter decides whether one filter set narrows another.
 * InitColumnAdapters attaches a column adapter to each column filter by its column name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Core.ListView.Dto;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.ListView.Filter;

public sealed class ListViewFilterParams
{
    public ListViewFilterParams(ListViewItemFilter[] itemFilters,
        ListViewColumnFilterOperator columnFiltersOperator, ListViewColumnFilter[] columnFilters)
    {
        // Null arrays become empty, so other members can read Length and iterate without null
        // checks.
        ItemFilters = itemFilters ?? Array.Empty<ListViewItemFilter>();
        ColumnFiltersOperator = columnFiltersOperator;
        ColumnFilters = columnFilters ?? Array.Empty<ListViewColumnFilter>();
    }
    

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) { return false; }
        if (ReferenceEquals(this, obj)) { return true; }
        var otherFilter = obj as ListViewFilterParams;
        if (otherFilter == null)
            return false;
        return Equals(otherFilter);
    }


    /// <summary>
    /// Item filters are folded in order with multiply-by-397, matching the ordered comparison in
    /// Equals. Column filters are XORed in without multiplying, so their order leaves the hash
    /// unchanged, matching the set comparison. The operator is mixed in only when column filters
    /// exist, since Equals ignores it otherwise.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 0;
            foreach (var filter in ItemFilters)
                hashCode = (hashCode * 397) ^ filter.GetHashCode();
            if (ColumnFilters.Length > 0)
            {
                hashCode = (hashCode * 397) ^ (int)ColumnFiltersOperator;
                foreach (var filter in ColumnFilters)
                    hashCode ^= filter.GetHashCode();
            }
            return hashCode;
        }
    }

    public ListViewItemFilter[] ItemFilters { get; }
    public ListViewColumnFilterOperator ColumnFiltersOperator { get; }
    public ListViewColumnFilter[] ColumnFilters { get; }
    /// <summary>
    /// Throws on a null DTO. Null filter arrays in the DTO become empty arrays, and each item
    /// filter DTO builds its own concrete filter through ToFilter.
    /// </summary>
    public static ListViewFilterParams FromDto(ListViewFilterParamsDto dto)
    {
        ExceptionHelper.ThrowIfNull(dto, nameof(dto));

        var itemFilters = dto.ItemFilters == null
            ? Array.Empty<ListViewItemFilter>()
            : Array.ConvertAll(dto.ItemFilters, itemDto => itemDto.ToFilter());

        var columnFilters = dto.ColumnFilters != null
            ? Array.ConvertAll(dto.ColumnFilters,
                itemDto => new ListViewColumnFilter(itemDto.Column, itemDto.Value))
            : Array.Empty<ListViewColumnFilter>();

        return new ListViewFilterParams(itemFilters, dto.ColumnFiltersOperator, columnFilters);
    }
    

    public bool IsEmpty()
    {
        return ItemFilters.Length == 0 && ColumnFilters.Length == 0;
    }

    /// <summary>
    /// Looks up each column filter's adapter by column name and assigns it to the filter, replacing
    /// any earlier adapter; throws on a null provider.
    /// </summary>
    public void InitColumnAdapters(Columns.IListViewColumnAdapterProvider columnAdapterProvider)
    {
        if (columnAdapterProvider == null)
            throw new ArgumentNullException(nameof(columnAdapterProvider));

        foreach (var columnFilter in ColumnFilters)
            columnFilter.ColumnAdapter = columnAdapterProvider.GetAdapter(columnFilter.Column);
    }



    /// <summary>
    /// Returns true when other selects a subset of what this filter selects, so results for this
    /// filter can be narrowed instead of fetched again.
    /// </summary>
    public bool IsMoreSpecificFilter(ListViewFilterParams other)
    {
        if (other == null)
            throw new ArgumentNullException(nameof(other));

        // all item filters in this filer should contain in bigger filter
        if (ItemFilters.Length > other.ItemFilters.Length)
            return false;

        foreach (var myFilter in ItemFilters)
        {
            var found = false;
            foreach (var bigFilter in other.ItemFilters)
            {
                if (myFilter.IsMoreSpecificFilter(bigFilter))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                return false;
        }

        // Column filters must use the same operator and have the same count. Unlike Equals, the
        // operator is compared even when neither side has column filters.
        if (ColumnFiltersOperator != other.ColumnFiltersOperator)
            return false;

        if (ColumnFilters.Length != other.ColumnFilters.Length)
            return false;

        // Works on a copy, so matched entries can be set to null without changing other's array.
        var otherColFilters = other.ColumnFilters.ToArray();
        foreach (var myFilter in ColumnFilters)
        {
            var found = false;
            for (var i = 0; i < otherColFilters.Length; i++)
            {
                var bigFilter = otherColFilters[i];
                if (bigFilter == null)
                    continue;
                if (!StringComparer.OrdinalIgnoreCase.Equals(myFilter.Column, bigFilter.Column))
                    continue;

                // Narrower means this text is contained in other's text, ignoring case. For
                // example, this "smi" against other "smith": "smi" must appear in "smith", since
                // IndexOf is called on other's value. If a same-column entry fails this check, the
                // method returns immediately without trying the remaining entries.
                if (bigFilter.Value.IndexOf(myFilter.Value, StringComparison.OrdinalIgnoreCase) < 0)
                    return false;
                found = true;
                // Nulling the entry keeps it from matching a later filter of this set. The loop
                // does not stop here, so every same-column entry in other must contain this value,
                // and each one is consumed.
                otherColFilters[i] = null;
            }
            if (!found)
                return false;
        }
        return true;
    }


    /// <summary>
    /// Item filters must be equal position by position. Column filters are compared as sets through
    /// their own Equals and GetHashCode, so duplicates collapse: [A, A, B] and [A, B, B] count as
    /// equal. The operator matters only when column filters are present.
    /// </summary>
    private bool Equals(ListViewFilterParams other)
    {
        if (ItemFilters.Length != other.ItemFilters.Length)
            return false;
        for (var i = 0; i < ItemFilters.Length; i++)
            if (!Equals(ItemFilters[i], other.ItemFilters[i]))
                return false;


        if (ColumnFilters.Length != other.ColumnFilters.Length)
            return false;
        if (ColumnFilters.Length > 0)
        {
            if (ColumnFiltersOperator != other.ColumnFiltersOperator)
                return false;

            var colFilterSet = new HashSet<ListViewColumnFilter>(ColumnFilters);
            if (!colFilterSet.SetEquals(other.ColumnFilters))
                return false;
        }
        return true;
    }
}
