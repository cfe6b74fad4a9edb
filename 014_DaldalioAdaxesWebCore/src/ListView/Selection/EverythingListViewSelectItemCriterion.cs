namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	/// <summary>
	/// The criterion to select everything within a list view.
	/// </summary>
    public class EverythingListViewSelectItemCriterion : ListViewSelectItemCriterion
    {
		#region Properties (1) 

	    /// <summary>
	    /// Gets the type of the criterion.
	    /// </summary>
	    /// <value>The type of the criterion.</value>
	    public override ListViewSelectItemCriterionType CriterionType
	    {
            get
            {
	            return ListViewSelectItemCriterionType.Everything;
            }
	    }

	    #endregion Properties 
    }
}
