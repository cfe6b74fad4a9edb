/*
 * MediatR request that adds no members to DirectoryObjectRequestBase and yields an
 * UpdateRuleBasedMembersStatusDto.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Group.Api;

public class GetUpdateRuleBasedMembersStatusRequest : DirectoryObjectRequestBase,
	IRequest<UpdateRuleBasedMembersStatusDto>
{
}
