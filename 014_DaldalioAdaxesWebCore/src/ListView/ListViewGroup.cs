/*
 * Describes one list view group by display name, weight and optional value hash, with value
 * equality and a matching hash code; the copy constructor duplicates all three fields from another
 * group.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.ListView;

[Serializable]
public class ListViewGroup
{
    private readonly string displayName;
    private readonly int weight;
    private readonly int? valueHash;

    public ListViewGroup(string displayName, int weight, int? valueHash = null)
    {
        if (displayName == null)
        {
            throw new ArgumentNullException(nameof(displayName));
        }

        this.displayName = displayName;
        this.weight = weight;
        this.valueHash = valueHash;
    }

    public ListViewGroup(ListViewGroup prototype)
    {
        if (prototype == null)
        {
            throw new ArgumentNullException(nameof(prototype));
        }

        this.displayName = prototype.displayName;
        this.weight = prototype.weight;
        this.valueHash = prototype.valueHash;
    }

    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (!(obj is ListViewGroup other))
        {
            return false;
        }

        // Names match case-insensitively under the current culture, so "Admins" and "admins" with
        // the same weight and hash are equal; a null hash equals only another null hash.
        return StringComparer.CurrentCultureIgnoreCase.Equals(this.displayName, other.displayName) &&
            this.weight == other.weight && this.valueHash == other.valueHash;
    }

    public override int GetHashCode()
    {
        // Uses the same culture-aware comparer as Equals so that equal groups hash alike; a null
        // hash contributes 0 through Nullable.GetHashCode.
        return (((StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.displayName) * 397) ^ this.weight) * 397) ^ this.valueHash.GetHashCode();
    }

    public string DisplayName => this.displayName;

    public int Weight => this.weight;

    public int? ValueHash => this.valueHash;
}
