/*
 * Sets up the Exchange mailbox-creation task for user and inetOrgPerson objects. When exactly one
 * object is selected, the base class calls EnsureOperationCanBePerformed before redirecting. That
 * check rejects recipients that are already mail-enabled or already have a mailbox, and the
 * exception's message is shown as the error.
 */
using System;
using System.Collections.Generic;
using System.Web;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public class CreateMailBoxOperationExecutor : ExchangeTaskCrossPageDataOperationExecutor
	{
		/// <summary>
		/// Class names are matched case-insensitively.
		/// </summary>
		static HashSet<string> supportedObjectClasses = new HashSet<string>(
			new string[] { "user", "inetOrgPerson" }, StringComparer.OrdinalIgnoreCase);

		protected override ExchangeTask ExchangeTask
		{
			get { return ExchangeTask.CreateMailbox; }
		}

		protected override HashSet<string> SupportedObjectClasses
		{
			get { return supportedObjectClasses; }
		}

		protected override string NoObjectsErrorMessage
		{
			get { return Strings.ErrorCanNotCreateMailboxSelectObjects; }
		}

		protected override void EnsureOperationCanBePerformed(IAdmExchangeMailOps exchangeMailOps)
		{
			if (exchangeMailOps == null)
			{
				throw new ArgumentNullException("exchangeMailOps");
			}

			ADM_EXCHANGERECIPIENTTYPE_ENUM recipientType = exchangeMailOps.RecipientType;
			// Recipient types other than these two pass the check.
			if (recipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED)
			{
				throw new Adaxes.Adsi.Exceptions.DirectoryComException(Strings.RecipientAlreadyHasEmailAddress);
			}
			if (recipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED)
			{
				throw new Adaxes.Adsi.Exceptions.DirectoryComException(Strings.UserAlreadyHasMailbox);
			}
		}
	}
}
