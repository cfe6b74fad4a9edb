/*
 * MediatR request for a generated password string for one directory object.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    public class GenerateForChangePasswordRequest : DirectoryObjectRequestBase, IRequest<string>
    {
    }
}
