using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	/// <summary>
	/// The criterion to select a narrowed-down set of items in the list.
	/// </summary>
    public class ItemFilterListViewSelectItemCriterion : ListViewSelectItemCriterion
    {
		#region Fields (1) 

        /// <summary>
        /// Never null after construction, which is why the getter suppresses the
        /// argument-validation warning.
        /// </summary>
        private readonly ListViewItemFilter itemFilter;

		#endregion Fields 

		#region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemFilterListViewSelectItemCriterion"/> class.
        /// </summary>
        /// <param name="itemFilter">The item filter.</param>
		public ItemFilterListViewSelectItemCriterion(ListViewItemFilter itemFilter)
		{
			if (itemFilter == null)
			{
				throw new ArgumentNullException("itemFilter");
			}

			this.itemFilter = itemFilter;
		}

		#endregion Constructors 

		#region Properties (2) 

	    /// <summary>
	    /// Gets the type of the criterion.
	    /// </summary>
	    /// <value>The type of the criterion.</value>
	    public override ListViewSelectItemCriterionType CriterionType
	    {
            get
            {
	            return ListViewSelectItemCriterionType.ItemFilter;
            }
	    }

        /// <summary>
        /// Gets the item filter, which is used as the criterion.
        /// </summary>
        /// <value>The item filter, which is used as the criterion.</value>
        public ListViewItemFilter ItemFilter
        {
			[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", 
				Justification = "The argument is validated within the constructor")]
            get
            {
	            return this.itemFilter;
            }
        }

	    #endregion Properties 
    }
}
