/*
 * Configuration object for a report schedule; its only constructor requires a guid and dn and
 * fixes the object class to adm-ReportScheduledTask.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.Reports
{
	[SuppressMessage("Design", "CA1056: URI - properties are not to be strings", Justification = "Allow client to use relative URLs")]
	public class ReportScheduleConfigObjectDto : ConfigObjectDtoBase
	{
		public ReportScheduleConfigObjectDto(Guid guid, string dn)
			: base(guid, dn, "adm-ReportScheduledTask", DirectoryObjectTypeCode.ReportSchedule)
		{
		}
	}
}
