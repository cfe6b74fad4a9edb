/*
 * Carries a MediatR query, answered with a ResetMfaStatusDto, for MFA reset status of the
 * directory objects in the request.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.ResetMfa.Api;

using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.ResetMfa.Dto;
using MediatR;

public class GetResetMfaStatusRequest : DirectoryObjectsRequestBase, IRequest<ResetMfaStatusDto>
{
    public GetResetMfaStatusOptionsDto? Options { get; set; }
}
