/*
 * MediatR request to renew a stored report job for the current principal.
 */
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.GenerateReportJobs
{
    public class RenewGenerateReportJobRequest : GenerateReportJobBaseRequest, IRequest
    {
    }
}
