/*
 * Renders a link that opens a dialog listing an approval request's approvers, with links to send
 * mail to them and to resend approval notifications, all handled by a client component.
 * CreateChildControls builds the link and the dialog, then PopulateApproversDialog fills the
 * dialog. Every public property calls EnsureChildControls first, so it can be set before the child
 * tree exists, and it stores its value on a child control. BuildScriptDescriptor gives the client
 * the mail page, the return URL, and the callback handler, operation and request id for the notify
 * call.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ApprovalRequests.Controls;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using System.Web.UI;
using System.Text;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Security;
using System.Web.UI.WebControls;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.ApprovalRequests.Controls
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ApprovalRequests/RequestApproversViewer.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.RequestApproversViewer")]
	public class RequestApproversViewer : ScriptControlBase, IRequestApproversViewer, INamingContainer
	{
		/// <summary>
		/// Every other class name appends a suffix to this root, and BuildCssClass adds the root
		/// itself to the outer div. For example, the view link gets 'requestApproversViewer-link
		/// link'.
		/// </summary>
		private const string defaultCssClass = "requestApproversViewer";

		private const string viewApproversLinkCssClass = defaultCssClass + "-link";
		private const string viewApproversDialogCssClass = defaultCssClass + "-dialog";
		private const string viewApproversListBoxCssClass = defaultCssClass + "-listBox";
		private const string sendMailLinkCssClass = defaultCssClass + "-sendMailLink";
		private const string sendNotificationLinkCssClass = defaultCssClass + "-sendNotificationLink";
		private const string loadingPanelCssClass = defaultCssClass + "-loadingPanel";

		private HyperLink viewApproversLink;
		private InfoDialog dialog;
		private ViewRequestApproversListBox approversListBox;
		private Panel linkPanel;
		private Panel sendMailLinkPanel;
		private Panel sendNotifToApproversLinkPanel;

		/// <summary>
		/// The request id lives on the list box, so the dialog list and the callback arguments
		/// built in BuildScriptDescriptor read the same value.
		/// </summary>
		public string ApprovalRequestId
		{
			get {
				EnsureChildControls();
				return approversListBox.ApprovalRequestId;
			}

			set {
				EnsureChildControls();
				approversListBox.ApprovalRequestId = value;
			}
		}

		public string Text
		{
			get {
				EnsureChildControls();
				return viewApproversLink.Text;
			}

			set {
				EnsureChildControls();
				viewApproversLink.Text = value;
			}
		}

		/// <summary>
		/// Dertermines visibility of link panel
		/// </summary>
		public bool ShowSendMailLinks
		{
			get {
				EnsureChildControls();
				return linkPanel.Visible;
			}

			// The send-notification panel sits inside linkPanel, so hiding linkPanel also hides
			// the resend link, whatever ShowSendNotificationLink says.
			set {
				EnsureChildControls();
				linkPanel.Visible = value;
			}
		}

		/// <summary>
		/// Also decides which link panel RenderContents marks as last.
		/// </summary>
		public bool ShowSendNotificationLink
		{
			get {
				EnsureChildControls();
				return sendNotifToApproversLinkPanel.Visible;
			}

			set {
				EnsureChildControls();
				sendNotifToApproversLinkPanel.Visible = value;
			}
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor) {
			if (descriptor == null) { throw new ArgumentNullException("descriptor"); }

			base.BuildScriptDescriptor(descriptor);

			// ResolveClientUrl turns the app-relative path into one the browser can use from this
			// page. returnUrl is the current request's raw URL, query string included.
			descriptor.AddProperty("sendMailPage", ResolveClientUrl("~/SendMail.aspx"));
			descriptor.AddProperty("returnUrl", Context.Request.RawUrl);
			descriptor.AddProperty("callbackRequestHandlerKey", "ApprovalRequestHandler");
			descriptor.AddProperty("callbackOperationName", "NotifyApprovers");

			// A null or empty request id leaves the argument dictionary empty instead of adding a
			// null entry. The ordinal comparer makes key lookups case-sensitive.
			var callbackOperationArguments = new Dictionary<string, object>(StringComparer.Ordinal);
			if (!string.IsNullOrEmpty(ApprovalRequestId))
			{
				callbackOperationArguments.Add("ApprovalRequestId", ApprovalRequestId);
			}
			descriptor.AddProperty("callbackOperationArguments", callbackOperationArguments);
		}

		#region ScriptControlBase overrides
		protected override HtmlTextWriterTag TagKey
		{
			get => HtmlTextWriterTag.Div;
		}

		protected override void CreateChildControls() {
			base.CreateChildControls();


			// viewApproversLink
			viewApproversLink = new HyperLink();
			viewApproversLink.ID = "ViewApproversLink";
			Controls.Add(viewApproversLink);

			viewApproversLink.CssClass = viewApproversLinkCssClass + " link";
			// 'javascript:{}' keeps a click from navigating, so the click is left to client
			// script.
			viewApproversLink.NavigateUrl = "javascript:{}";

			// dialog
			dialog = new InfoDialog();
			dialog.ID = "ViewApproversDialog";
			Controls.Add(dialog);

			// Sizes are fixed pixel values, and the list box added in PopulateApproversDialog is
			// 550 by 270 inside this 570 by 368 dialog.
			dialog.DialogWidth = 570;
			dialog.DialogHeight = 368;
			dialog.CssClass = viewApproversDialogCssClass;
			dialog.Title = global::Resources.ApprovalRequestsStrings.RequestApprovers;

			// This call must follow the dialog's creation, because PopulateApproversDialog adds
			// everything to dialog.ContentPanel.
			PopulateApproversDialog();
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder) {
			if (cssClassBuilder == null) { throw new ArgumentNullException("cssClassBuilder"); }

			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		protected override void RenderContents(HtmlTextWriter writer) {
			if (writer == null) { throw new ArgumentNullException("writer"); }

			// Exactly one panel gets 'last': the resend panel when it is shown, otherwise the
			// send-mail panel. In that case the send-mail panel is the only item and becomes 'item
			// first last'.
			if (ShowSendNotificationLink)
			{
				sendNotifToApproversLinkPanel.CssClass += " last";
			}
			else
			{
				sendMailLinkPanel.CssClass += " last";
			}

			base.RenderContents(writer);
		}

		/// <summary>
		/// Builds the dialog body in document order: a hidden loading panel, the approvers list
		/// box, then a menu panel holding the send-mail item and the resend-notification item.
		/// </summary>
		private void PopulateApproversDialog() {
			// loadingPanel
			LoadingPanel loadingPanel = new LoadingPanel();
			loadingPanel.ID = "LPanel";
			dialog.ContentPanel.Controls.Add(loadingPanel);

			// The panel is hidden with CSS visibility rather than Visible=false. It is therefore
			// still rendered, and client script can reveal it.
			loadingPanel.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
			loadingPanel.CssClass = loadingPanelCssClass + " loadingPanel";
			loadingPanel.Text = global::Resources.Strings.Sending;


			// approversListBox
			approversListBox = new ViewRequestApproversListBox();
			dialog.ContentPanel.Controls.Add(approversListBox);

			approversListBox.CssClass = viewApproversListBoxCssClass + " pane";

			approversListBox.Width = 550;
			approversListBox.Height = 270;


			// linkPanel
			linkPanel = new Panel();
			linkPanel.ID = "LinkPanel";
			dialog.ContentPanel.Controls.Add(linkPanel);

			linkPanel.CssClass = "menu";

			// sendMailLinkPanel
			sendMailLinkPanel = new Panel();
			sendMailLinkPanel.ID = "SendMailLinkPanel";
			linkPanel.Controls.Add(sendMailLinkPanel);

			sendMailLinkPanel.CssClass = "item first";

			// sendMailLink
			HyperLink sendMailLink = new HyperLink();
			sendMailLink.ID = "SendMailLink";
			sendMailLinkPanel.Controls.Add(sendMailLink);

			sendMailLink.Text = global::Resources.ApprovalRequestsStrings.SendMailLinkText;
			sendMailLink.CssClass = sendMailLinkCssClass + " link";
			sendMailLink.NavigateUrl = "javascript:{}";



			// sendNotifToApproversLinkPanel
			sendNotifToApproversLinkPanel = new Panel();
			sendNotifToApproversLinkPanel.ID = "SendNotifToApproversLinkPanel";
			linkPanel.Controls.Add(sendNotifToApproversLinkPanel);

			sendNotifToApproversLinkPanel.CssClass = "item";

			// sendNotifToApproversLink
			HyperLink sendNotifToApproversLink = new HyperLink();
			sendNotifToApproversLink.ID = "SendNotifToApproversLink";
			sendNotifToApproversLinkPanel.Controls.Add(sendNotifToApproversLink);

			sendNotifToApproversLink.Text = global::Resources.ApprovalRequestsStrings.ResendNotificationToApproversLinkText;
			sendNotifToApproversLink.CssClass = sendNotificationLinkCssClass + " link";
			sendNotifToApproversLink.NavigateUrl = "javascript:{}";
		}
		#endregion ScriptControlBase overrides

		#region IControl events
		/// <summary>
		/// The explicit IControl events forward to the ASP.NET control events, so handlers attached
		/// through the interface run in the normal page lifecycle.
		/// </summary>
		event EventHandler IControl.Init
		{
			add => Init += value;
			remove => Init -= value;
		}

		event EventHandler IControl.Load
		{
			add => Load += value;
			remove => Load -= value;
		}

		event EventHandler IControl.PreRender
		{
			add => PreRender += value;
			remove => PreRender -= value;
		}
		#endregion IControl events
	}
}
