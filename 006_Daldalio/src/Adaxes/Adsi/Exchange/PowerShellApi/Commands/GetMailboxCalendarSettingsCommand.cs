/*
 * Names the Get-MailboxCalendarSettings cmdlet; results load into the calendar configuration set
 * from the shared base.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class GetMailboxCalendarSettingsCommand : GetCalendarProcessingBaseCommand
	{
		public override string Name
		{
			get { return "Get-MailboxCalendarSettings"; }
		}
	}
}
