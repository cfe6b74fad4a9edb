/*
 * Runs Set-CalendarProcessing for an identity, sending a CalendarConfigurationPropertySet that the
 * base class creates through CreateEmptyPropertySet on first access.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class SetCalendarProcessingCommand : SetIdentityPowerShellCommand<CalendarConfigurationPropertySet>
{
public const string CmdletName = "Set-CalendarProcessing";

	public override string Name
	{
		get { return CmdletName; }
	}

	protected override CalendarConfigurationPropertySet CreateEmptyPropertySet()
	{
		return new CalendarConfigurationPropertySet();
	}
}
