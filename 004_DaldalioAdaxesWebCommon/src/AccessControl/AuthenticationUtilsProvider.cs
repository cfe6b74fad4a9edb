/*
 * Resolves IAuthenticationUtils from the request's own dependency scope, so each request gets
 * whatever instance that scope provides.
 */
using System;
using System.Net.Http;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	public class AuthenticationUtilsProvider : IAuthenticationUtilsProvider
	{
		public IAuthenticationUtils GetAuthenticationUtils(HttpRequestMessage request)
		{
			if (request == null)
			{
				throw new ArgumentNullException("request");
			}

			return (IAuthenticationUtils)request.GetDependencyScope().GetService(typeof(IAuthenticationUtils));
		}
	}
}
