/*
 * MediatR request for a report job's result; the handler answers null while the job is still
 * running.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Reports.Dto;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.GenerateReportJobs
{
    public class GetGenerateReportJobResultRequest : GenerateReportJobBaseRequest, IRequest<GenerateReportResultDto>
    {
    }
}
