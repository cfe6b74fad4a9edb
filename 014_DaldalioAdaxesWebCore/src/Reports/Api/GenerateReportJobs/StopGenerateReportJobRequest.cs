/*
 * MediatR request asking a running report job to stop without removing it.
 */
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.GenerateReportJobs
{
    public class StopGenerateReportJobRequest : GenerateReportJobBaseRequest, IRequest
    {
    }
}
