/*
 * A scheduled report task exposed as a directory object, with its id, name, disabled state and
 * recurrence type. For the current user it creates schedule data, schedules or unschedules that
 * data on the task, and lists the reports that user has scheduled.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	public interface IReportScheduledTask : IDirectoryObject
	{
		bool AllowForSelfScheduling { get; }
		Guid TaskId { get; }
		string TaskName { get; }
		bool Disabled { get; }
		RecurrencePatternType RecurrenceType { get; }

		IScheduledReportData CreateData();
		void ScheduleForCurrentUser(IScheduledReportData data);
		void UnscheduleForCurrentUser(IScheduledReportData data);
		IList<IScheduledReportData> GetReportsScheduledForCurrentUser();
	}
}
