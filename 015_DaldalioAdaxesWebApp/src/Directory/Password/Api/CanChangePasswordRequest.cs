/*
 * MediatR request asking whether a single directory object's password can be changed, answered
 * with a CanChangePasswordResultDto.
 */
using MediatR;
using Daldalio.Adaxes.Web.App.Directory.Password.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api;

public class CanChangePasswordRequest : DirectoryObjectRequestBase, IRequest<CanChangePasswordResultDto> {
}
