/*
 * Holds back a caller's callback for a rule-based group until RuleBasedGroupManager reports that a
 * membership update for that group can start. WaitForUpdateCompletion checks once on the caller's
 * thread, then either finishes at once or records the group GUID in waitingGroupSet and arms a
 * one-shot timer. Callback rechecks on each tick and either finishes or rearms the timer through
 * Wait. FinishWaiting disposes the timer, drops the GUID from the set and invokes onFinish on
 * whichever thread made the successful check.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.RuleBasedGroups
{
    internal class GroupMembershipUpdateWaiter
    {
        private static readonly GroupMembershipUpdateWaiter instance = new GroupMembershipUpdateWaiter();

        /// <summary>
        /// Keyed by group GUID and shared by caller threads and timer callbacks, so every access
        /// locks on the dictionary itself.
        /// </summary>
        private readonly Dictionary<Guid, WaitingContext> waitingGroupSet
            = new Dictionary<Guid, WaitingContext>();

        public GroupMembershipUpdateWaiter()
        {
        }

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static GroupMembershipUpdateWaiter Instance
        {
            get { return instance; }
        }

        public void WaitForUpdateCompletion(IAdmGroup2 group, IAdmObject groupExtendingObject, CrossServiceSyncRoot syncRoot, Action<IAdmGroup2, IAdmObject> onFinish)
        {
            // arguments checking
            ExceptionHelper.ThrowIfNull(group, "group");
            ExceptionHelper.ThrowIfNull(groupExtendingObject, "groupExtendingObject");
            ExceptionHelper.ThrowIfNull(syncRoot, "syncRoot");
            ExceptionHelper.ThrowIfNull(onFinish, "onFinish");
            //

            var groupGuid = ((IAdmObject)group).ObjectInfo.ObjectGuid;
            var context = new WaitingContext(group, groupGuid, groupExtendingObject, syncRoot, onFinish);
            // When the update can start right away, no timer is created and FinishWaiting runs
            // synchronously on the caller's thread.
            if (RuleBasedGroupManager.Instance.IsUpdateCanBeStarted(groupGuid, groupExtendingObject, syncRoot))
            {
                FinishWaiting(context);
                return;
            }

            // add context to wait list even before timer creation to avoid concurrency issues later
            lock (waitingGroupSet)
            {
                // A group already in the set keeps its first context, and this call returns
                // without a timer, so this waiter never invokes its onFinish.
                if (waitingGroupSet.ContainsKey(groupGuid))
                {
                    return;
                }
                waitingGroupSet.Add(groupGuid, context);
            }

            // Infinite due time and period keep the timer from firing before context.Timer is
            // assigned; Wait then arms it for a single tick.
            var timer = new Timer(Callback, context, Timeout.Infinite, Timeout.Infinite);
            context.Timer = timer;
            Wait(context);
        }

        /// <summary>
        /// The timer is one-shot and only this method rearms it, so ticks for one context never
        /// overlap and checkCount is used by one thread at a time. Exceptions are logged here,
        /// because one escaping a timer callback would end the process.
        /// </summary>
        private void Callback(object data)
        {
            try
            {
                var context = (WaitingContext)data;

                context.IncreaseCheckCount();

                var groupGuid = context.GroupGuid;
                var syncRoot = context.SyncRoot;
                var groupExtendingObject = context.GroupExtendingObject;
                if (RuleBasedGroupManager.Instance.IsUpdateCanBeStarted(groupGuid, groupExtendingObject, syncRoot))
                {
                    FinishWaiting(context);
                    return;
                }

                Wait(context);
            }
            catch (Exception e)
            {
                Logger.Log(LogMessagesService.UnhandledExceptionId, new LogMessageOptions { Exception = e });
            }
        }

        private static void Wait(WaitingContext context)
        {
            var period = context.CalculateWaitingPeriod();
            context.Timer.Change(period, Timeout.Infinite);
        }

        /// <summary>
        /// The timer is disposed before the entry leaves the set, so no further tick follows.
        /// onFinish runs outside the lock, so its work never holds up other threads using the set.
        /// </summary>
        private void FinishWaiting(WaitingContext context)
        {
            if (context.Timer != null)
            {
                context.Timer.Dispose();
            }
            var groupGuid = context.GroupGuid;

            // remove context from wait list
            lock (waitingGroupSet)
            {
                waitingGroupSet.Remove(groupGuid);
            }

            var group = context.Group;
            var groupExtendingObject = context.GroupExtendingObject;
            context.OnFinish(group, groupExtendingObject);
        }

        private class WaitingContext
        {
            private const int basicPeriod = 100;
            private const int maxPeriod = 5000;
            private readonly IAdmGroup2 group;
            private readonly Guid groupGuid;
            private readonly IAdmObject groupExtendingObject;
            private readonly CrossServiceSyncRoot syncRoot;
            private readonly Action<IAdmGroup2, IAdmObject> onFinish;
            private Timer timer;
            private int checkCount;

            public WaitingContext(IAdmGroup2 group, Guid groupGuid, IAdmObject groupExtendingObject, CrossServiceSyncRoot syncRoot, Action<IAdmGroup2, IAdmObject> onFinish)
            {
                this.group = group;
                this.groupGuid = groupGuid;
                this.groupExtendingObject = groupExtendingObject;
                this.syncRoot = syncRoot;
                this.onFinish = onFinish;
            }

            public IAdmGroup2 Group
            {
                get { return group; }
            }

            public Guid GroupGuid
            {
                get { return groupGuid; }
            }

            public IAdmObject GroupExtendingObject
            {
                get { return groupExtendingObject; }
            }

            public CrossServiceSyncRoot SyncRoot
            {
                get { return syncRoot; }
            }

            public Action<IAdmGroup2, IAdmObject> OnFinish
            {
                get { return onFinish; }
            }

            public Timer Timer
            {
                get
                {
                    return timer;
                }
                set
                {
                    timer = value;
                }
            }

            public void IncreaseCheckCount()
            {
                ++checkCount;
            }

            /// <summary>
            /// Returns milliseconds. A count not divisible by 5 gives 100; every fifth count gives
            /// 100 × (1 + checkCount / 5), capped at 5000. For example, count 5 gives 200, count 10
            /// gives 300 and count 250 gives 5100, which is capped to 5000. The first arming has
            /// count 0 and gives 100.
            /// </summary>
            public int CalculateWaitingPeriod()
            {
                if (checkCount == 0)
                {
                    return basicPeriod;
                }

                var period = basicPeriod;
                if (checkCount % 5 == 0)
                {
                    period *= 1 + checkCount / 5;
                }

                if (period > maxPeriod)
                {
                    period = maxPeriod;
                }

                return period;
            }
        }
    }
}
