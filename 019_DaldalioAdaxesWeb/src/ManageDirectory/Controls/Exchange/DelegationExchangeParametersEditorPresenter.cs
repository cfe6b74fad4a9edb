/*
 * Drives the delegation part of an Exchange mail-parameters editor, which holds three trustee
 * lists: Send As, Send On Behalf Of and Full Access. ConfigureVisibility shows each panel
 * according to the configuration and the object type. ApplyAccessControlRestrictions enables each
 * list box only when its matching operation is allowed. LoadFromParametersCore fills the lists
 * from the parameters, and SaveToParametersCore writes back only the lists that are both shown and
 * enabled. Full Access applies only to mailbox parameters, and a failure while loading it is kept
 * as an error message that later blocks saving that list.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Resources;


namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Presenter for <see cref="DelegationExchangeParametersEditorPresenter._IDelegationExchangeParametersEditor"/>.
	/// </summary>
	internal class DelegationExchangeParametersEditorPresenter : ExchangeParametersEditorPresenter
	{


		#region Construction

		public DelegationExchangeParametersEditorPresenter(_IDelegationExchangeParametersEditor view)
			: base(view)
		{
		}

		#endregion


		#region Event handlers

		/// <summary>
		/// Each list is written only when its panel is visible and its list box is enabled, so a
		/// hidden or read-only list leaves its parameter as it was. Visibility comes from
		/// ConfigureVisibility and the Enabled flag from ConfigureEditPermission.
		/// </summary>
		protected override void SaveToParametersCore(IAdmExchangeMailParameters parameters)
		{
			if (View.SendAsPanel.Visible && View.SendAsListBox.Enabled)
			{
				SetSendAsParameters(parameters);
			}
			if (View.SendOnBehalfPanel.Visible && View.SendOnBehalfOfListBox.Enabled)
			{
				SetSendOnBehalfOfParameters(parameters);
			}
			if (View.FullAccessPanel.Visible && View.FullAccessListBox.Enabled)
			{
				SetFullAccessParameters(parameters);
			}
		}

		protected override void ConfigureVisibility(ExchangePropertiesElement configurationElement, MailParametersInfo mailParamsInfo)
		{
			if (configurationElement == null) { throw new ArgumentNullException("configurationElement"); }
			if (mailParamsInfo == null) { throw new ArgumentNullException("mailParamsInfo"); }

			base.ConfigureVisibility(configurationElement, mailParamsInfo);

			var delegationSettings = configurationElement.Delegation;
			// Mailboxes may show all three panels. Mail-enabled groups may show Send As and Send
			// On Behalf Of, but their Full Access panel is not changed here. Any other parameter
			// type keeps whatever visibility the base call left on all three panels.
			if (mailParamsInfo.MailParameterType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX)
			{
				View.SendAsPanel.Visible = delegationSettings.SendAsEnabled;
				View.SendOnBehalfPanel.Visible = delegationSettings.SendOnBehalfOfEnabled;
				View.FullAccessPanel.Visible = delegationSettings.FullAccessEnabled;
			}
			else if (mailParamsInfo.MailParameterType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP)
			{
				View.SendAsPanel.Visible = delegationSettings.SendAsEnabled;
				View.SendOnBehalfPanel.Visible = delegationSettings.SendOnBehalfOfEnabled;
			}
		}

		protected override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
		{
			if (allowedOperations == null) { throw new ArgumentNullException("allowedOperations"); }

			// The base restrictions run first, and then each of the three list boxes is enabled
			// according to the allowed operations.
			base.ApplyAccessControlRestrictions(allowedOperations);
			ConfigureEditPermission(allowedOperations);
		}

		protected override void LoadFromParametersCore(IAdmExchangeMailParameters parameters)
		{
			// The Send As and Send On Behalf Of lists are filled even when their panels are
			// hidden. Full Access is read only when its panel is visible, so a hidden panel skips
			// the separate rights lookup.
			FillSendAsListBox(parameters);
			FillSendOnBehalfListBox(parameters);
			if (View.FullAccessPanel.Visible)
			{
				FillFullAccessListBox(parameters);
			}
		}

		#endregion


		#region Properties

		/// <summary>
		/// Gets the instance of <see cref="_IDelegationExchangeParametersEditor"/> interface used by this presenter.
		/// </summary>
		protected _IDelegationExchangeParametersEditor View
		{
			// The cast relies on the view passed to the constructor, which is typed as this
			// interface.
			get { return (_IDelegationExchangeParametersEditor)base.View; }
		}

		#endregion


		#region Auxiliary

		/// <summary>
		/// Fills list box of senders in Send As panel.
		/// </summary>
		private void FillSendAsListBox(IAdmExchangeMailParameters parameters)
		{
			DirectoryObjectReference[] senders = DirectoryObjectReference.GetDirectoryObjectReferences(parameters.SendAs);
			View.SendAsListBox.LoadItems(senders);
		}

		/// <summary>
		/// Fills list box of senders in Send On Behalf Of panel.
		/// </summary>
		private void FillSendOnBehalfListBox(IAdmExchangeMailParameters parameters)
		{
			DirectoryObjectReference[] senders = DirectoryObjectReference.GetDirectoryObjectReferences(parameters.GrantSendOnBehalfTo);
			View.SendOnBehalfOfListBox.LoadItems(senders);
		}

		/// <summary>
		/// Fills list box of full access parameters.
		/// </summary>
		private void FillFullAccessListBox(IAdmExchangeMailParameters parameters)
		{
			// Non-mailbox parameters have no mailbox rights, so the Full Access list is left
			// untouched.
			IAdmExchangeMailboxParameters mailboxParameters = parameters as IAdmExchangeMailboxParameters;
			if (mailboxParameters == null)
			{
				return;
			}

			try
			{
				IAdmObjectReference[] refs = mailboxParameters.MailboxRights.GetTrusteesGrantedRights(ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS);
				DirectoryObjectReference[] dirObjects = DirectoryObjectReference.GetDirectoryObjectReferences(refs);
				View.FullAccessListBox.LoadItems(dirObjects);
			}
			catch (DirectoryComException exception)
			{
				// A failed rights read is recorded on the panel instead of being thrown.
				// SetFullAccessParameters checks this message and skips saving when it is set.
				View.FullAccessEditorPanel.ErrorMessage = exception.Message;
			}
		}

		/// <summary>
		/// Each list box's Enabled flag mirrors one operation. For example, a set holding only
		/// ADM_EXCHANGEOPS_SET_SEND_AS enables Send As and disables the other two lists, which
		/// SaveToParametersCore then skips.
		/// </summary>
		private void ConfigureEditPermission(HashSet<ADM_EXCHANGEOPS_ENUM> allowToEditParameters)
		{
			View.SendAsListBox.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SEND_AS);
			View.SendOnBehalfOfListBox.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_GRANT_SEND_ON_BEHALF_TO);
			View.FullAccessListBox.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_RIGHTS);
		}

		private void SetSendAsParameters(IAdmExchangeMailParameters parameters)
		{
			// The collection is read from the parameters, edited by the list box, and then
			// assigned back, so the parameters object receives the change through its setter.
			IAdmObjectReferenceModificationCollection collection = parameters.SendAs;
			View.SendAsListBox.SaveItems(collection);
			parameters.SendAs = collection;
		}

		private void SetSendOnBehalfOfParameters(IAdmExchangeMailParameters parameters)
		{
			// This follows the same read, edit and assign-back sequence as SetSendAsParameters,
			// applied to GrantSendOnBehalfTo.
			IAdmObjectReferenceModificationCollection collection = parameters.GrantSendOnBehalfTo;
			View.SendOnBehalfOfListBox.SaveItems(collection);
			parameters.GrantSendOnBehalfTo = collection;
		}

		private void SetFullAccessParameters(IAdmExchangeMailParameters parameters)
		{
			IAdmExchangeMailboxParameters mailboxParameters = parameters as IAdmExchangeMailboxParameters;
			if (mailboxParameters == null)
			{
				return;
			}

			// An error message here means the list never loaded the current trustees, so its items
			// are not written as the Full Access trustees.
			if (String.IsNullOrEmpty(View.FullAccessEditorPanel.ErrorMessage))
			{
				IAdmExchangeMailboxRights rights = mailboxParameters.MailboxRights;
				IAdmObjectReference[] trustees = View.FullAccessListBox.GetItems();
				// The list box items are passed as the trustees granted Full Access, and the
				// rights object is then assigned back to MailboxRights.
				rights.SetTrusteesGrantedRights(trustees, ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS);
				mailboxParameters.MailboxRights = rights;
			}
		}

		#endregion


		/// <summary>
		/// Exposes elements of the View that are required for this Presenter.
		/// </summary>
		public interface _IDelegationExchangeParametersEditor : IExchangeParametersEditor
		{
			/// <summary>
			/// Each right has a panel whose visibility ConfigureVisibility sets and a list box
			/// whose Enabled flag ConfigureEditPermission sets. Full Access also has an error panel
			/// that holds the message from a failed load.
			/// </summary>
			IPanel SendAsPanel { get; }
			ISelectDirectoryObjectListBox SendAsListBox { get; }
			IPanel SendOnBehalfPanel { get; }
			ISelectDirectoryObjectListBox SendOnBehalfOfListBox { get; }
			IPanel FullAccessPanel { get; }
			IErrorablePanel FullAccessEditorPanel { get; }
			ISelectDirectoryObjectListBox FullAccessListBox { get; }
		}
	}
}
