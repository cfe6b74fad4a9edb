/*
 * Runs Set-MailboxCalendarSettings with the same CalendarConfigurationPropertySet as
 * Set-CalendarProcessing, but without the ExchangeOnlineCmdlet attribute.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class SetMailboxCalendarSettingsCommand : SetIdentityPowerShellCommand<CalendarConfigurationPropertySet>
{
	public override string Name
	{
		get { return "Set-MailboxCalendarSettings"; }
	}

	protected override CalendarConfigurationPropertySet CreateEmptyPropertySet()
	{
		return new CalendarConfigurationPropertySet();
	}
}
