/*
 * Renews the stored overview builder named by its route Id.
 */
using System;
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.ReportOverviewBuilders
{
    public class RenewOverviewBuilderRequest : IRequest
    {
        [FromRoute]
        public Guid Id { get; set; }
    }
}
