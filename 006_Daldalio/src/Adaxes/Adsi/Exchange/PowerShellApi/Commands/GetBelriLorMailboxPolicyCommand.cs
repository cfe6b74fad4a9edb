using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Marks this policy lookup as usable against Exchange Online.
	/// </summary>
	[ExchangeOnlineCmdlet]
	internal class GetBelriLorMailboxPolicyCommand : GetConfigurationObjectCommandBase<BelriLorMailboxPolicyPropertySet>
	{
		public const string CmdletName = "Get-BelriLorMailboxPolicy";

		#region IPSCommand Members

		public override string Name
		{
			get { return CmdletName; }
		}

		#endregion
	}
}
