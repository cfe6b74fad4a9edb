using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Provides base logic for handling master page request that are performed via AJAX.
	/// </summary>
	[RequiredScript(typeof(AlwaysVisibleControlExtender))]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/SkeletonMasterManager.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.SkeletonMasterManager")]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class SkeletonMasterManager : BaseMasterManager
	{
		/// <summary>
		/// This value is a plain field, not view state, so it must be set again on every request,
		/// including postbacks.
		/// </summary>
		private bool fetchingPendingApprovalsEnabled;

		protected override void BuildScriptDescriptor(ScriptComponentDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");
			base.BuildScriptDescriptor(descriptor);
			// This key tells the client script which callback request handler supplies the
			// approval counts.
			descriptor.AddProperty("approvalsCallbackRequestHandlerKey", "ApprovalRequestHandler");
		}

		/// <summary>
		/// Gets or sets the ID of the approval requests page's url.
		/// </summary>
		/// <value>The ID of the approval requests page's url.</value>
		[UrlProperty]
		[DefaultValue("")]
		[RequiredProperty]
		[ClientProperty]
		[ClientPropertyName("approvalRequestsPageUrl")]
		public string ApprovalRequestsPageUrl
		{
			get { return ViewStateAccessor.GetValue<string>("ApprovalRequestsPageUrl", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("ApprovalRequestsPageUrl", value); }
		}

		/// <summary>
		/// Gets or sets the css class to be used for elements.
		/// </summary>
		/// <value>The name of the css class to be used for elements.</value>
		[DefaultValue("")]
		[RequiredProperty]
		[ClientProperty]
		[ClientPropertyName("boldCssClass")]
		public string BoldCssClass
		{
			get { return ViewStateAccessor.GetValue<string>("BoldCssClass", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("BoldCssClass", value); }
		}

		/// <summary>
		/// Gets or sets whether the "My Approvals" and "My Requests" links and pending approvals bar are visible.
		/// </summary>
		/// <value><c>true</c> if approvals are enabled; otherwise, <c>false</c>.</value>
		[DefaultValue(false)]
		[ClientProperty]
		[ClientPropertyName("fetchingPendingApprovalsEnabled")]
		public bool FetchingPendingApprovalsEnabled
		{
			// Sent to the client on each render; when false the client does not fetch pending
			// approvals.
			get { return fetchingPendingApprovalsEnabled; }
			set { fetchingPendingApprovalsEnabled = value; }
		}

		/// <summary>
		/// Gets or sets the ID of "My Approvals" ID link.
		/// </summary>
		/// <value>The ID of "My Approvals" ID link.</value>
		[DefaultValue("")]
		[RequiredProperty]
		[ElementReference]
		[ClientProperty]
		[ClientPropertyName("myApprovalsLink")]
		public string MyApprovalsLinkID
		{
			get { return ViewStateAccessor.GetValue<string>("MyApprovalsLinkID", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("MyApprovalsLinkID", value); }
		}

		/// <summary>
		/// Gets or sets the name of the control that is used as the count of the user's approval requests.
		/// </summary>
		/// <value>The name of the control that is used as the count of the user's approval requests.</value>
		[DefaultValue("")]
		[RequiredProperty]
		[ElementReference]
		[ClientProperty]
		[ClientPropertyName("myApprovalsCountLabel")]
		public string MyApprovalsCountLabelID
		{
			get { return ViewStateAccessor.GetValue<string>("MyApprovalsCountLabelID", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("MyApprovalsCountLabelID", value); }
		}

		/// <summary>
		/// Gets or sets the ID of "My Requests" ID link.
		/// </summary>
		/// <value>The ID of "My Requests" ID link.</value>
		[DefaultValue("")]
		[RequiredProperty]
		[ElementReference]
		[ClientProperty]
		[ClientPropertyName("myRequestsLink")]
		public string MyRequestsLinkID
		{
			get { return ViewStateAccessor.GetValue<string>("MyRequestsLinkID", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("MyRequestsLinkID", value); }
		}

		/// <summary>
		/// Gets or sets the name of the control that is used as the count of the user's requests.
		/// </summary>
		/// <value>The name of the control that is used as the count of the user's requests.</value>
		[DefaultValue("")]
		[RequiredProperty]
		[ElementReference]
		[ClientProperty]
		[ClientPropertyName("myRequestsCountLabel")]
		public string MyRequestsCountLabelID
		{
			get { return ViewStateAccessor.GetValue<string>("MyRequestsCountLabelID", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("MyRequestsCountLabelID", value); }
		}

		/// <summary>
		/// Gets or sets the name of the pending approvals panel control.
		/// </summary>
		/// <value>The name of the pending approvals panel control.</value>
		[DefaultValue("")]
		[RequiredProperty]
		[ElementReference]
		[ClientProperty]
		[ClientPropertyName("pendingApprovalsPanel")]
		public string PendingApprovalsPanelID
		{
			get { return ViewStateAccessor.GetValue<string>("PendingApprovalsPanelID", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("PendingApprovalsPanelID", value); }
		}

		/// <summary>
		/// Gets or sets the name of the pending approvals text panel control.
		/// </summary>
		/// <value>The name of the pending approvals text panel control.</value>
		[DefaultValue("")]
		[RequiredProperty]
		[ElementReference]
		[ClientProperty]
		[ClientPropertyName("pendingApprovalsTextPanel")]
		public string PendingApprovalsTextPanelID
		{
			get { return ViewStateAccessor.GetValue<string>("PendingApprovalsTextPanelID", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("PendingApprovalsTextPanelID", value); }
		}
	}
}
