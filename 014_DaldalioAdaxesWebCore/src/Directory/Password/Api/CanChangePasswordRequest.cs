/*
 * MediatR request asking whether the password of one directory object can be changed.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Password.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    public class CanChangePasswordRequest : DirectoryObjectRequestBase, IRequest<CanChangePasswordResultDto>
    {
    }
}
