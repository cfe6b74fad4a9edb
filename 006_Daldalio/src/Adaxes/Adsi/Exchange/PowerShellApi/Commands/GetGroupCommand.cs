/*
 * Names the Get-Group cmdlet; the selection parameters come from GetExchangeObjectCommand, and
 * results are WindowsGroupPropertySet.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[ExchangeOnlineCmdlet]
	internal class GetGroupCommand : GetExchangeObjectCommand<WindowsGroupPropertySet>
	{
		public const string CmdletName = "Get-Group";

		public override string Name
		{
			get { return CmdletName; }
		}
	}
}
