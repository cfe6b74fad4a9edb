namespace Daldalio.Adaxes.Web.Common.Utils
{
    using System;
    using Autofac;
    using Daldalio.Adaxes.Web.Core.Http;
    using Daldalio.Adaxes.Web.Core.Utils;
    using Daldalio.Adaxes.Web.Core.Utils.DI;

    /// <summary>
    /// Creates cross-request scopes
    /// </summary>
    [ServiceRegistration(typeof(ICrossRequestScopeFactory), ServiceRegistrationScope.PerDependency)]
    public class CrossRequestScopeFactory : CrossRequestScopeFactoryBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CrossRequestScopeFactory"/> class.
        /// </summary>
        /// <param name="rootScope">The root scope.</param>
        public CrossRequestScopeFactory(ILifetimeScope rootScope)
            : base(rootScope)
        {
        }

        /// <summary>
        /// Allows to register additional services in the cross-request scope.
        /// </summary>
        /// <param name="containerBuilder">The container builder.</param>
        /// <param name="requestState">State of the current http request.</param>
        protected override void RegisterServices(ContainerBuilder containerBuilder, HttpRequestState requestState)
        {
            // Both arguments are checked before the base registrations run, so a null never
            // reaches them.
            if (containerBuilder == null)
            {
                throw new ArgumentNullException("containerBuilder");
            }

            if (requestState == null)
            {
                throw new ArgumentNullException("requestState");
            }

            base.RegisterServices(containerBuilder, requestState);
            // Only the app-specific request state is re-registered under its own type; any other
            // state gets the base registrations only.
            var executionContext = requestState as AppHttpRequestState;
            if (executionContext != null)
            {
                // Returns the captured instance, so the cross-request scope shares the originating
                // request's state object.
                containerBuilder.Register(ctx => executionContext)
                    .As<AppHttpRequestState>();
            }
        }
    }
}
