/*
 * Runs Get-CASMailbox for an identity and loads the first returned object into a
 * CasMailboxPropertySet, exposed through the typed ResultPropertySet. That property stays null
 * when the cmdlet returns nothing.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[ExchangeOnlineCmdlet]
	internal class GetCasMailboxCommand : GetIdentityPowerShellCommand
	{
		public const string CmdletName = "Get-CASMailbox";

		public override string Name
		{
			get { return CmdletName; }
		}

		protected override PSPropertySet CreateEmptyPropertySet()
		{
			return new CasMailboxPropertySet();
		}

		public new CasMailboxPropertySet ResultPropertySet
		{
			get { return (CasMailboxPropertySet)base.ResultPropertySetInternal; }
		}
	}
}
