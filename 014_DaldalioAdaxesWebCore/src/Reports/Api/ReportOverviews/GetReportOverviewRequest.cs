/*
 * Requests the configuration of one report overview, identified by an Id bound from the route.
 */
using System;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Reports.Dto;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.ReportOverviews
{
    public class GetReportOverviewRequest : IRequest<ReportOverviewConfiguration>
    {
        [FromRoute]
        public Guid Id { get; set; }
    }

}
