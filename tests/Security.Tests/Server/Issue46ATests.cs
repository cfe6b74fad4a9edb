using System;
using System.Threading;
using Daldalio.Adaxes.Utils;
using Xunit;

namespace Security.Tests.Server
{
    /// <summary>
    /// Issue 46, group a: mends in the service core's utilities (006).
    /// </summary>
    public class Issue46ATests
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
