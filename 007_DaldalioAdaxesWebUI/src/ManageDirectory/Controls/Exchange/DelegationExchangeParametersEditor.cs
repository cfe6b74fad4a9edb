/*
 * Builds an editor for three mailbox delegation rights: Send As, Send on Behalf Of and Full
 * Access. Each right gets its own panel inside the base ContentPanel, holding a title, a
 * description and a directory-object list box. The presenter created in CreatePresenter reaches
 * these controls only through the explicit interface properties, and each property calls
 * EnsureChildControls first, so it never returns an unset field. All three panels start hidden,
 * and nothing in this class shows them again, so their visibility is set by callers of the panel
 * properties. NotifyRecipientChanged and ApplyExchangeVersionRestrictions push the recipient and
 * the version-dependent search settings into list boxes that already exist.
 */
using System;
using System.Text;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// User control for editing Exchange mailbox delegation parameters.
	/// </summary>
	public class DelegationExchangeParametersEditor : ExchangeParametersEditor, DelegationExchangeParametersEditorPresenter._IDelegationExchangeParametersEditor
	{
		/// <summary>
		/// Appended by BuildCssClass after the classes the base class adds.
		/// </summary>
		private const string DefaultCssClass = "delegationEditor";

		// Controls.
		private Panel sendAsPanel;
		private Panel sendOnBehalfOfPanel;
		private Panel fullAccessPanel;
		/// <summary>
		/// Only the Full Access section is wrapped in an ErrorablePanel, so only that section can
		/// have its description and list box replaced by an error message.
		/// </summary>
		private ErrorablePanel fullAccessEditorPanel;
		private SelectDirectoryObjectListBox sendAsListBox;
		private SelectDirectoryObjectListBox sendOnBehalfOfListBox;
		private SelectDirectoryObjectListBox fullAccessListBox;

		protected override IPresenter CreatePresenter()
		{
			return new DelegationExchangeParametersEditorPresenter(this);
		}

		protected override void NotifyRecipientChanged()
		{
			base.NotifyRecipientChanged();

			// The notification can arrive before the page lifecycle has created the children;
			// without this call the list box fields below would still be null.
			EnsureChildControls();

			// All three pickers work against the same target, the recipient's directory object.
			sendAsListBox.TargetObject = Recipient.DirectoryObject;
			sendOnBehalfOfListBox.TargetObject = Recipient.DirectoryObject;
			fullAccessListBox.TargetObject = Recipient.DirectoryObject;
		}

		#region Exchange Version Restrictions Applying

		/// <summary>
		/// Apply restrictions based on Exchange version.
		/// </summary>
		public override void ApplyExchangeVersionRestrictions(Adaxes.Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION exchangeVersion)
		{
			base.ApplyExchangeVersionRestrictions(exchangeVersion);

			EnsureChildControls();

			// Only Exchange 2007 widens the Send on Behalf Of picker to all user accounts across
			// forests; every other version restores the defaults from AddSendOnBehalfOfListBox.
			// Both branches set both properties, so a later call fully overrides an earlier one.
			if (exchangeVersion == Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007)
			{
				// Exchange 2007 SP2 server.

				sendOnBehalfOfListBox.LdapFilter = "alluseraccounts";
				sendOnBehalfOfListBox.SearchOnlyInCurrentForest = false;
			}
			else
			{
				sendOnBehalfOfListBox.LdapFilter = "mailboxmailenableduser";
				sendOnBehalfOfListBox.SearchOnlyInCurrentForest = true;
			}
		}

		#endregion

		#region Child Controls Management

		/// <summary>
		/// Like the other explicit properties below, this is reachable only through the presenter's
		/// interface and forces child creation before returning the field.
		/// </summary>
		IPanel DelegationExchangeParametersEditorPresenter._IDelegationExchangeParametersEditor.SendAsPanel
		{
			get
			{
				EnsureChildControls();
				return sendAsPanel;
			}
		}

		IPanel DelegationExchangeParametersEditorPresenter._IDelegationExchangeParametersEditor.SendOnBehalfPanel
		{
			get
			{
				EnsureChildControls();
				return sendOnBehalfOfPanel;
			}
		}

		IPanel DelegationExchangeParametersEditorPresenter._IDelegationExchangeParametersEditor.FullAccessPanel
		{
			get
			{
				EnsureChildControls();
				return fullAccessPanel;
			}
		}

		IErrorablePanel DelegationExchangeParametersEditorPresenter._IDelegationExchangeParametersEditor.FullAccessEditorPanel
		{
			get
			{
				EnsureChildControls();
				return fullAccessEditorPanel;
			}
		}

		ISelectDirectoryObjectListBox DelegationExchangeParametersEditorPresenter._IDelegationExchangeParametersEditor.SendAsListBox
		{
			get
			{
				EnsureChildControls();
				return sendAsListBox;
			}
		}

		ISelectDirectoryObjectListBox DelegationExchangeParametersEditorPresenter._IDelegationExchangeParametersEditor.SendOnBehalfOfListBox
		{
			get
			{
				EnsureChildControls();
				return sendOnBehalfOfListBox;
			}
		}

		ISelectDirectoryObjectListBox DelegationExchangeParametersEditorPresenter._IDelegationExchangeParametersEditor.FullAccessListBox
		{
			get
			{
				EnsureChildControls();
				return fullAccessListBox;
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Controls are added in this order, so the sections render as Send As, then Send on
			// Behalf Of, then Full Access.
			sendAsPanel = new Panel();
			ContentPanel.Controls.Add(sendAsPanel);

			// The Add helpers assign the list box fields, so they must run here before any
			// interface property or NotifyRecipientChanged reads them.
			AddSandAsListBox(sendAsPanel);

			sendOnBehalfOfPanel = new Panel();
			ContentPanel.Controls.Add(sendOnBehalfOfPanel);

			AddSendOnBehalfOfListBox(sendOnBehalfOfPanel);

			fullAccessPanel = new Panel();
			ContentPanel.Controls.Add(fullAccessPanel);

			AddFullAccessListBox(fullAccessPanel);

			// Sections are created hidden and stay hidden unless a caller of the panel properties
			// makes them visible.
			sendAsPanel.Visible = false;
			sendOnBehalfOfPanel.Visible = false;
			fullAccessPanel.Visible = false;
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			// The argument is checked before the base call, so a null builder fails here with the
			// parameter's name.
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}

		/// <summary>
		/// Send As and Full Access use the same principal dialog, titles and extra properties,
		/// while Send on Behalf Of uses the object dialog with an LDAP filter.
		/// </summary>
		private void AddSandAsListBox(Panel panel)
		{
			Panel sendAsTitle = CreateTitlePanel(ManageDirectoryStrings.SendAs, true);
			panel.Controls.Add(sendAsTitle);

			Panel sendAsMain = new Panel();
			panel.Controls.Add(sendAsMain);
			sendAsMain.CssClass = SelectObjectListBoxCssClass;

			AddDescription(sendAsMain, ManageDirectoryStrings.SendAsDescription);

            sendAsListBox = new SelectDirectoryObjectListBox();
			sendAsMain.Controls.Add(sendAsListBox);

			sendAsListBox.DialogPage = ResolveClientUrl("~/SelectPrincipal.aspx");
			sendAsListBox.DialogMultipleSelection = true;
			sendAsListBox.DialogFooterPanelVisible = true;
			sendAsListBox.DialogTitle = ManageDirectoryStrings.SelectTrustee;
			sendAsListBox.PageControlTitle = ManageDirectoryStrings.SelectUserOrSecurityGroup;
			sendAsListBox.TableWidth = 450;
			// Extra attributes requested for each object picked in the dialog.
			sendAsListBox.AdditionalProperties = new string[] { "mail", "userPrincipalName" };
		}

		private void AddSendOnBehalfOfListBox(Panel panel)
		{
            Panel sendOnBehalfOfTitle = CreateTitlePanel(ManageDirectoryStrings.SendOnBehalfOf, true);
			panel.Controls.Add(sendOnBehalfOfTitle);

			Panel sendOnBehalfOfMain = new Panel();
			panel.Controls.Add(sendOnBehalfOfMain);
			sendOnBehalfOfMain.CssClass = SelectObjectListBoxCssClass;

			AddDescription(sendOnBehalfOfMain, ManageDirectoryStrings.SendOnBehalfOfDescription);

            sendOnBehalfOfListBox = new SelectDirectoryObjectListBox();
			sendOnBehalfOfMain.Controls.Add(sendOnBehalfOfListBox);

			sendOnBehalfOfListBox.DialogPage = ResolveClientUrl("~/SelectObject.aspx");
			sendOnBehalfOfListBox.DialogMultipleSelection = true;
			sendOnBehalfOfListBox.DialogFooterPanelVisible = true;
			// These defaults match the non-2007 branch of ApplyExchangeVersionRestrictions, so the
			// picker is correct even if no version is ever applied.
			sendOnBehalfOfListBox.SearchOnlyInCurrentForest = true;
			sendOnBehalfOfListBox.LdapFilter = "mailboxmailenableduser";
			sendOnBehalfOfListBox.DialogTitle = ManageDirectoryStrings.SelectMailboxOrMailEnabledUser;
			sendOnBehalfOfListBox.PageControlTitle = ManageDirectoryStrings.SelectUser;
			// Unlike the other two pickers, this one also requests objectGuid and objectSid.
			sendOnBehalfOfListBox.AdditionalProperties = new string[] { "objectGuid", "objectSid", "mail", "userPrincipalName" };
			sendOnBehalfOfListBox.TableWidth = 450;
		}

		private void AddFullAccessListBox(Panel panel)
		{
            Panel fullAccessTitle = CreateTitlePanel(ManageDirectoryStrings.FullAccess, true);
			panel.Controls.Add(fullAccessTitle);

            // The title goes into the outer panel, but the description and list box go into the
            // ErrorablePanel's ContentPanel. Setting ErrorMessage therefore hides only them and
            // keeps the title visible.
            fullAccessEditorPanel = new ErrorablePanel();
			panel.Controls.Add(fullAccessEditorPanel);
			fullAccessEditorPanel.CssClass = SelectObjectListBoxCssClass;

			AddDescription(fullAccessEditorPanel.ContentPanel, ManageDirectoryStrings.FullAccessDescription);

            fullAccessListBox = new SelectDirectoryObjectListBox();
			fullAccessEditorPanel.ContentPanel.Controls.Add(fullAccessListBox);

			fullAccessListBox.DialogPage = ResolveClientUrl("~/SelectPrincipal.aspx");
			fullAccessListBox.DialogMultipleSelection = true;
			fullAccessListBox.DialogFooterPanelVisible = true;
			fullAccessListBox.DialogTitle = ManageDirectoryStrings.SelectTrustee;
			fullAccessListBox.PageControlTitle = ManageDirectoryStrings.SelectUserOrSecurityGroup;
			fullAccessListBox.TableWidth = 450;
			fullAccessListBox.AdditionalProperties = new string[] { "mail", "userPrincipalName" };
		}

		private static void AddDescription(Panel panel, string description)
		{
			// The local is named sendAsText but labels every section's description.
			Label sendAsText = new Label();
			panel.Controls.Add(sendAsText);
			sendAsText.Text = description;
			sendAsText.CssClass = DescriptionLabelCssClass;
		}

		#endregion
	}
}
