/*
 * Sends the selected user and inetOrgPerson objects to the Exchange task page for mailbox
 * creation, matching class names without regard to case. If no row qualifies, it reports the
 * create-mailbox error message.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	using System;
	using Daldalio.Adaxes.Web.ManageDirectory;
	using System.Collections.Generic;
	using Daldalio.Adaxes.Web.Resources;

	public class CreateMailBoxOperationExecutor : ExchangeTaskCrossPageDataOperationExecutor
	{
		private static readonly HashSet<string> supportedObjectClasses = new HashSet<string>(
			new string[] { "user", "inetOrgPerson" }, StringComparer.OrdinalIgnoreCase);

		protected override ExchangeTask ExchangeTask
		{
			get { return Daldalio.Adaxes.Web.ManageDirectory.ExchangeTask.CreateMailbox;}
		}

		protected override HashSet<string> SupportedObjectClasses
		{
			get
			{
				return supportedObjectClasses;
			}
		}

		protected override string NoObjectsErrorMessage
		{
			get
			{
				return CommonStrings.ErrorCanNotCreateMailboxSelectObjects;
			}
		}
	}
}
