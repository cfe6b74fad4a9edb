/*
 * Describes one report's schedule. It lists the scheduled tasks that include the report, each with
 * an id, display name and recurrence type. It can also hold a self-scheduled entry that pairs a
 * task id with schedule data.
 */
using System;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;

namespace Daldalio.Adaxes.Web.Core.Reports.Dto
{
    public class ReportScheduledTaskDto
    {
        public Guid Id { get; set; }


        public string DisplayName { get; set; }


        public RecurrencePatternType RecurrenceType { get; set; }
    }


    public class SelfScheduledReportInfoDto
    {
        public Guid TaskId { get; set; }


        public ReportScheduleDataDto Data { get; set; }
    }


    public class ReportScheduleDto
    {
        public Guid ReportId { get; set; }


        public ReportScheduledTaskDto[] Tasks { get; set; }


        public SelfScheduledReportInfoDto SelfScheduled { get; set; }
    }
}
