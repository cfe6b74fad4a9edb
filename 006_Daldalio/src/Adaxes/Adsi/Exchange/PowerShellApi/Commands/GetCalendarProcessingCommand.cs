/*
 * Names the Get-CalendarProcessing cmdlet; result loading and the typed ResultPropertySet come
 * from GetCalendarProcessingBaseCommand.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[ExchangeOnlineCmdlet]
	internal class GetCalendarProcessingCommand : GetCalendarProcessingBaseCommand
	{
		public const string CmdletName = "Get-CalendarProcessing";

		#region IPSCommand Members

		public override string Name
		{
			get { return CmdletName; }
		}

		#endregion
	}
}
