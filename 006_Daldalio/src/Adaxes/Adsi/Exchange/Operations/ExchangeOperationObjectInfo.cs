/*
 * Resolves which directory object actually holds the mailbox for an Exchange operation. It handles
 * the linked-mailbox case, where the target is a master account. Both results are fixed at
 * construction.
 */
using System.DirectoryServices;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	/// <summary>
	/// Stores information about an object on which Exchange operation will be or is performed.
	/// </summary>
	internal class ExchangeOperationObjectInfo
	{
		private readonly IAdmObject mailboxAccount;
		private readonly IAdmObject masterAccount;

		public ExchangeOperationObjectInfo(IAdmObject targetObject)
		{
			mailboxAccount = targetObject;

			var linkedExchangeObject = targetObject as Interop.Adsi.Exchange.IAdmExchangeMailOps2;
			// Objects without mail operations, and objects that aren't master accounts, stay as
			// their own mailbox account, and MasterAccount stays null.
			if (linkedExchangeObject == null
				|| linkedExchangeObject.RecipientLocation != Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_MASTERACCOUNT)
			{
				return;
			}

			var linkedMailboxSearchResult = AdmExchangeHelper.SearchLinkedMailbox(targetObject);
			// If no linked mailbox is found, the master account is kept as the mailbox account.
			if (linkedMailboxSearchResult != null)
			{
				IAdmObject linkedMailboxAccount = AdmObjectBinder.BindToObject(linkedMailboxSearchResult);
				mailboxAccount = linkedMailboxAccount;
				masterAccount = targetObject;
			}
		}

		public IAdmObject MailboxAccount 
		{
			get 
			{
				return mailboxAccount;
			}
		}

		public IAdmObject MasterAccount 
		{
			get 
			{
				return masterAccount;
			}
		}
	}
}
