/*
 * Shows the delegation settings of an Exchange recipient read-only, as three rows of trustees:
 * Send As, Send On Behalf Of and Full Access. LoadParameters first sets each row's visibility from
 * the configuration and the parameter type, then fills only the visible rows. If reading the Full
 * Access rights fails, that row shows the error message in place of its list, and the edit link
 * can be hidden.
 */
using System;
using System.DirectoryServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Resources;


namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Presenter for <see cref="DelegationExchangeParametersViewerPresenter._IDelegationExchangeParametersViewer"/>.
	/// </summary>
	internal class DelegationExchangeParametersViewerPresenter : ExchangeParametersViewerPresenter<DelegationExchangeParametersViewerPresenter._IDelegationExchangeParametersViewer>
	{

		#region Construction

		public DelegationExchangeParametersViewerPresenter(_IDelegationExchangeParametersViewer view)
			: base(view)
		{
		}

		#endregion


		#region Actions

		public void LoadParameters(IAdmExchangeMailParameters parameters)
		{
			if (parameters == null) { throw new ArgumentNullException("parameters"); }

			ExchangePropertyDelegationElement delegationSettingsElement = View.ConfigurationElement.Delegation;
			ConfigVisibility(parameters, delegationSettingsElement);

			if (View.SendAsRow.Visible)
			{
				DirectoryObjectReference[] senders = DirectoryObjectReference.GetDirectoryObjectReferences(parameters.SendAs);
				View.SendAsRow.DisplayItems(senders);
			}
			if (View.SendOnBehalfOfRow.Visible)
			{
				DirectoryObjectReference[] senders = DirectoryObjectReference.GetDirectoryObjectReferences(parameters.GrantSendOnBehalfTo);
				View.SendOnBehalfOfRow.DisplayItems(senders);
			}

			if (View.FullAccessRow.Visible)
			{
				IAdmExchangeMailboxParameters mailboxParameters = parameters as IAdmExchangeMailboxParameters;
				// Only mailbox parameters have mailbox rights. Any other type returns here, after
				// the Send As and Send On Behalf Of rows are already filled.
				if (mailboxParameters == null) { return; }

				try
				{
					IAdmObjectReference[] rights = mailboxParameters.MailboxRights.GetTrusteesGrantedRights(ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS);
					DirectoryObjectReference[] trustees = DirectoryObjectReference.GetDirectoryObjectReferences(rights);
					View.FullAccessRow.DisplayItems(trustees);
				}
				catch (DirectoryComException exception)
				{
					// The failing row shows only the error text, without its link list or
					// separator.
					View.FullAccessRow.LinkListVisible = false;
					View.FullAccessRow.ErrorMessage = exception.Message;
					View.FullAccessRow.SeparatorVisible = false;
					// With neither of the other rows shown and Full Access unreadable, the view
					// has nothing left to edit, so the edit link is hidden. For example, a
					// configuration that enables only Full Access, combined with a rights error,
					// hides the link.
					if (!View.SendAsRow.Visible && !View.SendOnBehalfOfRow.Visible)
					{
						View.EditLinkVisible = false; // hide the edit link
					}
				}
			}
		}


		private void ConfigVisibility(IAdmExchangeMailParameters parameters, ExchangePropertyDelegationElement delegationSettingsElement)
		{
			// Mailbox parameters follow the configuration for all three rows, while mail group
			// parameters never show Full Access. Parameters of neither type leave row visibility
			// unchanged. Both checks run, so an object of both types ends with the group settings.
			if (parameters is IAdmExchangeMailboxParameters)
			{
				View.SendAsRow.Visible = delegationSettingsElement.SendAsEnabled;
				View.SendOnBehalfOfRow.Visible = delegationSettingsElement.SendOnBehalfOfEnabled;
				View.FullAccessRow.Visible = delegationSettingsElement.FullAccessEnabled;
			}
			if (parameters is IAdmExchangeMailGroupParameters)
			{
				View.SendAsRow.Visible = delegationSettingsElement.SendAsEnabled;
				View.SendOnBehalfOfRow.Visible = delegationSettingsElement.SendOnBehalfOfEnabled;
				View.FullAccessRow.Visible = false;
			}
		}

		#endregion




		#region Nested Types

		public interface _IDelegationExchangeParametersViewer : IExchangeParametersViewer
		{
			IExchangeIconLinkListRow SendAsRow { get; }
			IExchangeIconLinkListRow SendOnBehalfOfRow { get; }
			IExchangeIconLinkListRow FullAccessRow { get; }
		}

		#endregion
	}
}
