using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits
{
    /// <summary>
    /// Provides structured representation of the business unit list view columns.
    /// </summary>
    public class BusinessUnitColumns : ListViewColumnsDto
    {
        /// <summary>
        /// Extends the common column settings with the tag hash so saved layouts stay tied to the
        /// tag scoping the unit.
        /// </summary>
        private readonly string tagHash;
        
        /// <summary>
        /// Initializes new instance of <see cref="BusinessUnitColumns"/> with the
        /// specified parameters.
        /// </summary>
        public BusinessUnitColumns(string[] visibleColumns, ListViewSortParamsDto sortBy,
            ListViewGroupParamsDto groupBy, string tagHash) : base(visibleColumns, sortBy, groupBy)
        {
            // Stored as given; null is not rejected.
            this.tagHash = tagHash;
        }

        /// <summary>
        /// Gets hash of tag limiting the scope of business unit.
        /// </summary>
        public string TagHash
        {
            get { return tagHash; }
        }
    }
}
