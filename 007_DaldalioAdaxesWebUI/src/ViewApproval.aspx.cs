using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ApprovalRequests;
using Daldalio.Adaxes.Web.ApprovalRequests.Controls;
using Daldalio.Adaxes.Web.ApprovalRequests.Pages;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.ApprovalRequests.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.ApprovalRequests.Controls;
using Daldalio.Adaxes.Web.Utils;
using HyperLink = System.Web.UI.WebControls.HyperLink;
using Image = System.Web.UI.WebControls.Image;
using Label = System.Web.UI.WebControls.Label;

namespace Daldalio.Adaxes.Web.UI
{
	/// <summary>
	/// Displays details of a <see cref="PersistentObjects.AdmApprovalRequest">
	/// PersistentObjects.AdmApprovalRequest</see> object specified by a GUID in the
	/// query string. Allows approving, denying or cancelling a request if it is
	/// allowed.
	/// </summary>
	public class ViewApproval: PageBase, IViewApprovalPage, IQueryStringStateClient
	{
		protected global::Daldalio.Adaxes.Web.UI.Common.UserControls.SimpleNavigationPanel NavPanel;
		protected global::System.Web.UI.WebControls.Panel ApprovalRequestDetailsPanel;
		protected global::System.Web.UI.WebControls.Image RequestTypeImage;
		protected global::Daldalio.Adaxes.Web.UI.Common.Controls.OperationDescriptionViewer XmlDescriptionViewer;
		protected global::System.Web.UI.WebControls.Label PlainDescriptionLabel;
		protected global::System.Web.UI.WebControls.Image RequestorIconImage;
		protected global::System.Web.UI.WebControls.HyperLink RequestorNameLink;
		protected global::System.Web.UI.WebControls.Label RequestorNameLabel;
		protected global::System.Web.UI.WebControls.Label RequestDateLabel;
		protected global::System.Web.UI.WebControls.Image ProcessorIconImage;
		protected global::System.Web.UI.WebControls.HyperLink ProcessorNameLink;
		protected global::System.Web.UI.WebControls.Label ProcessorNameLabel;
		protected global::System.Web.UI.WebControls.Label RequestStatusLabel;
		protected global::System.Web.UI.WebControls.Label ReasonLabel;
		protected global::Daldalio.Adaxes.Web.UI.ApprovalRequests.Controls.RequestApproversViewer ApproversViewer;
		protected global::System.Web.UI.WebControls.Panel ApproveDenyPanel;
		protected global::System.Web.UI.WebControls.Button ApproveButton;
		protected global::System.Web.UI.WebControls.Button DenyButton;
		protected global::System.Web.UI.WebControls.TextBox DenialReasonTextBox;
		protected global::Daldalio.Adaxes.Web.UI.Common.Controls.CueTextExtender DenialReasonCueExtender;
		protected global::System.Web.UI.WebControls.Panel CancelPanel;
		protected global::System.Web.UI.WebControls.Button CancelButton;
		protected global::System.Web.UI.WebControls.TextBox CancellationReasonTextBox;
		protected global::Daldalio.Adaxes.Web.UI.Common.Controls.CueTextExtender CancellationReasonCueExtender;

