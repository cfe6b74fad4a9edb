/*
 * Splits the grid content area into three child panels: empty content, non-empty content with
 * paging, and not initialized.
 */
namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	#region IGridViewContentPanel

	public interface IGridViewContentPanel : IGridViewChildPanel
	{
		IGridViewChildPanel EmptyContentPanel { get; }

		IGridViewNonEmptyContentPanel NonEmptyContentPanel { get; }

		IGridViewChildPanel NotInitializedPanel { get; }
	}

	#endregion
}
