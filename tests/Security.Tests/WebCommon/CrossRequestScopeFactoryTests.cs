using System;
using System.Threading.Tasks;
using Autofac;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils;
using Xunit;

namespace Security.Tests.WebCommon
{
    /// <summary>
    /// The cross-request scopes that hold searches, list view data sources and report
    /// jobs between requests. A scope is a child of the root container (it outlives the request
    /// scope the factory was resolved from), holds the creating request's state and the created
    /// object, and is disposed when creating the object fails.
    /// </summary>
    public class CrossRequestScopeFactoryTests
    {
        [Fact]
        public async Task Scope_OutlivesTheRequestScope_AndIsDisposedWhenCreationFails()
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<CrossRequestScopeFactory>().As<ICrossRequestScopeFactory>();
            using IContainer root = builder.Build();
            var requestState = new AppHttpRequestState();

            ILifetimeScope crossRequestScope;
            using (ILifetimeScope requestScope = root.BeginLifetimeScope())
            {
                var factory = requestScope.Resolve<ICrossRequestScopeFactory>();
                crossRequestScope = await factory.CreateCrossRequestScope(requestState, scope => Task.FromResult("search"));
            }

            Assert.Equal("search", crossRequestScope.Resolve<CrossRequestDataHolder<string>>().Instance);
            Assert.Same(requestState, crossRequestScope.Resolve<HttpRequestState>());
            Assert.Same(requestState, crossRequestScope.Resolve<AppHttpRequestState>());

            ILifetimeScope failedScope = null;
            await Assert.ThrowsAsync<InvalidOperationException>(() =>
                root.Resolve<ICrossRequestScopeFactory>().CreateCrossRequestScope<string>(requestState, scope =>
                {
                    failedScope = scope;
                    throw new InvalidOperationException();
                }));
            Assert.Throws<ObjectDisposedException>(() => failedScope.Resolve<HttpRequestState>());
            crossRequestScope.Dispose();
        }
    }
}
