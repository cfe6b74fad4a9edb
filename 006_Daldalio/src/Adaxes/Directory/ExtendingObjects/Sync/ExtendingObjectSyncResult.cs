/*
 * Outcome of one synchronization run: the state to resume from, elapsed time and updated-object
 * count.
 */
using System;

namespace Daldalio.Adaxes.Directory.ExtendingObjects.Sync
{
    internal class ExtendingObjectSyncResult
    {
        public ExtendingObjectSynchronizerState State { get; init; }
        public TimeSpan Duration { get; init; }
        public int SyncedObjectsCount { get; init; }
    }
}
