using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Security.Tests.BackupRestore
{
    /// <summary>
    /// The backup/restore tool (016), run under Mono from its output as README runs it: its console
    /// commands parse the switches, print the usage for /? and, for a backup into a folder that does
    /// not exist, stop with the tool's own error.
    /// </summary>
    public class BackupRestoreStartTests
    {
        [Fact]
        public void Tool_PrintsUsage_AndItsOwnErrorForAMissingBackupFolder()
        {
            Assert.Contains("/b|backup <Path to file>", Run("/?"));
            Assert.Contains("Error directory not exist: missing-folder", Run("/b missing-folder/x.bak"));
        }

        private static string Run(string arguments)
        {
            // This test's output is tests/Security.Tests/bin/<configuration>/net10.0; 016's lies
            // in 016_DaldalioAdaxesBackupRestore/bin/<configuration>/net48 of the same tree.
            var testOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string configuration = testOutput.Parent!.Name;
            string root = testOutput.Parent.Parent!.Parent!.Parent!.Parent!.FullName;
            var startInfo = new ProcessStartInfo("mono", "Daldalio.Adaxes.BackupRestore.exe " + arguments)
            {
                WorkingDirectory = Path.Combine(root, "016_DaldalioAdaxesBackupRestore", "bin", configuration, "net48"),
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            using var tool = Process.Start(startInfo)!;
            var standardError = tool.StandardError.ReadToEndAsync();
            string output = tool.StandardOutput.ReadToEnd();
            bool exited = tool.WaitForExit(60000);
            if (!exited)
            {
                tool.Kill(true);
            }

            Assert.True(exited, output + standardError.Result);
            Assert.DoesNotContain("Unhandled Exception", standardError.Result);
            return output + standardError.Result;
        }
    }
}
