namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	/// <summary>
	/// Base for item selection criteria; CriterionType is the id that
	/// ListViewSelectItemCriterionConverter maps back to the concrete class when reading JSON.
	/// </summary>
	public abstract class ListViewSelectItemCriterion
	{
		#region Properties (1) 

		/// <summary>
		/// Gets the type of the criterion.
		/// </summary>
		/// <value>The type of the criterion.</value>
		public abstract ListViewSelectItemCriterionType CriterionType
		{
			get;
		}

		#endregion Properties 
	}
}
