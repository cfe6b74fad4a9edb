using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    /// <summary>
    /// Request generation of a random password that meets the password policy.
    /// </summary>
    public class GeneratePasswordRestApiRequest : DirectoryObjectRequestBase, IRequest<string>
    {
    }
}
