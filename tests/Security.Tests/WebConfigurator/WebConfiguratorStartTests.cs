using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Configurator.Controllers;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Security.Tests.WebConfigurator
{
    /// <summary>
    /// Issue 20: the web configurator, started in-process on Kestrel as its Program.cs joins it, answers
    /// a route that needs no service from its own code, and a route that needs the service with the
    /// app's own error response (no service can be found from this machine).
    /// </summary>
    public class WebConfiguratorStartTests
    {
        [Fact]
        public async Task Configurator_AnswersItsRoutes()
        {
            using var factory = new WebApplicationFactory<HealthCheckController>();
            factory.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
            factory.StartServer();
            using var client = factory.CreateClient();

            Assert.Equal("Ok", await client.GetStringAsync("/api/healthCheck/webServer"));

            using var licensing = await client.GetAsync("/api/healthCheck/licensing");
            string body = await licensing.Content.ReadAsStringAsync();
            Assert.False(licensing.IsSuccessStatusCode, body);
            Assert.Contains("\"code\"", body, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