		/// <summary>
		/// Gets a value indicating whether the panel composed of two buttons Approve and Deny
		/// should be shown.
		/// </summary>
		public bool DisplayApproveDenyPanel
		{
			get
			{
				return this.ApproveDenyPanel.Visible;
			}
			set
			{
				this.ApproveDenyPanel.Visible = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the request details panel
		/// should be shown.
		/// </summary>
		public bool DisplayApprovalRequestPanel
		{
			get
			{
				return this.ApprovalRequestDetailsPanel.Visible;
			}
			set
			{
				this.ApprovalRequestDetailsPanel.Visible = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the panel with the Cancel button
		/// should be shown.
		/// </summary>
		public bool DisplayCancelPanel
		{
			get
			{
				return this.CancelPanel.Visible;
			}
			set
			{
				this.CancelPanel.Visible = value;
			}
		}

		/// <summary>
		/// Gets the <see cref="IRequestApproversViewer"/> control. For more details on
		/// the <c>IRequestApproversViewer</c> see RequestApprovalsPresenter.
		/// </summary>
		public IRequestApproversViewer RequestApproversViewer
		{
			get
			{
				return this.ApproversViewer;
			}
		}

		/// <summary>
		/// Master page of the page.
		/// </summary>
		public new Skeleton Master
		{
			get
			{
				return (Skeleton)base.Master;
			}
		}

		/// <summary>
		/// Sets the reason, for which a request was denied or cancelled.
		/// </summary>
		/// <param name="reason">Denial or cancellation reason.</param>
		public void SetDenialCancellationReason(string reason)
		{
			// Encoded because the reason is free text typed by a user.
			this.ReasonLabel.Text = HttpUtility.HtmlEncode(reason);
		}

		/// <summary>
		/// Sets the requestor information.
		/// </summary>
		public void SetRequestorInfo(ApprovalRequestUserInfo userInfo)
		{
			SetUserInfo(userInfo, this.RequestorIconImage, this.RequestorNameLink, this.RequestorNameLabel);
		}

		/// <summary>
		/// Sets operation description.
		/// </summary>
		/// <param name="descriptionXml">Description in XML.</param>
		/// <param name="description">Description in plain text.</param>
		/// <param name="state">Approval state.</param>
		public void SetOperationDescription(string descriptionXml, string description, ADM_APPROVALSTATE_ENUM state)
		{
			Daldalio.Adaxes.Web.UI.ApprovalRequests.UserControls.ApprovalStateInfo stateInfo =
				Daldalio.Adaxes.Web.UI.ApprovalRequests.UserControls.ApprovalStateInfo.Create(state);

			this.RequestTypeImage.ImageUrl =
				VirtualPathUtility.Combine(this.RequestTypeImage.ImageUrl, stateInfo.SmallIcon);
			this.RequestTypeImage.AlternateText = stateInfo.Title;

			this.RequestStatusLabel.Text = stateInfo.Title;

			this.PlainDescriptionLabel.Text = HttpUtility.HtmlEncode(description);

			// The XML viewer is shown first; the failure handler subscribed below switches to the
			// plain label, so the plain text is set beforehand.
			this.XmlDescriptionViewer.Visible = true;
			this.PlainDescriptionLabel.Visible = false;
			// The handler is subscribed before DescriptionXml is set so a parse failure raised
			// while it is assigned is not missed.
			this.XmlDescriptionViewer.XmlParsingFailed += XmlDescriptionViewer_XmlParsingFailed;
			this.XmlDescriptionViewer.DescriptionXml = descriptionXml;
		}

		/// <summary>
		/// Sets the information about the user who processed the request.
		/// </summary>
		public void SetRequestProcessorInfo(ApprovalRequestUserInfo userInfo)
		{
			SetUserInfo(userInfo, this.ProcessorIconImage, this.ProcessorNameLink, this.ProcessorNameLabel);
		}

		/// <summary>
		/// Sets the approval request's date and time. The date is displayed using
		/// short formatting, without hours and minutes.
		/// </summary>
		public void SetRequestDate(DateTime value)
		{
			this.RequestDateLabel.Text = FormattedMessageUtils.ConvertDateToShortString(value);
		}

		public string QueryStringControlKey
		{
			get
			{
				return null;
			}
		}

		public void LoadQueryStringState(NameValueCollection state, bool forAsyncNavigating)
		{
		}

		public void SaveQueryStringState(NameValueCollection state, bool forAsyncNavigating)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state");
			}

			// The guid is kept only on full navigation; async navigation keeps the current URL
			// state.
			if (!forAsyncNavigating)
			{
				// save Adaxes object GUID, 
				// because the GUID is used to load and display the current approval request
				if (!string.IsNullOrEmpty(this.Request.QueryString["guid"]))
				{
					state.Add("guid", this.Request.QueryString["guid"]);
				}
			}
		}

		#region Protected interface

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Registration lets SaveQueryStringState copy the request guid into the page's
			// query-string state.
			this.RegisterRequiresQueryStringState(this);

			this.ApproveButton.Click += ApproveButton_Click;
			this.DenyButton.Click += DenyButton_Click;
			this.CancelButton.Click += CancelButton_Click;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The presenter decides which panels are visible and fills them, using the
			// IViewApprovalPage setters.
			this.Presenter.Load();
		}

		protected override bool IsPageComponentEnabled
		{
			get
			{
				return WebInterfaceSection.ReadOnlyInstance.ApprovalsComponent.Enabled;
			}
		}

		protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
		{
			if (files == null)
			{
				throw new ArgumentNullException("files");
			}

			base.BuildRequiredCssFilesCollection(files);

			files.Add("ApprovalsPage.css");
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			this.Title = string.Format(CultureInfo.CurrentCulture, global::Resources.Strings.TitleTemplate, GetLocalResourceObject("ApprovalRequest"));

			this.NavPanel.Name = (string)GetLocalResourceObject("ApprovalRequest");
			this.ApproveButton.Text = global::Resources.ApprovalRequestsStrings.Approve;
			this.DenyButton.Text = global::Resources.ApprovalRequestsStrings.Deny;
			this.DenialReasonCueExtender.CueText = global::Resources.ApprovalRequestsStrings.TypeDenialReason;
			this.CancellationReasonCueExtender.CueText = global::Resources.ApprovalRequestsStrings.TypeCancellationReason;
			CancelButton.Text = global::Resources.Strings.Cancel;
		}

		#endregion Protected interface

		#region Private interface

		/// <summary>
		/// Gets an instance of the presenter which actually handles the
		/// events of the current user control.
		/// </summary>
		ViewApprovalPagePresenter Presenter
		{
			get
			{
				// Created on first use and kept for the rest of the request.
				return this.presenter ??
					(this.presenter = new ViewApprovalPagePresenter(this));
			}
		}

		private ViewApprovalPagePresenter presenter;

		/// <summary>
		/// Sets the user icon, name and status to the corresponding controls.
		/// </summary>
		private static void SetUserInfo(
			ApprovalRequestUserInfo userInfo,
			Image iconImg, HyperLink nameLink, Label nameLabel)
		{
			// No user info hides all three controls; info without ObjectInfo shows "N/A" and the
			// unavailable icon.
			if (userInfo == null)
			{
				iconImg.Visible = false;
				nameLink.Visible = false;
				nameLabel.Visible = false;

				return;
			}

			if (userInfo.ObjectInfo == null)
			{
				nameLink.Visible = false;
				nameLabel.Text = global::Resources.Strings.NA;
				iconImg.ImageUrl =
					CommonImages.BuildObjectTypeIconUrl("object.unavailable.png");

				return;
			}

			iconImg.ImageUrl = CommonImages.BuildObjectTypeIconUrl(
				userInfo.ObjectInfo.Icons.Small);

			// Scheduled tasks are shown as plain text because a link would lead to a page that
			// cannot show them.
			if (StringComparer.OrdinalIgnoreCase.Equals(userInfo.ObjectInfo.ObjectType, "adm-ScheduledTask"))
			{
				// there is no standalone regular (non-detail) page for a scheduled task object
				// disable link to avoid navigation exceptions
				nameLink.Visible = false;
				nameLabel.Text = HttpUtility.HtmlEncode(userInfo.ObjectInfo.Name);
			}
			else
			{
				// build hyperlink to the directory object
				nameLink.NavigateUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx",
					"path", userInfo.ObjectInfo.Path.ToString());
				nameLink.Text = HttpUtility.HtmlEncode(userInfo.ObjectInfo.Name);
				if (userInfo.UpnName != null)
				{
					nameLabel.Visible = true;
					// The label may contain markup, so the UPN text is encoded separately and the
					// non-breaking space is added after.
					nameLabel.Text = "&nbsp;" + HttpUtility.HtmlEncode(string.Format(CultureInfo.CurrentCulture, global::Resources.Strings.BracketsTemplate, userInfo.UpnName));
				}
				else
				{
					nameLabel.Visible = false;
				}
			}
		}

