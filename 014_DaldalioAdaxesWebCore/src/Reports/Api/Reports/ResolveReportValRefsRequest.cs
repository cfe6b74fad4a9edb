/*
 * Request to resolve value references in report arguments, taking the report id from the route and
 * the arguments from the body.
 */
namespace Daldalio.Adaxes.Web.Core.Reports.Api.Reports;

using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp;
using System;

public class ResolveReportValRefsRequest : IRequest<ReportArgumentsDto>
{
    [FromRoute]
    public Guid Id { get; set; }

    [FromBody]
    public ReportArgumentsDto? ReportArgs { get; set; }
}
