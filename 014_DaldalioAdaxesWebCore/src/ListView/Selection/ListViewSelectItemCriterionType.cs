namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
    /// <summary>
    /// Represents type of a selection criterion.
    /// </summary>
    public enum ListViewSelectItemCriterionType
    {
        /// <summary>
        /// Any item will be included to the selection.
        /// </summary>
        Everything,

        /// <summary>
        /// The specified item will be included to the selection.
        /// </summary>
        SpecificItem,

        /// <summary>
        /// The specified range of items will be included to the selection.
        /// </summary>
        Range,

        /// <summary>
        /// Items not included to the specified set of items will be included
        /// to the selection. This criterion is designed for the selection
        /// on pages.
        /// </summary>
        Entities,

        /// <summary>
        /// Items that satisfies specified list filter.
        /// </summary>
        ItemFilter
    }
}
