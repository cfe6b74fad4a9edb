using System;
using System.Net;
using Daldalio.Adaxes.Web.Configurator.Controllers;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Security.Tests.WebConfigurator
{
    /// <summary>
    /// The web configurator, started in-process on Kestrel as its Program.cs joins it (BuildApp,
    /// 004's ServicesRegistrar, 013's InfrastructureModule, the configuration modifiers and providers).
    /// The container resolves everything the start needs up to the service locator: the service
    /// middleware's AdaxesServiceProvider asks Windows for this computer's DNS name (GetComputerNameEx in
    /// kernel32), which this machine does not have, so the start ends there.
    /// </summary>
    [Collection(ComputerName)]
    public class WebConfiguratorStartTests
    {
        /// <summary>
        /// The tests that set this computer's cached DNS name, which this start must find unset, run
        /// one after another.
        /// </summary>
        public const string ComputerName = "Cached computer name";

        [Fact]
        public void Configurator_StartReachesTheServiceLocator()
        {
            using var factory = new WebApplicationFactory<HealthCheckController>();
            factory.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));

            Exception error = Assert.ThrowsAny<Exception>(() => factory.StartServer());

            Exception innermost = error;
            while (innermost.InnerException != null)
            {
                innermost = innermost.InnerException;
            }

            Assert.IsType<DllNotFoundException>(innermost);
            Assert.Contains("GetComputerNameEx", innermost.StackTrace);
            Assert.Contains("AdaxesServiceProvider", innermost.StackTrace);
        }
    }
}
