/*
 * Shows a group's message approval settings as read-only content, using two alternative panels.
 * One panel holds only a "disabled" message. The other holds a fixed "approved by moderator" flag,
 * followed by a table of moderators, trusted senders and notification mode. The class is the view
 * for MessageApprovalExchangeParametersViewerPresenter: LoadParameters hands the mailbox
 * parameters to the presenter, which reaches the panels, rows, link lists and the Notification
 * value through the explicitly implemented interface. Notification is only stored when set and is
 * turned into label text in OnPreRender, so it may be set at any point before rendering.
 */
using System;
using System.Text;
using System.Web;

using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using IAdmExchangeMailParameters = Daldalio.Adaxes.Interop.Adsi.Exchange.IAdmExchangeMailParameters;
using AdmExchangePolicyConstants = Daldalio.Adaxes.Interop.Adsi.Exchange.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM;
using IPresenter = Daldalio.Adaxes.Web.Common.IPresenter;
using IPanel = Daldalio.Adaxes.Web.Common.Controls.IPanel;
using ITableRow = Daldalio.Adaxes.Web.Common.Controls.ITableRow;
using IDirectoryObjectIconLinkList = Daldalio.Adaxes.Web.Common.Controls.IDirectoryObjectIconLinkList;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	public class MessageApprovalExchangeParametersViewer : 
		ExchangeParametersViewer, 
		MessageApprovalExchangeParametersViewerPresenter._IMessageApprovalExchangeParametersViewer
	{
		private const string defaultCssClass = "messageApprovalViewer";
		private const string moderationEnabledTableCssClass = "messageApprovalViewer-modEnabledTbl";

		private Panel enabledMessageApprovalPanel;
		private DisabledParameterPanel disabledMessageApprovalPanel;

		private TableRow moderatorsRow;
		private DirectoryObjectIconLinkList moderatorsLinkList;
		
		private TableRow bypassModerationRow;
		private DirectoryObjectIconLinkList bypassModerationLinkList;

		private TableRow notificationRow;
		private Label notificationsLabel;

		/// <summary>
		/// Holds the notification mode set through the view interface. OnPreRender maps it to
		/// notificationsLabel text, and a value outside the three handled cases leaves the label
		/// text unchanged.
		/// </summary>
		private AdmExchangePolicyConstants notification;
		
		#region MessageApprovalExchangeParametersViewerPresenter._IMessageApprovalExchangeParametersViewer Members

		/// <summary>
		/// Each control getter below calls EnsureChildControls first, so the presenter can reach a
		/// panel or row before the page lifecycle would otherwise build the children.
		/// </summary>
		IPanel MessageApprovalExchangeParametersViewerPresenter._IMessageApprovalExchangeParametersViewer.EnabledMessageApprovalPanel
		{
			get 
			{
				EnsureChildControls();
				return enabledMessageApprovalPanel; 
			}
		}

		IPanel MessageApprovalExchangeParametersViewerPresenter._IMessageApprovalExchangeParametersViewer.DisabledMessageApprovalPanel
		{
			get 
			{ 
				EnsureChildControls();
				return disabledMessageApprovalPanel; 
			}
		}

		ITableRow MessageApprovalExchangeParametersViewerPresenter._IMessageApprovalExchangeParametersViewer.ModeratorsRow
		{
			get 
			{
				EnsureChildControls();
				return moderatorsRow; 
			}
		}

		ITableRow MessageApprovalExchangeParametersViewerPresenter._IMessageApprovalExchangeParametersViewer.BypassModerationRow
		{
			get 
			{
				EnsureChildControls();
				return bypassModerationRow; 
			}
		}

		ITableRow MessageApprovalExchangeParametersViewerPresenter._IMessageApprovalExchangeParametersViewer.NotificationRow
		{
			get 
			{
				EnsureChildControls();
				return notificationRow; 
			}
		}

		IDirectoryObjectIconLinkList MessageApprovalExchangeParametersViewerPresenter._IMessageApprovalExchangeParametersViewer.ModeratorsLinkList
		{
			get 
			{ 
				EnsureChildControls();
				return moderatorsLinkList; 
			}
		}

		IDirectoryObjectIconLinkList 
			MessageApprovalExchangeParametersViewerPresenter._IMessageApprovalExchangeParametersViewer.BypassModerationLinkList
		{
			get 
			{ 
				EnsureChildControls();
				return bypassModerationLinkList; 
			}
		}

		/// <summary>
		/// Unlike the control getters this needs no EnsureChildControls, since it only stores a
		/// value that OnPreRender reads later.
		/// </summary>
		AdmExchangePolicyConstants MessageApprovalExchangeParametersViewerPresenter._IMessageApprovalExchangeParametersViewer.Notification
		{
			get
			{
				return notification;
			}
			set
			{
				notification = value;
			}
		}

		#endregion

		/// <summary>
		/// The presenter receives this viewer as its view, which is how it reaches the interface
		/// members above.
		/// </summary>
		protected override IPresenter CreatePresenter()
		{
			return new MessageApprovalExchangeParametersViewerPresenter(this);
		}

		/// <summary>
		/// Casts Presenter to the concrete type created by CreatePresenter and forwards the
		/// parameters to it.
		/// </summary>
		protected override void LoadParameters(IAdmExchangeMailParameters parameters)
		{
			((MessageApprovalExchangeParametersViewerPresenter)Presenter).LoadParameters(parameters);	
		}

		/// <summary>
		/// Builds both panels: disabledMessageApprovalPanel carries the fixed disabled text, while
		/// enabledMessageApprovalPanel nests two ExchangePropertiesTable instances, one for the
		/// moderation flag and a shifted one for the detail rows.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			disabledMessageApprovalPanel = new DisabledParameterPanel();
			this.Controls.Add(disabledMessageApprovalPanel);

			disabledMessageApprovalPanel.Message = global::Resources.ManageDirectoryStrings.MessageApprovalDisabled;

			enabledMessageApprovalPanel = new Panel();
			this.Controls.Add(enabledMessageApprovalPanel);

			ExchangePropertiesTable moderationEnabledTable = new ExchangePropertiesTable();
			enabledMessageApprovalPanel.Controls.Add(moderationEnabledTable);
			moderationEnabledTable.CssClass = moderationEnabledTableCssClass;

			ExchangeBooleanPropertyRow moderationEnabledRow = new ExchangeBooleanPropertyRow();
			moderationEnabledRow.CssClass = "firstRow";
			moderationEnabledRow.Name = global::Resources.ManageDirectoryStrings.MessagesToGroupApprovedByModerator;
			// Value is fixed to true because this row exists only inside the enabled panel.
			moderationEnabledRow.Value = true;
			moderationEnabledTable.AddRow(moderationEnabledRow, true);

			ExchangePropertiesTable messageApprovalTable = new ExchangePropertiesTable();
			enabledMessageApprovalPanel.Controls.Add(messageApprovalTable);
			messageApprovalTable.CssClass = "shiftedPanel";

			moderatorsLinkList = new DirectoryObjectIconLinkList();
			// The returned row is kept in a field so the presenter can reach it through
			// ModeratorsRow.
			moderatorsRow = messageApprovalTable.AddRow(global::Resources.ManageDirectoryStrings.Moderators, moderatorsLinkList, true, true); 
			// An empty moderator list displays the group owners text instead.
			moderatorsLinkList.EmptyMessage = global::Resources.ManageDirectoryStrings.GroupOwners;

			bypassModerationLinkList = new DirectoryObjectIconLinkList();
			bypassModerationRow = messageApprovalTable.AddRow(global::Resources.ManageDirectoryStrings.TrustedSenders, bypassModerationLinkList, true, true); 
			// The "<None>" text is HTML-encoded so its angle brackets display as characters rather
			// than being read as a tag if the message is written into markup.
			bypassModerationLinkList.EmptyMessage = 
				HttpUtility.HtmlEncode(String.Format("<{0}>", global::Resources.ManageDirectoryStrings.None));

			notificationsLabel = new Label();
			notificationRow = messageApprovalTable.AddRow(global::Resources.ManageDirectoryStrings.Notifications, notificationsLabel, true, false); 

			messageApprovalTable.Rows.Add(notificationRow);

			AddEditButton();
		}

		/// <summary>
		/// Throws ArgumentNullException on a null builder, then appends the base classes before
		/// messageApprovalViewer.
		/// </summary>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		/// <summary>
		/// The label text is chosen here, after the presenter has had the request to set
		/// Notification and before base rendering runs.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			switch (notification)
			{
				case AdmExchangePolicyConstants.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ALWAYS:
					notificationsLabel.Text = global::Resources.ManageDirectoryStrings.NotifyAllSenders;
					break;

				case AdmExchangePolicyConstants.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_NEVER:
					notificationsLabel.Text = global::Resources.ManageDirectoryStrings.DontNotify;
					break;

				case AdmExchangePolicyConstants.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_INTERNAL:
					notificationsLabel.Text = global::Resources.ManageDirectoryStrings.NotifySendersInOrganisation;
					break;
			}

			base.OnPreRender(e);
		}
	}
}
