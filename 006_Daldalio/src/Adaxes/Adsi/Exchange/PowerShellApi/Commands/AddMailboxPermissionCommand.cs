/*
 * Builds the Add-MailboxPermission cmdlet from a mailbox ACE property set plus two optional
 * parameters, Owner and AutoMapping, which are kept in plain fields rather than in the property
 * set.
 */
using System.Management.Automation;

using Ado = Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[
		ExchangeOnlineCmdlet
	]
	internal class AddMailboxPermissionCommand :
		SetIdentityPowerShellCommand<MailboxAcePropertySet>
	{
		public const string CmdletName = "Add-MailboxPermission";
		private string owner;
		private bool? autoMapping;

		public override string Name
		{
			get { return CmdletName; }
		}

		/// <summary>
		/// Base parameters are added first. Owner and a modified ACE property set are never sent
		/// together.
		/// </summary>
		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
			base.AddPSCommandParameters(psCommand);

			if (!string.IsNullOrEmpty(owner))
			{
				// When Owner is set and the property set has changes, the method returns here.
				// This means AutoMapping is left out of the command as well.
				if (PropertySet.ContainsModifications())
				{
					return;
				}

				psCommand.AddParameter("Owner", owner);
			}

			// A null AutoMapping means the parameter is omitted entirely, not sent as false.
			if (autoMapping.HasValue)
			{
				psCommand.AddParameter("AutoMapping", autoMapping.Value);
			}
		}

		protected override MailboxAcePropertySet CreateEmptyPropertySet()
		{
			return new MailboxAcePropertySet();
		}

		public string Owner
		{
			get
			{
				return owner;
			}
			set
			{
				owner = value;
			}
		}

		public bool? AutoMapping
		{
			get
			{
				return autoMapping;
			}
			set
			{
				autoMapping = value;
			}
		}
	}
}
