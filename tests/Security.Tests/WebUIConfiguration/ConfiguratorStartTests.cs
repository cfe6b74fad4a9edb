using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Security.Tests.WebUIConfiguration
{
    /// <summary>
    /// The configurator of the WebForms web interface (005), run under Mono and Xvfb from its output as
    /// README runs it: Main loads the configurations shipped beside the program and opens the main
    /// window, which stays up with nothing written to stderr (a configuration folder it cannot read, or
    /// an unhandled exception, shows there).
    /// </summary>
    [Collection(Display)]
    public class ConfiguratorStartTests
    {
        /// <summary>
        /// The tests that run a program under xvfb-run run one after another: two at once may pick
        /// the same free display.
        /// </summary>
        public const string Display = "Xvfb display";

        [Fact]
        public void Configurator_LoadsItsConfigurationsAndStaysUp()
        {
            // This test's output is tests/Security.Tests/bin/<configuration>/net10.0; 005's lies
            // in 005_DaldalioAdaxesWebUIConfiguration/bin/<configuration>/net48 of the same tree.
            var testOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string configuration = testOutput.Parent!.Name;
            string root = testOutput.Parent.Parent!.Parent!.Parent!.Parent!.FullName;
            var startInfo = new ProcessStartInfo("xvfb-run", "-a mono Daldalio.Adaxes.Web.UI.Configuration.exe")
            {
                WorkingDirectory = Path.Combine(root, "005_DaldalioAdaxesWebUIConfiguration", "bin", configuration, "net48"),
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            using var configurator = Process.Start(startInfo)!;
            var standardOutput = configurator.StandardOutput.ReadToEndAsync();
            var standardError = configurator.StandardError.ReadToEndAsync();
            bool exited = configurator.WaitForExit(10000);
            if (!exited)
            {
                configurator.Kill(true);
            }
            configurator.WaitForExit();

            Assert.False(exited, standardOutput.Result + standardError.Result);
            // Killing the tree may take Xvfb down before mono, which then reports the lost display.
            Assert.DoesNotContain("Exception", standardError.Result);
        }
    }
}
