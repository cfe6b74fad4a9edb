/*
 * Request models for the report chart batch and for fetching one report's configuration, both
 * dispatched through MediatR.
 */
namespace Daldalio.Adaxes.Web.Core.Reports.Api.Reports;

using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using System;
using System.ComponentModel.DataAnnotations;

public class GetReportChartsRequest : IRequest<ReportChartInfo?[]>
{
    /// <summary>
    /// Bound from the request body and marked required; null! only quiets nullable analysis until
    /// binding fills it.
    /// </summary>
    [FromBody, Required]
    public Guid[] ReportIds { get; set; } = null!;
}

public class GetReportConfigRequest : IRequest<ReportConfigurationDto>
{
    public Guid Id { get; }
    public bool ResolveValueRefs { get; }
    public bool OnlyBrowsableReports { get; }

    /// <summary>
    /// The values are fixed at construction, since the properties have no setters.
    /// </summary>
    public GetReportConfigRequest(Guid id, bool resolveValueRefs, bool onlyBrowsableReports)
    {
        Id = id;
        ResolveValueRefs = resolveValueRefs;
        OnlyBrowsableReports = onlyBrowsableReports;
    }
}
