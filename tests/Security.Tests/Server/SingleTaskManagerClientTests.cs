using System;
using Daldalio.Adaxes.Utils;
using Xunit;

namespace Security.Tests.Server
{
    /// <summary>
    /// Jobs of the service core (006) that a run can show without a directory.
    /// </summary>
    public class SingleTaskManagerClientTests
    {
        // A task that fails to be created once does not keep the single-task client from handing
        // out a task at the next poll.
        [Fact]
        public void SingleTaskManagerClient_HandsOutTaskAfterCreateTaskFailedOnce()
        {
            var client = new FailingOnceClient();

            Assert.Throws<InvalidOperationException>(() => client.GetTasksForExecuting(out _));

            Assert.Single(client.GetTasksForExecuting(out _));
        }

        private class FailingOnceClient : SingleTaskManagerClient
        {
            private bool failed;

            public FailingOnceClient() : base(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1)) { }

            public override DateTime FirstPollDateTime => DateTime.Now;

            protected override ITask CreateTask()
            {
                if (!failed)
                {
                    failed = true;
                    throw new InvalidOperationException();
                }
                return new NoTask();
            }
        }

        private class NoTask : ITask
        {
            public TaskExecutionMode ExecutionMode => default;
            public void Abort() { }
            public void Execute() { }
        }
    }
}
