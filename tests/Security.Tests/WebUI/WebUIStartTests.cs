/*
 * Starts the web interface host as a Mono child process on a loopback port found free just before.
 * It polls the root URL until the host answers, then checks the redirect and the sign-in form's
 * markup. The finally block kills the host's process tree and waits for it, whether the checks
 * pass or fail.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Security.Tests.WebUI
{
    /// <summary>
    /// The WebForms web interface (019 + 007), served under Mono by its in-process host from the site
    /// folder as README runs it: Forms authentication (019's AdaxesFormsAuthenticationModule) sends an
    /// anonymous visitor from / to SignIn.aspx, and SignIn.aspx renders its form.
    /// </summary>
    public class WebUIStartTests
    {
        [Fact]
        public void Site_SendsAVisitorToSignIn_WhichShowsItsForm()
        {
            // This test's output is tests/Security.Tests/bin/<configuration>/net10.0; the host's build
            // copies it into 007_DaldalioAdaxesWebUI/site/bin of the same tree.
            var testOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // Five parents up from net10.0 (configuration, bin, Security.Tests, tests) is the tree
            // root, used as working directory so the host's relative paths resolve.
            string root = testOutput.Parent!.Parent!.Parent!.Parent!.Parent!.FullName;
            string prefix = "http://127.0.0.1:" + GetFreePort() + "/";
            var startInfo = new ProcessStartInfo("mono", "007_DaldalioAdaxesWebUI/site/bin/Daldalio.Adaxes.Web.UI.Host.exe 007_DaldalioAdaxesWebUI/site " + prefix)
            {
                WorkingDirectory = root,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            using var host = Process.Start(startInfo)!;
            // Both streams are read from the start so the host cannot block on a full output pipe.
            var standardOutput = host.StandardOutput.ReadToEndAsync();
            var standardError = host.StandardError.ReadToEndAsync();
            try
            {
                // Redirects are not followed, so the 302 from / can be checked itself rather than
                // the page it points to.
                using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(prefix), Timeout = TimeSpan.FromSeconds(120) };
                HttpResponseMessage home = null!;
                var deadline = DateTime.UtcNow.AddSeconds(60);
                while (home == null)
                {
                    // While the host is starting, connection failures are retried every 200 ms;
                    // once the 60-second deadline passes or the host exits, the exception
                    // propagates and fails the test.
                    try
                    {
                        home = client.GetAsync("/").Result;
                    }
                    catch (AggregateException e) when (e.InnerException is HttpRequestException && DateTime.UtcNow < deadline && !host.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }

                Assert.Equal(HttpStatusCode.Found, home.StatusCode);
                Assert.Contains("SignIn.aspx", home.Headers.Location!.OriginalString);

                HttpResponseMessage signIn = client.GetAsync("/SignIn.aspx").Result;
                string page = signIn.Content.ReadAsStringAsync().Result;
                // The page body is the assertion message, so an error page shows in the failure
                // output.
                Assert.True(signIn.StatusCode == HttpStatusCode.OK, page);
                Assert.Contains("<form method=\"post\" action=\"SignIn.aspx\"", page);
                Assert.Contains("id=\"ctl00_Content_UsernameTextBox\"", page);
                Assert.Contains("id=\"ctl00_Content_PasswordTextBox\"", page);
                Assert.Contains("id=\"ctl00_Content_SignInButton\"", page);
            }
            finally
            {
                if (!host.HasExited)
                {
                    host.Kill(true);
                }
                host.WaitForExit();
            }
        }

        /// <summary>
        /// Binding port 0 lets the system pick an unused loopback port, which is released for the
        /// host to take.
        /// </summary>
        private static int GetFreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
