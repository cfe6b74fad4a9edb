/*
 * Creates an Autofac lifetime scope across requests from request state and an async factory that
 * receives the scope; the second overload limits the holder type to a CrossRequestDataHolder of T.
 */
using System;
using System.Security.Principal;
using System.Threading.Tasks;

using Autofac;

using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Http;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	public interface ICrossRequestScopeFactory
	{
		Task<ILifetimeScope> CreateCrossRequestScope<T>(HttpRequestState requestState, Func<ILifetimeScope, Task<T>> serviceFactory);

		Task<ILifetimeScope> CreateCrossRequestScope<T, THolder>(HttpRequestState requestState, Func<ILifetimeScope, Task> serviceFactory)
			where THolder : CrossRequestDataHolder<T>;
	}
}
