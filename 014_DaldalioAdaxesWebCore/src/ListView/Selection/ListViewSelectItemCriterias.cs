namespace Daldalio.Adaxes.Web.Core.ListView.Selection;

using Daldalio.Adaxes.Web.Core.ListView.Dto;

/// <summary>
/// Selects every item in the list.
/// </summary>
public class EverythingListViewSelectItemCriteria : ListViewSelectItemCriteria
{
    /// <summary>
    /// Gets the type of the criteria.
    /// </summary>
    public override ListViewSelectItemCriteriaType CriteriaType =>
        ListViewSelectItemCriteriaType.Everything;
}

/// <summary>
/// Selects the first item in the list.
/// </summary>
public class FirstItemListViewSelectItemCriteria : ListViewSelectItemCriteria
{
    /// <summary>
    /// Gets the type of the criteria.
    /// </summary>
    public override ListViewSelectItemCriteriaType CriteriaType =>
        ListViewSelectItemCriteriaType.FirstItem;
}

/// <summary>
/// Selects the item according to filter.
/// </summary>
public class ItemFilterListViewSelectItemCriteria : ListViewSelectItemCriteria
{
    /// <summary>
    /// This is checked for null in the constructor, so ItemFilter is never null.
    /// </summary>
    private readonly ListViewItemFilterDto itemFilter;

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemFilterListViewSelectItemCriteria"/> class.
    /// </summary>
    /// <param name="itemFilter">The item filter.</param>
    public ItemFilterListViewSelectItemCriteria(ListViewItemFilterDto itemFilter)
    {
        if (itemFilter == null)
        {
            throw new System.ArgumentNullException(nameof(itemFilter));
        }

        this.itemFilter = itemFilter;
    }

    /// <summary>
    /// Gets the type of the criteria.
    /// </summary>
    public override ListViewSelectItemCriteriaType CriteriaType =>
        ListViewSelectItemCriteriaType.ItemFilter;

    /// <summary>
    /// Gets the item filter.
    /// </summary>
    public ListViewItemFilterDto ItemFilter
    {
        get { return this.itemFilter; }
    }
}
