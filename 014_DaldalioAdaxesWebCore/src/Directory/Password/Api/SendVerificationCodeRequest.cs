/*
 * A mediator request aimed at a directory object that returns a string.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    public class SendVerificationCodeRequest : DirectoryObjectRequestBase, IRequest<string>
    {
    }
}
