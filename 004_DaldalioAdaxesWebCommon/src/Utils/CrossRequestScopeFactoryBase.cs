namespace Daldalio.Adaxes.Web.Common.Utils
{
    using System;
    using System.Threading.Tasks;
    using Autofac;
    using Autofac.Core;
    using Daldalio.Adaxes.Web.Core.Http;
    using Daldalio.Adaxes.Web.Core.Utils;

    /// <summary>
    /// Creates cross-request scopes: child scopes of the root container, so that they outlive the
    /// request that created them, holding the request state they were created for and the
    /// holder of the object they keep.
    /// </summary>
    public abstract class CrossRequestScopeFactoryBase : ICrossRequestScopeFactory
    {
        private readonly ILifetimeScope rootScope;

        /// <summary>
        /// Initializes a new instance of the <see cref="CrossRequestScopeFactoryBase"/> class.
        /// </summary>
        /// <param name="rootScope">The scope the factory was resolved from; its root is the parent of the new scopes.</param>
        protected CrossRequestScopeFactoryBase(ILifetimeScope rootScope)
        {
            if (rootScope == null)
            {
                throw new ArgumentNullException("rootScope");
            }

            this.rootScope = rootScope is ISharingLifetimeScope sharingScope
                ? sharingScope.RootLifetimeScope
                : rootScope;
        }

        public async Task<ILifetimeScope> CreateCrossRequestScope<T>(HttpRequestState requestState,
            Func<ILifetimeScope, Task<T>> serviceFactory)
        {
            if (serviceFactory == null)
            {
                throw new ArgumentNullException("serviceFactory");
            }

            return await this.CreateScope(requestState,
                containerBuilder => containerBuilder.RegisterType<CrossRequestDataHolder<T>>().InstancePerLifetimeScope(),
                async scope => scope.Resolve<CrossRequestDataHolder<T>>().Instance = await serviceFactory(scope));
        }

        public async Task<ILifetimeScope> CreateCrossRequestScope<T, THolder>(HttpRequestState requestState,
            Func<ILifetimeScope, Task> serviceFactory)
            where THolder : CrossRequestDataHolder<T>
        {
            if (serviceFactory == null)
            {
                throw new ArgumentNullException("serviceFactory");
            }

            return await this.CreateScope(requestState,
                containerBuilder => containerBuilder.RegisterType<THolder>()
                    .AsSelf()
                    .As<CrossRequestDataHolder<T>>()
                    .InstancePerLifetimeScope(),
                serviceFactory);
        }

        /// <summary>
        /// Registers the services every cross-request scope holds: the state of the request that
        /// created it.
        /// </summary>
        /// <param name="containerBuilder">The container builder.</param>
        /// <param name="requestState">State of the current http request.</param>
        protected virtual void RegisterServices(ContainerBuilder containerBuilder, HttpRequestState requestState)
        {
            containerBuilder.Register(ctx => requestState)
                .As<HttpRequestState>()
                .ExternallyOwned();
        }

        private async Task<ILifetimeScope> CreateScope(HttpRequestState requestState,
            Action<ContainerBuilder> registerHolder, Func<ILifetimeScope, Task> serviceFactory)
        {
            if (requestState == null)
            {
                throw new ArgumentNullException("requestState");
            }

            ILifetimeScope scope = this.rootScope.BeginLifetimeScope(containerBuilder =>
            {
                this.RegisterServices(containerBuilder, requestState);
                registerHolder(containerBuilder);
            });

            // Until the caller stores the scope, the factory owns it and disposes it on failure.
            try
            {
                await serviceFactory(scope);
                return scope;
            }
            catch
            {
                scope.Dispose();
                throw;
            }
        }
    }
}
