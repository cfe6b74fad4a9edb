/*
 * Fetches one item's chart data from a stored overview builder, chosen by route Id.
 */
using System;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Reports.Dto;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.ReportOverviewBuilders
{
    public class GetOverviewBuilderResultRequest : IRequest<ReportChartData>
    {
        [FromRoute]
        public Guid Id { get; set; }

        /// <summary>
        /// Main selects the main section; any other value selects the sidebar.
        /// </summary>
        public ReportOverviewItemLocation ItemLocation { get; set; }

        public int ItemIndex { get; set; }
    }
}
