using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Web.ApprovalRequests.UserControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.ApprovalRequests.Controls {
	/// <summary>
	/// Represents a grid view that displays approval requests.
	/// </summary>
	public interface IApprovalRequestGridView : IGridView {
		/// <summary>
		/// Gets the state of approval requests displayed by the control.
		/// </summary>
		ADM_APPROVALSTATE_ENUM State { get; }

		/// <summary>
		/// Gets the type of approval requests grid.
		/// </summary>
		ApprovalRequestGridType GridType { get; }

		/// <summary>
		/// Loads the search cookie.
		/// </summary>
		/// <returns>The loaded cookie.</returns>
		byte[] LoadSearchCookie();

		/// <summary>
		/// Saves the search cookie.
		/// </summary>
		/// <param name="value">The cookie to save.</param>
		void SaveSearchCookie( byte[] value );

		/// <summary>
		/// Loads the filter that should be used for retrieving
		/// data displayed by the grid view.
		/// </summary>
		/// <returns>The filter that was load.</returns>
		string LoadSearchFilter();

		/// <summary>
		/// Saves the filter that should be used for retrieving
		/// data displayed by the grid view.
		/// </summary>
		/// <param name="value">The filter to save.</param>
		void SaveSearchFilter( string value );
	}
}
