/*
 * Grid child panel that binds the status of a pending operation.
 */
namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	#region IGridViewPendingPanel

	public interface IGridViewPendingPanel : IGridViewChildPanel
	{
		void BindPendingOperationStatus(PendingOperationStatus status);
	}

	#endregion
}
