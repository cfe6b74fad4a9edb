using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Web.Core.ListView.Anchors;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	/// <summary>
	/// The criterion to select a range in a list view items.
	/// </summary>
    public class RangeListViewSelectItemCriterion : ListViewSelectItemCriterion
    {
		#region Fields (2) 

	    /// <summary>
	    /// Both anchors are required and never null after construction; their ordering is not
	    /// checked here.
	    /// </summary>
	    private readonly ListViewAnchor startAnchor;

        private readonly ListViewAnchor endAnchor;

		#endregion Fields 

		#region Constructors (1) 

	    /// <summary>
	    /// Initializes a new instance of the <see cref="RangeListViewSelectItemCriterion"/> class.
	    /// </summary>
	    /// <param name="startAnchor">The first item.</param>
	    /// <param name="endAnchor">The next to last item.</param>
		public RangeListViewSelectItemCriterion(ListViewAnchor startAnchor, ListViewAnchor endAnchor)
	    {
            if (startAnchor == null)
            {
				throw new ArgumentNullException("startAnchor");
            }

            if (endAnchor == null)
            {
				throw new ArgumentNullException("endAnchor");
            }

			this.startAnchor = startAnchor;
			this.endAnchor = endAnchor;
	    }

	    #endregion Constructors 

		#region Properties (3) 

	    /// <summary>
	    /// Gets the type of the criterion.
	    /// </summary>
	    /// <value>The type of the criterion.</value>
	    public override ListViewSelectItemCriterionType CriterionType
	    {
            get
            {
	            return ListViewSelectItemCriterionType.Range;
            }
	    }

		public ListViewAnchor StartAnchor
        {
			[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
				Justification = "The argument is validated within the constructor")]
			get
			{
				return this.startAnchor;
			}
        }

        public ListViewAnchor EndAnchor
        {
			[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
				Justification = "The argument is validated within the constructor")]
			get
			{
				return this.endAnchor;
			}
        }

	    #endregion Properties 
    }
}
