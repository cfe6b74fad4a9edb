using System;
using System.Threading;
using Daldalio.Adaxes.Utils;
using OtpNet;
using Xunit;

namespace Security.Tests.Server
{
    /// <summary>
    /// The service core's utilities (006).
    /// </summary>
    public class ServerUtilsTests
    {
        // An async task whose start throws at once still ends its run: the completion callback
        // comes, and the manager's dispose does not wait for it forever.
        [Fact]
        public void TaskManager_AsyncTaskThatThrowsOnStart_StillCompletes()
        {
            var manager = new TaskManager();
            using var done = new ManualResetEventSlim();

            manager.ExecuteTaskAsync(new ThrowingAsyncTask(), () => done.Set());

            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            manager.Dispose();
        }

        // With two character sets, the first character of a password comes from either set.
        [Fact]
        public void PasswordGenerator_PicksFromEveryCharacterSet()
        {
            bool upper = false, lower = false;
            for (int i = 0; i < 200 && !(upper && lower); i++)
            {
                string password = PasswordGenerator.Generate(1, 1, "B", "a", null, null, null);
                upper |= password == "B";
                lower |= password == "a";
            }

            Assert.True(upper && lower);
        }

        // The key URI names the hash algorithm in upper case.
        [Fact]
        public void TotpKeyUrl_NamesAlgorithmInUpperCase()
        {
            string url = TotpKeyUrlBuilder.BuildTotpUrl("JBSWY3DPEHPK3PXP", "Example", "jane",
                mode: OtpHashMode.Sha256);

            Assert.EndsWith("&algorithm=SHA256", url);
        }

        private sealed class ThrowingAsyncTask : ITaskAsync
        {
            public TaskExecutionMode ExecutionMode => TaskExecutionMode.ThreadPool;

            public void Abort()
            {
            }

            public void Execute() => throw new NotSupportedException();

            public System.Threading.Tasks.Task ExecuteAsync() => throw new InvalidOperationException("start failed");
        }
    }
}
