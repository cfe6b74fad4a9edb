/*
 * Pairs a sort column with a direction and gives the pair value equality that ignores the column's
 * letter case.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp;

[Serializable]
public class SortByDto
{
    private readonly string column;
    private readonly SortDirection direction;

    public SortByDto(string column, SortDirection direction)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(column, nameof(column));

        this.column = column;
        this.direction = direction;
    }

    public string Column => this.column;

    public SortDirection Direction => this.direction;

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        if (obj == null)
            return false;

        if (obj == this)
            return true;

        SortByDto? dto = obj as SortByDto;
        if (dto == null)
            return false;

        // Columns compare ordinal and case-insensitive, so "Name" and "name" with the same
        // direction are equal.
        return StringComparer.OrdinalIgnoreCase.Equals(this.column, dto.column) &&
               this.direction == dto.direction;
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Uses the same OrdinalIgnoreCase comparer as Equals, so instances that compare equal
        // always get the same hash.
        return (StringComparer.OrdinalIgnoreCase.GetHashCode(this.column) * 397) ^ (int)this.direction;
    }
}
