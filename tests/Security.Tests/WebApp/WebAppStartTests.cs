using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Security.Tests.WebApp
{
    /// <summary>
    /// Issue 19: the REST web app, started in-process on Kestrel as its Program.cs joins it, answers
    /// GET / as IndexMiddleware says, a route that needs no service from its own code, and a route that
    /// needs the service with the API's own error response (no service can be found from this machine).
    /// </summary>
    public class WebAppStartTests
    {
        [Fact]
        public async Task App_AnswersItsRoutes()
        {
            using var factory = new WebApplicationFactory<Daldalio.Adaxes.Web.App.Program>();
            factory.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
            factory.StartServer();
            using var client = factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

            using var index = await client.GetAsync("/");
            Assert.Equal(HttpStatusCode.Redirect, index.StatusCode);

            Assert.Equal("Ok", await client.GetStringAsync("/api/healthCheck/webServer"));

            using var licensing = await client.GetAsync("/api/healthCheck/licensing");
            string body = await licensing.Content.ReadAsStringAsync();
            Assert.False(licensing.IsSuccessStatusCode, body);
            Assert.Contains("\"code\"", body, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
