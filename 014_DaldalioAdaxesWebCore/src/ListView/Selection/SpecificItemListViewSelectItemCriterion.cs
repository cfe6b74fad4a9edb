using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	/// <summary>
	/// The criterion to select a specific item in a list view.
	/// </summary>
    public class SpecificItemListViewSelectItemCriterion : ListViewSelectItemCriterion
    {
		#region Fields (1) 

        /// <summary>
        /// Never null after construction; the selected item is identified only through this anchor.
        /// </summary>
        private readonly ListViewAnchor anchor;

		#endregion Fields 

		#region Constructors (1) 

	    /// <summary>
	    /// Initializes a new instance of the <see cref="SpecificItemListViewSelectItemCriterion"/> class.
	    /// </summary>
	    /// <param name="anchor">The anchor.</param>
		public SpecificItemListViewSelectItemCriterion(ListViewAnchor anchor)
		{
            if (anchor == null)
            {
				throw new ArgumentNullException("anchor");
            }

			this.anchor = anchor;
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
	            return ListViewSelectItemCriterionType.SpecificItem;
            }
	    }

        /// <summary>
        /// Gets the anchor.
        /// </summary>
        /// <value>The anchor.</value>
        public ListViewAnchor Anchor
        {
			[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
				Justification = "The argument is validated within the constructor")]
			get
			{
				return this.anchor;
			}
        }

	    #endregion Properties 
    }
}
