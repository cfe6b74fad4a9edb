/*
 * Resolves T from the request's own dependency scope, so a scoped service such as the per-request
 * state is shared within one request.
 */
using System;
using System.Net.Http;

namespace Daldalio.Adaxes.Web.Core.Http
{
	public class HttpRequestScopeServiceProvider<T> : IHttpRequestScopeServiceProvider<T>
	{
		public T GetService(HttpRequestMessage request)
		{
			if ((object)request == null)
				throw new ArgumentNullException("request");

			return (T)request.GetDependencyScope().GetService(typeof(T));
		}
	}
}
