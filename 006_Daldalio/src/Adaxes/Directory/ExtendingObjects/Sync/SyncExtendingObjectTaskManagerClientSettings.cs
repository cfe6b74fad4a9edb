/*
 * Interval settings for the task manager client, all four required at construction; Create derives
 * two from SyncInterval.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ExtendingObjects.Sync
{
    internal class SyncExtendingObjectTaskManagerClientSettings
    {
        public required TimeSpan SyncInterval { get; init; }
        public required TimeSpan CheckOwnerInterval { get; init; }
        public required TimeSpan SeizeIdleSyncRootInterval { get; init; }
        public required TimeSpan SetSuccessorInterval { get; init; }
    }
}
