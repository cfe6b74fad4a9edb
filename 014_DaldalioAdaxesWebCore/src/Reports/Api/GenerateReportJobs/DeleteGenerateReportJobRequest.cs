/*
 * Deletes a job named by the inherited route Id and returns no value.
 */
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.GenerateReportJobs
{
    public class DeleteGenerateReportJobRequest : GenerateReportJobBaseRequest, IRequest
    {
    }
}
