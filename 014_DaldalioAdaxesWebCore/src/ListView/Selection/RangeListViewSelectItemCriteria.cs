/*
 * Carries the two anchors that bound a range selection, and both are required. ListViewSelection
 * passes them unchanged to the row container's GetAllItemIds, which resolves them into item ids.
 */
using System;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	public class RangeListViewSelectItemCriteria : ListViewSelectItemCriteria
	{
		private readonly ListViewAnchor startAnchor;
		private readonly ListViewAnchor endAnchor;

		public RangeListViewSelectItemCriteria(ListViewAnchor startAnchor, ListViewAnchor endAnchor)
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

		public override ListViewSelectItemCriteriaType CriteriaType => ListViewSelectItemCriteriaType.Range;

		public ListViewAnchor StartAnchor => this.startAnchor;

		public ListViewAnchor EndAnchor => this.endAnchor;
	}
}
