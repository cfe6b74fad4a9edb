/*
 * Describes a report overview: its id and name, the report items for its main section, sidebar and
 * related reports, and its UsnChanged value.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

namespace Daldalio.Adaxes.Web.Core.Reports.Dto
{
    public class ReportOverviewConfiguration
    {
        public Guid Id { get; set; }


        public string Name { get; set; }


        public ReportOverviewItemInfo[] MainReports { get; set; }


        public ReportOverviewItemInfo[] SidebarReports { get; set; }


        public ReportOverviewItemInfo[] RelatedReports { get; set; }


        public int UsnChanged { get; set; }
    }
}
