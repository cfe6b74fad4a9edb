/*
 * Builds a UserPrincipal asynchronously from an HTTP request and its per-request state.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Daldalio.Adaxes.Web.Core.Http;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public interface IUserPrincipalFactory
	{
		Task<UserPrincipal> CreatePrincipalAsync(HttpRequest request, HttpRequestState state);
	}
}
