/*
 * Starts a copy of the built service as a separate dotnet process and checks that it accepts TCP
 * connections on its remoting port and exits cleanly. The build output is copied to a fresh
 * temporary folder, and its config is rewritten to bind the channel to a free loopback port. The
 * test then polls that port until a connect succeeds. Closing standard input must stop the service
 * with exit code 0, and Dispose deletes the copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Security.Tests.Service
{
    /// <summary>
    /// The service program (017) started the way README starts it, from a copy of its
    /// output whose configuration puts the remoting channel on a free loopback port.
    /// </summary>
    public sealed class ServiceStartTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance gives each run its own folder.
        /// </summary>
        private readonly string serviceDirectory = Path.Combine(Path.GetTempPath(), "adaxes-service-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void Service_AcceptsRemotingClients_AndStopsAtTheEndOfStandardInput()
        {
            // This test's output is tests/Security.Tests/bin/<configuration>/net10.0; 017's lies
            // in 017_DaldalioAdaxesService/bin/<configuration>/net10.0 of the same tree.
            var testOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string configuration = testOutput.Parent!.Name;
            // Five Parent steps climb from net10.0 past the configuration, bin, Security.Tests and
            // tests folders to the tree root.
            string root = testOutput.Parent.Parent!.Parent!.Parent!.Parent!.FullName;
            CopyDirectory(Path.Combine(root, "017_DaldalioAdaxesService", "bin", configuration, "net10.0"), serviceDirectory);

            int port = GetFreePort();
            string configPath = Path.Combine(serviceDirectory, "Daldalio.Adaxes.Service.dll.config");
            XDocument config = XDocument.Load(configPath);
            // Only the first channel element is changed; a missing element on this path ends in a
            // NullReferenceException.
            XElement channel = config.Root!.Element("system.runtime.remoting")!.Element("application")!.Element("channels")!.Element("channel")!;
            channel.SetAttributeValue("port", port);
            channel.SetAttributeValue("bindTo", "127.0.0.1");
            config.Save(configPath);

            // Standard input is redirected because closing it is how the test stops the service;
            // standard error is captured for the failure message.
            var startInfo = new ProcessStartInfo("dotnet", "Daldalio.Adaxes.Service.dll")
            {
                WorkingDirectory = serviceDirectory,
                RedirectStandardInput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            using var service = Process.Start(startInfo)!;
            // Standard error is drained asynchronously from the start, so the child cannot block
            // on a full pipe while the test waits.
            var log = service.StandardError.ReadToEndAsync();
            try
            {
                using var client = new TcpClient();
                var deadline = DateTime.UtcNow.AddSeconds(30);
                while (!client.Connected)
                {
                    try
                    {
                        client.Connect(IPAddress.Loopback, port);
                    }
                    catch (SocketException) when (DateTime.UtcNow < deadline && !service.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }

                service.StandardInput.Close();
                Assert.True(service.WaitForExit(30_000), "the service did not stop");
                // A non-zero exit shows the service's own standard error as the assertion message.
                Assert.True(service.ExitCode == 0, log.Result);
            }
            finally
            {
                // A failed connect or assertion can leave the service running, so it is killed
                // here.
                if (!service.HasExited)
                {
                    service.Kill();
                }
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(serviceDirectory))
            {
                Directory.Delete(serviceDirectory, true);
            }
        }

        private static void CopyDirectory(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }
            foreach (string directory in Directory.GetDirectories(source))
            {
                CopyDirectory(directory, Path.Combine(target, Path.GetFileName(directory)));
            }
        }

        private static int GetFreePort()
        {
            // Port 0 lets the OS pick a free port; stopping the listener at once releases it for
            // the service.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
