/*
 * Shared base for calendar-processing reads. The first result is loaded into a
 * CalendarConfigurationPropertySet, which ResultPropertySet returns with that type, or null before
 * any result.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal abstract class GetCalendarProcessingBaseCommand : GetIdentityPowerShellCommand
	{
		protected override PSPropertySet CreateEmptyPropertySet()
		{
			return new CalendarConfigurationPropertySet();
		}

		public new CalendarConfigurationPropertySet ResultPropertySet
		{
			get { return (CalendarConfigurationPropertySet) base.ResultPropertySetInternal; }
		}
	}
}
