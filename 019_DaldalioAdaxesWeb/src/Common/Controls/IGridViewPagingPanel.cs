using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	/// <summary>
	/// Represents paging panel for paging mode which is nested into <see cref="IGridViewContentPanel"/>.
	/// </summary>
	public interface IGridViewPagingPanel : IGridViewChildPanel
	{
        /// <summary>
        /// Represents a page bar panel nested into the current paging panel.
        /// </summary>
		IGridViewPageBarPanel PageBarPanel { get; }

        /// <summary>
        /// Represents a panel displayed when partial mode is used.
        /// </summary>
		IGridViewChildPanel ShowMorePanel { get; }

        /// <summary>
        /// Represents a collection of page sizes that can be used in paging mode.
        /// </summary>
		IList<int> PossiblePageSizes { get; }
	}   
}
