/*
 * Paging area holding the page bar, a show-more panel and the list of page sizes offered.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	#region IGridViewPagingPanel

	public interface IGridViewPagingPanel : IGridViewChildPanel
	{
		IGridViewPageBarPanel PageBarPanel { get; }
		IGridViewChildPanel ShowMorePanel { get; }
		IList<int> PossiblePageSizes { get; }
	}

	#endregion
}
