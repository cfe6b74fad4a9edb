/*
 * Runs Get-MailboxAutoReplyConfiguration for an identity. The inherited result handling loads the
 * first returned object into the set made by CreateEmptyPropertySet.
 */
using System.Management.Automation;
using PSObject = System.Management.Automation.PSObject;
using Daldalio.Adaxes.Adsi.PowerShell;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[ExchangeOnlineCmdlet]
	internal class GetMailboxAutoReplyConfigurationCommand : GetIdentityPowerShellCommand
	{
		public const string CmdletName = "Get-MailboxAutoReplyConfiguration";

		#region IPSCommand Members

		public override string Name
		{
			get { return CmdletName; }
		}

		protected override PSPropertySet CreateEmptyPropertySet()
		{
			return new MailboxAutoReplyConfigurationPropertySet();
		}

		#endregion

		public new MailboxAutoReplyConfigurationPropertySet ResultPropertySet
		{
			// Returns null until a non-empty result has been processed; the cast relies on the
			// stored set being of this type.
			get { return (MailboxAutoReplyConfigurationPropertySet) base.ResultPropertySetInternal; }
		}
	}
}
