/*
 * Holds a column layout made of visible columns, an optional sort and an optional grouping, and
 * reduces it to an integer tag with CalculateTagHash.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp;

public class ColumnsDto
{
    private readonly string groupBy;
    private readonly SortByDto? sortBy;
    private readonly string[] visibleColumns;

    [JsonConstructor]
    public ColumnsDto(string[]? visibleColumns, SortByDto? sortBy, string? groupBy)
    {
        // A null column list becomes an empty array, so VisibleColumns is never null and the hash
        // loop can always run on it.
        this.visibleColumns = visibleColumns ?? Array.Empty<string>();
        this.sortBy = sortBy;
        this.groupBy = groupBy;
    }

    protected ColumnsDto(ColumnsDto prototype)
    {
        if (prototype == null)
            throw new ArgumentNullException(nameof(prototype));

        // Copies references, so the new instance shares the prototype's VisibleColumns array.
        this.visibleColumns = prototype.VisibleColumns;
        this.sortBy = prototype.SortBy;
        this.groupBy = prototype.GroupBy;
    }

    public string[] VisibleColumns => this.visibleColumns;

    public SortByDto? SortBy => this.sortBy;

    public string? GroupBy => this.groupBy;

    public int CalculateTagHash()
    {
        var hash = 0;
        // Each column hash is multiplied by its position plus one before the XOR, so column order
        // matters. For ["a","b"] the result is H(a)*1 ^ H(b)*2, and swapping the two columns
        // changes it. With no columns, grouping or sort, the result is 0.
        for (int i = 0; i < this.VisibleColumns.Length; ++i)
        {
            hash ^= (Fnv32.GetHash(this.VisibleColumns[i]) * (i + 1));
        }

        if (this.GroupBy != null)
        {
            hash ^= (Fnv32.GetHash(this.GroupBy) * 397);
        }

        if (this.SortBy != null)
        {
            hash ^= (this.SortBy.Direction.GetHashCode() * 297);
            hash ^= (Fnv32.GetHash(this.SortBy.Column) * 197);
        }

        return hash;
    }
}