		#region Event handlers

		/// <summary>
		/// Called if the XmlDescriptionViewer control fails to parse XML requested.
		/// Switches to displaying the plain description.
		/// </summary>
		void XmlDescriptionViewer_XmlParsingFailed(object sender, EventArgs e)
		{
			this.XmlDescriptionViewer.Visible = false;
			this.PlainDescriptionLabel.Visible = true;
		}

		/// <summary>
		/// Occurs when a user clicks the Cancel button.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">Details of the event args.</param>
		private void CancelButton_Click(object sender, EventArgs e)
		{
			// Skips the action if page validators failed.
			if (!this.Page.IsValid)
			{
				return;
			}

			this.Presenter.CancelRequest(this.CancellationReasonTextBox.Text);
		}

		/// <summary>
		/// Occurs when a user clicks the Deny button.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">Details of the event args.</param>
		private void DenyButton_Click(object sender, EventArgs e)
		{
			if (!this.Page.IsValid)
			{
				return;
			}

			this.Presenter.DenyRequest(this.DenialReasonTextBox.Text);
		}

		/// <summary>
		/// Occurs when a user clicks the Approve button.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">Details of the event args.</param>
		private void ApproveButton_Click(object sender, EventArgs e)
		{
			if (!this.Page.IsValid)
			{
				return;
			}

			this.Presenter.ApproveRequest();
		}

		#endregion Event handlers

		#endregion Private interface
	}
}
