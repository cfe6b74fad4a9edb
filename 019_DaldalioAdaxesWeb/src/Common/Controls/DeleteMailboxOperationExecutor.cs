/*
 * Deletes mailboxes for the selected user and inetOrgPerson objects, which replace the base's
 * default class list. Binding is narrowed to objects that also implement IAdmExchangeMailboxOps,
 * and the deletion result is added to the operation results.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	using System;
	using System.Collections.Generic;
	using Daldalio.Adaxes.Interop.Adsi.Exchange;
	using Daldalio.Adaxes.Web.Resources;

	public class DeleteMailboxOperationExecutor : SimpleExchangeTaskOperationExecutor
	{
		private static readonly HashSet<string> supportedObjectClasses = new HashSet<string>(
			new string[] { "user", "inetOrgPerson" }, StringComparer.OrdinalIgnoreCase);

		public override string StatusMessage
		{
			get { return CommonStrings.DeletingMailboxes; }
		}

		
		protected override HashSet<string> SupportedObjectClasses
		{
			get
			{
				return supportedObjectClasses;
			}
		}
		
		protected override OperationResult PerformExchangeTask(IAdmExchangeMailOps exchangeObj)
		{
			if (exchangeObj == null)
			{
				throw new ArgumentNullException("exchangeObj");
			}

			string message;

			// The cast relies on TryBindToObject, which accepts only objects implementing
			// IAdmExchangeMailboxOps. The detail message from DeleteMailbox is not used; only the
			// returned result is recorded.
			return Utils.AdsiHelper.DeleteMailbox((IAdmExchangeMailboxOps)exchangeObj, out message);
		}

		protected override bool TryBindToObject(DirectoryObjectInfo objectInfo, out IAdmExchangeMailOps exchangeObj)
		{
			if (!base.TryBindToObject(objectInfo, out exchangeObj))
			{
				return false;
			}

			// An object that answered the base ping but has no mailbox interface is rejected, and
			// exchangeObj is cleared so callers never receive it.
			if (!(exchangeObj is IAdmExchangeMailboxOps))
			{
				exchangeObj = null;
				return false;
			}

			return true;
		}
	}

}
