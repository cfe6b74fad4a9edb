/*
 * Asynchronously checks an HTTP request against an RSA public key and returns whether it passes.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public interface IDigitalSignatureVerificator
	{
		Task<bool> VerifyAsync(HttpRequest request, RsaPublicKey key);
	}
}
