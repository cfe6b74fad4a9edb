using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Daldalio.Adaxes.SpmlWebService.Controllers;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Security.Tests.SpmlWebService
{
    /// <summary>
    /// The SPML web service, started in-process as its Program.cs joins it, with the
    /// configuration it ships, answers the sample listTargetsRequest on its SOAP endpoint with an SPML
    /// listTargetsResponse: the configured target, or a failure that says why (here the Windows
    /// security API the executors ask first is absent), never a SOAP fault or an HTTP error.
    /// </summary>
    [Collection(SharedRegistrations)]
    public class SpmlWebServiceStartTests
    {
        /// <summary>
        /// The tests that register with (or, stopping the service, unregister from) the SPML library's
        /// process-wide object factory and value converters run one after another.
        /// </summary>
        public const string SharedRegistrations = "SPML library registrations";

        [Fact]
        public async Task ListTargetsRequest_IsAnsweredWithListTargetsResponse()
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            XNamespace spml = "urn:oasis:names:tc:SPML:2:0";
            string request = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SampleRequests", "ListTargets.xml"));

            // On Kestrel (on a free loopback port), which its Negotiate authentication needs.
            using var factory = new WebApplicationFactory<SpmlProviderController>();
            factory.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
            factory.StartServer();
            using var client = factory.CreateClient();
            using var response = await client.PostAsync(
                "/" + SpmlProviderController.Route, new StringContent(request, Encoding.UTF8, "text/xml"));

            Assert.True(response.StatusCode == HttpStatusCode.OK, await response.Content.ReadAsStringAsync());
            XElement answer = XElement.Parse(await response.Content.ReadAsStringAsync())
                .Element(soap + "Body").Elements().Single();
            Assert.Equal(spml + "listTargetsResponse", answer.Name);
            Assert.Equal("1", (string)answer.Attribute("requestID"));
            if ((string)answer.Attribute("status") == "success")
            {
                Assert.Equal("example.com", (string)answer.Element(spml + "target").Attribute("targetID"));
            }
            else
            {
                Assert.False(string.IsNullOrEmpty((string)answer.Element(spml + "errorMessage")));
            }
        }
    }
}
