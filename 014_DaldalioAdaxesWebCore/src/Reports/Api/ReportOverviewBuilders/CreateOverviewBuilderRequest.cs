/*
 * Starts a builder for an overview and returns the builder's id.
 */
using System;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.ReportOverviewBuilders
{
    public class CreateOverviewBuilderRequest : IRequest<Guid>
    {
        public Guid OverviewId { get; set; }
    }
}
