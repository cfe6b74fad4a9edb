using System;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Common
{
    /// <summary>
    /// Sorting criteria used by search requests.
    /// </summary>
    public class SortByDto
    {
        private readonly string column;
        /// <summary>
        /// Column name to sort by.
        /// </summary>
        public string Column => column;

        private readonly SortDirection direction;
        /// <summary>
        /// Specifies the direction of sorting.
        /// </summary>
        public SortDirection Direction => direction;

        /// <summary>
        /// Initializes a new instance of the <see cref="SortByDto" /> class.
        /// </summary>
        /// <param name="column">Column name to sort by.</param>
        /// <param name="direction">Specifies the direction of sorting.</param>
        public SortByDto(string column, SortDirection direction)
        {
            // Column must be non-empty; both fields are fixed after construction, which keeps
            // Equals and GetHashCode stable.
            ExceptionHelper.ThrowIfNullOrEmpty(column, nameof(column));
            this.column = column;
            this.direction = direction;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(obj, this))
                return true;
            if (!(obj is SortByDto other))
                return false;

            // Column names compare case-insensitively, so "Name" and "name" with the same
            // direction are equal.
            return StringComparer.OrdinalIgnoreCase.Equals(this.column, other.column)
                && this.direction == other.direction;
        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals, so equal instances get equal
            // hashes.
            return (StringComparer.OrdinalIgnoreCase.GetHashCode(this.column) * 397) ^ (int)this.direction;
        }
    }
}
