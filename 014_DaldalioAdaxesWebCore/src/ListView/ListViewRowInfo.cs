/*
 * Packs one visible list view row, either a group header or an item, into an id, counts and a flag
 * byte, and renders it as a short text token that the viewport serializer joins into its rows
 * string.
 */
using System;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Core.ListView;

public struct ListViewRowInfo
{
    private readonly int id;
    private readonly int itemCount;
    private readonly int selectedItemCount; // used to count the number of the group items that are selected
    /// <summary>
    /// Bit set where 1 marks a group row, 2 a collapsed group and 4 a selected item; the group
    /// constructor never sets 4, and the item constructor never sets 1 or 2.
    /// </summary>
    private readonly byte flags;

    private const char Separator = ':';

    private const byte IsGroupFlag = 1;
    private const byte IsCollasedFlag = 2;
    private const byte IsSelectedFlag = 4;

    public ListViewRowInfo(int groupId, int itemCount, bool isCollapsed, int selectedItemCount)
    {
        this.id = groupId;
        this.itemCount = itemCount;
        this.flags = IsGroupFlag;
        if (isCollapsed)
        {
            this.flags |= IsCollasedFlag;
        }

        this.selectedItemCount = selectedItemCount;
    }

    /// <summary>
    /// Item row: both counts stay zero and only the selected bit may be set.
    /// </summary>
    public ListViewRowInfo(int itemId, bool isSelected)
    {
        this.selectedItemCount = 0;
        this.id = itemId;
        this.itemCount = 0;
        this.flags = 0;
        if (isSelected)
        {
            this.flags |= IsSelectedFlag;
        }
    }

    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }

        return obj is ListViewRowInfo r && Equals(r);
    }

    public override int GetHashCode()
    {
        return (((this.id * 397) ^ this.itemCount.GetHashCode()) * 397) ^ this.flags.GetHashCode();
    }

    public override string ToString()
    {
        if (IsGroup)
        {
            // The group token is id:itemCount:selectedItemCount:collapsed, so group 5 with 12
            // items, 3 selected and collapsed gives "5:12:3:1"; the invariant culture keeps the
            // digits plain.
            return this.id.ToString(CultureInfo.InvariantCulture) + Separator +
                this.itemCount.ToString(CultureInfo.InvariantCulture) + Separator +
                this.selectedItemCount.ToString(CultureInfo.InvariantCulture) + Separator +
                (IsCollapsed ? "1" : "0");
        }
        else if (IsSelected)
        {
            // A selected item gets an "s" suffix, so item 7 gives "7s", while an unselected item
            // is just "7".
            return this.id.ToString(CultureInfo.InvariantCulture) + "s";
        }
        else
        {
            return this.id.ToString(CultureInfo.InvariantCulture);
        }
    }

    public int Id => this.id;

    public bool IsGroup => (this.flags & IsGroupFlag) != 0;

    public bool IsCollapsed => (this.flags & IsCollasedFlag) != 0;

    public int ItemCount => this.itemCount;

    private bool IsSelected => (this.flags & IsSelectedFlag) != 0;

    public bool Equals(ListViewRowInfo other)
    {
        // Compares id, itemCount and flags only, as GetHashCode does, so two group rows that
        // differ just in selectedItemCount are equal and hash alike.
        return this.id == other.id && this.itemCount == other.itemCount && this.flags == other.flags;
    }

    public static bool operator ==(ListViewRowInfo left, ListViewRowInfo right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(ListViewRowInfo left, ListViewRowInfo right)
    {
        return !left.Equals(right);
    }
}
