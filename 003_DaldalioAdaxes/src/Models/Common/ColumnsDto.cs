/*
 * Describes which columns are visible and how a list is sorted and grouped, and computes an
 * order-sensitive hash of that choice. The JSON constructor replaces a null column array with an
 * empty one. The copy constructor shares the prototype's array and sort object by reference.
 * CalculateHash ignores TagHash, which stays a separate settable value.
 */
using System;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Common
{
    /// <summary>
    /// User selection of visible columns.
    /// </summary>
    public class ColumnsDto
    {
        public string[] VisibleColumns { get; }
        public SortByDto SortBy { get; }
        public string GroupBy { get; }

        /// <summary>
        /// Gets or sets the hash of a tag.
        /// </summary>
        /// <remarks>
        /// Tag hash must be >= 0. The default value (0) designates an empty tag.
        /// </remarks>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? TagHash { get; set; }

        [JsonConstructor]
        public ColumnsDto(string[] visibleColumns, SortByDto sortBy = null, string groupBy = null)
        {
            VisibleColumns = visibleColumns ?? Array.Empty<string>();
            SortBy = sortBy;
            GroupBy = groupBy;
        }

        protected ColumnsDto(ColumnsDto prototype)
        {
            if (prototype == null)
                throw new ArgumentNullException(nameof(prototype));

            // The array reference is shared, so changing an element through one instance is
            // visible through the other.
            this.VisibleColumns = prototype.VisibleColumns;
            this.SortBy = prototype.SortBy;
            this.GroupBy = prototype.GroupBy;
        }

        public static int CalculateHash(ColumnsDto value)
        {
            ExceptionHelper.ThrowIfNull(value, nameof(value));
            int hash = 0;
            for (int i = 0; i < value.VisibleColumns.Length; ++i)
            {
                // Weighting by i + 1 makes column order matter. For example, A then B gives hA*1 ^
                // hB*2, while B then A gives hB*1 ^ hA*2.
                hash ^= Fnv32.GetHash(value.VisibleColumns[i]) * (i + 1);
            }

#pragma warning disable S2328 // "GetHashCode" should not reference mutable fields
            if (value.GroupBy != null)
                hash ^= (Fnv32.GetHash(value.GroupBy) * 397);

            if (value.SortBy != null)
            {
                hash ^= (value.SortBy.Direction.GetHashCode() * 297);
                hash ^= (Fnv32.GetHash(value.SortBy.Column) * 197);
            }
#pragma warning restore S2328 // "GetHashCode" should not reference mutable fields

            return hash;
        }
    }
}
