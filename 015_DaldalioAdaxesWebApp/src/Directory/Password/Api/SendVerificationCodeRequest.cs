/*
 * A MediatR request with no members of its own, answered with a string.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api
{
	public class SendVerificationCodeRequest :
		DirectoryObjectRequestBase, 
		IRequest<string>
	{
	}
}
