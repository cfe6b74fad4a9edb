/*
 * Schedules DeletedObjectsCleanupTask through the single-task manager with a 24-hour interval. The
 * first poll is set one interval after the moment the property is read, and CreateTask returns a
 * new task for each run.
 */
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
    internal class DeletedObjectsCleanupTaskManagerClient : SingleTaskManagerClient
    {
        static readonly TimeSpan interval = TimeSpan.FromHours(24);
        public static readonly DeletedObjectsCleanupTaskManagerClient Instance = new DeletedObjectsCleanupTaskManagerClient();

        public DeletedObjectsCleanupTaskManagerClient() : base(interval, interval)
        {
        }

        /// <summary>
        /// DateTime.Now is read each time this property is evaluated, so the first run is always 24
        /// hours after that read.
        /// </summary>
        public override DateTime FirstPollDateTime => DateTime.Now + interval;

        protected override ITask CreateTask()
        {
            return new DeletedObjectsCleanupTask();
        }
    }
}
