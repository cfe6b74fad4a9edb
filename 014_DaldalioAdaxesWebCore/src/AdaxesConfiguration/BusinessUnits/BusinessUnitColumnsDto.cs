/*
 * Builds a business unit column-settings DTO from IAdmColumnSettings. Sort and group settings are
 * kept only when they are enabled and named, and the DTO gets a tag hash computed from its final
 * state.
 */
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits
{
    /// <summary>
    /// Stores DTO for business unit columns settings.
    /// </summary>
    public class BusinessUnitColumnsDto : ColumnsDto
    {
        /// <summary>
        /// Backing field for TagHash; Create fills it from the DTO's own computed hash.
        /// </summary>
        private string tagHash;

        public BusinessUnitColumnsDto(string[] visibleColumns, SortByDto sortBy, string groupBy)
            : base(visibleColumns, sortBy, groupBy)
        {
        }
        /// <summary>
        /// Gets or sets the tag hash.
        /// </summary>
        public string TagHash
        {
            get { return this.tagHash; }
            set { this.tagHash = value; }
        }

        /// <summary>
        /// Creates the DTO from column settings.
        /// </summary>
        public static BusinessUnitColumnsDto Create(IAdmColumnSettings source)
        {
            // A null source throws ArgumentNullException-style validation before any property is
            // read.
            ExceptionHelper.ThrowIfNull(source, "source");

            SortByDto sortBy = null;
            // Sorting is kept only when it is enabled and a column name is given. For example,
            // EnableSorting true with an empty SortBy leaves sortBy null.
            if (source.EnableSorting && !string.IsNullOrEmpty(source.SortBy))
            {
                sortBy = new SortByDto(
                    source.SortBy,
                    source.SortDescending
                        ? SortDirection.Desc
                        : SortDirection.Asc);
            }

            string groupBy = null;
            // Grouping follows the same rule as sorting: a disabled flag or an empty GroupBy
            // yields null.
            if (source.EnableGrouping && !string.IsNullOrEmpty(source.GroupBy))
            {
                groupBy = source.GroupBy;
            }

            var dto = new BusinessUnitColumnsDto(source.Columns, sortBy, groupBy);
            // The hash is computed after construction because CalculateTagHash reads the DTO's own
            // columns, sort and group. It is formatted with the invariant culture so the string
            // does not change with the server's culture.
            dto.TagHash = dto.CalculateTagHash().ToString(CultureInfo.InvariantCulture);

            return dto;
        }
    }
}
