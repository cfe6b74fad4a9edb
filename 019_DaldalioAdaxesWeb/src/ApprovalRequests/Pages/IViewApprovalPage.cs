namespace Daldalio.Adaxes.Web.ApprovalRequests.Pages
{
	using System;
	using System.Web;
	using System.Web.Security;
	using System.Web.SessionState;
	using System.Web.Caching;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;

	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Directory.ServerInfo;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
	using Daldalio.Adaxes.Utils;

	using Daldalio.Adaxes.Web.ApprovalRequests.Controls;
	using Daldalio.Adaxes.Web.Authentication;
	using Daldalio.Adaxes.Web.Basket;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls;
	using Daldalio.Adaxes.Web.Common.Pages;
	using Daldalio.Adaxes.Web.Resources;

	/// <summary>
	/// Represents a viewer of details of an approval request.
	/// </summary>
	public interface IViewApprovalPage : IPage
	{
		/// <summary>
		/// Gets or sets a value indicating whether the panel that allows
		/// to approve or deny an approval request is displayed.
		/// </summary>
		bool DisplayApproveDenyPanel { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the panel
		/// with the details of an approval request is displayed.
		/// </summary>
		bool DisplayApprovalRequestPanel { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the panel that allows
		/// to cancel an approval request is displayed.
		/// </summary>
		bool DisplayCancelPanel { get; set; }

		/// <summary>
		/// Gets the control represents a viewer of info about approvers.
		/// </summary>
		IRequestApproversViewer RequestApproversViewer { get; }

		/// <summary>
		/// Sets the reason why the approval request was denied or cancelled.
		/// </summary>
		/// <param name="reason">Specifies the reason to set.</param>
		void SetDenialCancellationReason( string reason );

		/// <summary>
		/// Sets the information about the approval request's requestor.
		/// </summary>
		/// <param name="userInfo">
		/// Specifies the information about the approval request's requestor.
		/// </param>
		void SetRequestorInfo( ApprovalRequestUserInfo userInfo );

		/// <summary>
		/// Sets the description of the operation concerned to the approval request.
		/// </summary>
		/// <param name="descriptionXml">XML representation of the operation.</param>
		/// <param name="description">Description of the operation.</param>
		/// <param name="state">
		/// State of the approval request associated with the operation.
		/// </param>
		void SetOperationDescription( string descriptionXml, string description, ADM_APPROVALSTATE_ENUM state );

		/// <summary>
		/// Sets the information about the user that processed the approval request.
		/// </summary>
		/// <param name="userInfo">
		/// The information about the user that processed the approval request.
		/// </param>
		void SetRequestProcessorInfo( ApprovalRequestUserInfo userInfo );

		/// <summary>
		/// Sets the date while the request was made.
		/// </summary>
		/// <param name="value">The date while the request was made.</param>
		void SetRequestDate( DateTime value );
	}
}
