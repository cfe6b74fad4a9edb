/*
 * Covers two ways an SPML request sent by the SOAP client can fail. The first test overrides
 * CreateWebClient with a canned transport, so the client posts an add request, parses a failure
 * reply and throws Spml2ResponseException. That transport also records the method and bytes it
 * received, so the outgoing envelope can be checked. The second test runs a one-shot HttpListener
 * on a loopback port that answers with an HTTP 500 SOAP fault, and the client must surface the
 * fault's faultstring as the exception message.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using Daldalio.Spml2Library.Client;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;
using Xunit;

namespace Security.Tests.Spml2Library
{
    /// <summary>
    /// The SOAP client reads a response whose status is failure and raises
    /// Spml2ResponseException carrying the response.
    /// </summary>
    public class SoapSpmlClientErrorTests
    {
        /// <summary>
        /// A full SOAP 1.1 reply whose addResponse carries status failure, error alreadyExists and
        /// the request ID used by the test.
        /// </summary>
        private const string FailedAddReply =
            "<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body>" +
            "<addResponse xmlns='urn:oasis:names:tc:SPML:2:0' status='failure' error='alreadyExists' requestID='req-2'>" +
            "<errorMessage>User CN=John Smith already exists</errorMessage>" +
            "</addResponse></soap:Body></soap:Envelope>";

        [Fact]
        public void Send_FailureResponse_ThrowsSpml2ResponseException()
        {
            var webClient = new CannedWebClient(Encoding.UTF8.GetBytes(FailedAddReply));
            var client = new CannedSoapSpmlClient(webClient);
            var request = new AddRequest(new PsoIdentifier("OU=Sales,DC=example,DC=com"), new Extensible(), "target1")
            {
                RequestId = "req-2",
            };

            // Send throws because the reply's status is failure, and the parsed response travels
            // on the exception.
            var ex = Assert.Throws<Spml2ResponseException>(() => client.Send(request));

            Assert.IsType<AddResponse>(ex.Response);
            Assert.Equal(StatusCode.Failure, ex.Response.Status);
            Assert.Equal(ErrorCode.AlreadyExists, ex.Response.ErrorCode);
            // The reply's errorMessage has no final period but the expected message does, so the
            // message is built around that text rather than copied as is.
            Assert.Contains("User CN=John Smith already exists.", ex.Message);
            // ERROR_OBJECT_ALREADY_EXISTS (5010) as an HRESULT.
            Assert.Equal(unchecked((int)0x80071392), ex.HResult);

            // What went out: a SOAP 1.1 envelope whose body holds the SPML addRequest.
            XElement sent = XElement.Parse(Encoding.UTF8.GetString(webClient.Sent));
            // Parsing the sent bytes as XML fails here, before any name is checked, if the client
            // produced a malformed envelope.
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            Assert.Equal(soap + "Envelope", sent.Name);
            Assert.NotNull(sent.Element(soap + "Body").Element(XName.Get("addRequest", "urn:oasis:names:tc:SPML:2:0")));
            Assert.Equal("POST", webClient.Method);
        }

        [Fact]
        public void Send_Soap11FaultReply_ReportsFaultstring()
        {
            // SOAP 1.1 leaves faultcode and faultstring unqualified.
            byte[] fault = Encoding.UTF8.GetBytes(
                "<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body><soap:Fault>" +
                "<faultcode>soap:Server</faultcode><faultstring>Target target1 is offline</faultstring>" +
                "</soap:Fault></soap:Body></soap:Envelope>");
            // Port 0 gets a free port from the OS; the listener is stopped at once so HttpListener
            // can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            // The handler answers only the first request, which arrives when the client posts.
            var serving = server.GetContextAsync().ContinueWith(t =>
            {
                HttpListenerContext context = t.Result;
                // The request body is read to the end before the reply is written.
                context.Request.InputStream.CopyTo(Stream.Null);
                context.Response.StatusCode = 500;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(fault, 0, fault.Length);
                context.Response.Close();
            });
            var client = new SoapSpmlClient(new Uri($"http://127.0.0.1:{port}/spml"));

            var ex = Assert.Throws<Spml2Exception>(() => client.Send(
                new AddRequest(new PsoIdentifier("OU=Sales,DC=example,DC=com"), new Extensible(), "target1")));

            Assert.Equal("Target target1 is offline", ex.Message);
            // Waiting on the handler raises any exception it threw and keeps the listener open
            // until the reply has been written.
            serving.Wait();
        }

        private sealed class CannedSoapSpmlClient : SoapSpmlClient
        {
            private readonly IWebClient webClient;

            public CannedSoapSpmlClient(IWebClient webClient)
                : base(new Uri("http://spml.example.com/spml"))
            {
                this.webClient = webClient;
            }

            /// <summary>
            /// Send gets its transport from this factory method, so returning the canned client
            /// keeps the request off the network.
            /// </summary>
            protected override IWebClient CreateWebClient()
            {
                return webClient;
            }
        }

        /// <summary>The HTTP transport replaced by a canned reply.</summary>
        private sealed class CannedWebClient : IWebClient
        {
            private readonly byte[] reply;

            public CannedWebClient(byte[] reply)
            {
                this.reply = reply;
            }

            public byte[] Sent { get; private set; }
            public string Method { get; private set; }
            public ICredentials Credentials { get; set; }
            public Encoding Encoding { get; set; }
            public IWebProxy Proxy { get; set; }
            public WebHeaderCollection Headers { get; } = new WebHeaderCollection();

            public event UploadDataCompletedEventHandler UploadDataCompleted { add { } remove { } }

            /// <summary>
            /// Records the HTTP method and the request bytes, ignores the address and returns the
            /// canned reply.
            /// </summary>
            public byte[] UploadData(Uri address, string method, byte[] data)
            {
                Method = method;
                Sent = data;
                return reply;
            }

            public void UploadDataAsync(Uri address, string method, byte[] data, object userToken)
            {
                throw new NotSupportedException();
            }

            public void Dispose()
            {
            }
        }
    }
}
