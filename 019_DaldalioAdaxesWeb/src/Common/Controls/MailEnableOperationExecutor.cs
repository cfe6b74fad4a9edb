/*
 * Mail-enables contacts, users and inetOrgPerson objects through the shared Exchange task
 * executor. The class check is case-insensitive, and the same error text is used whenever no row
 * qualifies.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public class MailEnableOperationExecutor : ExchangeTaskCrossPageDataOperationExecutor
	{
		static MailEnableOperationExecutor()
		{
			supportedObjectClasses = new HashSet<string>(new[]
				{
					"contact",
					"user",
					"inetOrgPerson"
				}, StringComparer.OrdinalIgnoreCase);
			// These are the fields requested for each selected row; the base class reads
			// objectClass to match the supported classes.
			requiredFieldNames = new[] { "objectClass", "userAccountControl", "mail" };
		}

		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredFieldNames;
		}

		protected override ExchangeTask ExchangeTask
		{
			get { return ExchangeTask.MailEnable; }
		}

		protected override HashSet<string> SupportedObjectClasses
		{
			get { return supportedObjectClasses; }
		}

		protected override string NoObjectsErrorMessage
		{
			get { return CommonStrings.ErrorCanNotEstablishEmailAddress; }
		}

		private static readonly HashSet<string> supportedObjectClasses;

		private static readonly string[] requiredFieldNames;
	}
}
