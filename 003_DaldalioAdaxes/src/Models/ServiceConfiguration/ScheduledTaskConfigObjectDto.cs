/*
 * Configuration object for a scheduled task with an assignment flag; its only constructor takes a
 * guid and dn and fixes the object class to adm-ScheduledTask.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
	[SuppressMessage("Design", "CA1056: URI - properties are not to be strings", Justification = "Allow client to use relative URLs")]
	public class ScheduledTaskConfigObjectDto : ConfigObjectDtoBase
	{
		public bool Assigned { get; set; }

		public ScheduledTaskConfigObjectDto(Guid guid, string dn)
			: base(guid, dn, "adm-ScheduledTask", DirectoryObjectTypeCode.ScheduledTask)
		{
		}
	}
}
