/*
 * Returned when a report is unscheduled. It carries the report's current schedule and the task id
 * and schedule data of the entry that was removed.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;

namespace Daldalio.Adaxes.Web.Core.Reports.Dto
{
    public class ReportUnscheduleResultDto
    {
        public ReportScheduleDto CurrentSchedule { get; set; }


        public UnscheduledReportDataDto Unscheduled { get; set; }
    }



    public class UnscheduledReportDataDto
    {
        public Guid TaskId { get; set; }


        public ReportScheduleDataDto Data { get; set; }
    }
}
