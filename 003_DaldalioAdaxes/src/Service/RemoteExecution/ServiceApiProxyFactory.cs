/*
 * Builds target-less Castle DynamicProxy interface proxies whose calls ServiceApiProxyInterceptor
 * turns into requests for a service API dispatcher. Each Create call builds its own interceptor
 * over a Lazy dispatcher, so the dispatcher-factory service object is fetched and the dispatcher
 * created only on the proxy's first call, using this factory's logon session. The Type-based path
 * also mixes IServiceApiDispatcherHolder into the proxy and answers
 * IEnumerator<DirectoryObjectDto> with a DirectoryObjectEnumeratorClient over a proxied
 * IDirectoryObjectFetcher.
 */
using System;
using System.Collections.Generic;
using Castle.DynamicProxy;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Service.RemoteExecution.Json;
using Daldalio.Adaxes.Utils;
using static Daldalio.Adaxes.Service.RemoteExecution.ServiceApiProxyInterceptor;

namespace Daldalio.Adaxes.Service.RemoteExecution
{
	public class ServiceApiProxyFactory : IServiceApiProxyFactory
	{
		private readonly IAdmServiceObjectProvider serviceObjectProvider;
		private readonly IAdmLogonSession logonSession;

		#region Constructors

		public ServiceApiProxyFactory(IAdmServiceObjectProvider serviceObjectProvider, IAdmLogonSession logonSession)
		{
			ExceptionHelper.ThrowIfNull(serviceObjectProvider, nameof(serviceObjectProvider));
			this.serviceObjectProvider = serviceObjectProvider;
			// logonSession is not checked; it is handed to the dispatcher factory as given, null
			// included.
			this.logonSession = logonSession;
		}

		#endregion

		#region Methods

		public T Create<T>(ServiceApiDispatcherId dispatcherId, object dispatcherArgs)
			where T : class
		{
			var interceptors = this.CreateInterceptors(dispatcherId, dispatcherArgs);
			// Unlike the Type overload, this path neither adds IServiceApiDispatcherHolder nor
			// special-cases enumerators.
			return proxyGenerator.CreateInterfaceProxyWithoutTarget<T>(interceptors);
		}

		public object Create(ServiceApiDispatcherId dispatcherId, object dispatcherArgs, System.Type type)
		{
			var interceptors = this.CreateInterceptors(dispatcherId, dispatcherArgs);
			return Create(type, interceptors);
		}

		internal static object Create(System.Type type, IInterceptor[] interceptors)
		{
			if (type == typeof(IEnumerator<DirectoryObjectDto>))
			{
				// The fetcher proxy reuses the same interceptors, so the enumerator and its
				// fetcher share one lazy dispatcher; the recursive call takes the ordinary proxy
				// path below.
				var fetcher = (IDirectoryObjectFetcher)Create(typeof(IDirectoryObjectFetcher), interceptors);
				return new DirectoryObjectEnumeratorClient(fetcher);
			}

			var instance = proxyGenerator.CreateInterfaceProxyWithoutTarget(type, new[] { typeof(IServiceApiDispatcherHolder) }, interceptors);
			return instance;
		}

		private IInterceptor[] CreateInterceptors(ServiceApiDispatcherId dispatcherId, object dispatcherArgs)
		{
			// Lazy with a factory delegate uses the thread-safe default mode, so concurrent first
			// calls create one dispatcher, and an exception thrown by the factory is cached and
			// rethrown on later calls.
			var dispatcher = new Lazy<IServiceApiDispatcher>(
				() =>
				{
					var apiDispatcherFactory = (IServiceApiDispatcherFactory)this.serviceObjectProvider.GetServiceObject(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_APIDISPATCHERFACTORY);
					return apiDispatcherFactory.Create(dispatcherId, dispatcherArgs, logonSession);
				});

			return ServiceApiProxyInterceptor.GetAll(dispatcher);
		}

		#endregion

		/// <summary>
		/// One generator is shared by all factories so generated proxy types are reused across
		/// Create calls.
		/// </summary>
		private static readonly ProxyGenerator proxyGenerator = new ProxyGenerator();
	}
}
