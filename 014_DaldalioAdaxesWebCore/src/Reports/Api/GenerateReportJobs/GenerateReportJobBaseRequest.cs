/*
 * Base for job requests whose only input is an Id taken from the route.
 */
using System;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.GenerateReportJobs
{
    public abstract class GenerateReportJobBaseRequest
    {
        [FromRoute]
        public Guid Id { get; set; }
    }
}
