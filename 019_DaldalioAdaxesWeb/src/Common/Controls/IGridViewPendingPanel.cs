namespace Daldalio.Adaxes.Web.Common.Controls
{
    /// <summary>
    /// Represents the panel which is displayed when time-consuming operation is in progress.
    /// </summary>
	public interface IGridViewPendingPanel : IGridViewChildPanel
	{
        /// <summary>
        /// Binds the time-consuming operation status to the view.
        /// </summary>
        void BindPendingOperationStatus(PendingOperationStatus status);
	}
}
