using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Security.Tests.WebApp
{
    /// <summary>
    /// The REST web app, run from its output as its users run it. Its Program.cs composes the
    /// container (BuildApp, 004's ServicesRegistrar, 013's InfrastructureModule, the app's own
    /// registrations) and resolves everything the start needs up to the service locator: the service
    /// middleware's AdaxesServiceProvider asks Windows for this computer's DNS name (GetComputerNameEx in
    /// kernel32), which this machine does not have, so the start ends there. It runs in its own process:
    /// the default configuration set is set once a process, and the configurator's start test sets it too.
    /// </summary>
    public class WebAppStartTests
    {
        [Fact]
        public void App_StartReachesTheServiceLocator()
        {
            // This test's output is tests/Security.Tests/bin/<configuration>/net10.0; 015's lies
            // in 015_DaldalioAdaxesWebApp/bin/<configuration>/net10.0 of the same tree.
            var testOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string configuration = testOutput.Parent!.Name;
            string root = testOutput.Parent.Parent!.Parent!.Parent!.Parent!.FullName;
            var startInfo = new ProcessStartInfo("dotnet", "Daldalio.Adaxes.Web.App.dll --urls http://127.0.0.1:0")
            {
                WorkingDirectory = Path.Combine(root, "015_DaldalioAdaxesWebApp", "bin", configuration, "net10.0"),
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            using var app = Process.Start(startInfo)!;
            var standardOutput = app.StandardOutput.ReadToEndAsync();
            var standardError = app.StandardError.ReadToEndAsync();
            bool exited = app.WaitForExit(60000);
            if (!exited)
            {
                app.Kill(true);
            }

            string output = standardOutput.Result + standardError.Result;
            Assert.True(exited, output);

            Assert.NotEqual(0, app.ExitCode);
            Assert.Contains("Hosting failed to start", output);
            Assert.Contains("AdaxesServiceProvider", output);
            Assert.Contains("GetComputerNameEx", output);
        }
    }
}
