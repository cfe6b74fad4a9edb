/*
 * Defines two counters built on SelfCleaningCounter. One counts per host address and exposes a
 * snapshot of all items; the other counts invalid login attempts and exposes the item count. Both
 * override ItemIdleLifeTime with a fixed 30 minutes, set in the constructor whatever
 * itemIdleLifeTime was passed; the passed value still goes to the base constructor. Interface
 * members that are not forwarded explicitly here are met by public base members.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public class HostAddressesCounter : SelfCleaningCounter, IHostAddressesCounter
    {
        private readonly TimeSpan itemIdleLifetime;
        private const int lifeTime = 30;

        public HostAddressesCounter(
            ITimerFactory timerFactory,
            TimeSpan itemIdleLifeTime,
            ILogger logger) :
            base(timerFactory, itemIdleLifeTime, logger)
        {
            // Assigned once the base constructor has returned; the ItemIdleLifeTime override
            // returns this field.
            itemIdleLifetime = TimeSpan.FromMinutes(30); //default lifeTime for items in counter - 30 mins
        }

        #region SelfCleaningCounter overrides

        protected override TimeSpan ItemIdleLifeTime => itemIdleLifetime;

        #endregion

        #region Explicit Implementation

        Dictionary<string, int> IHostAddressesCounter.GetItems()
        {
            return base.GetItems();
        }

        #endregion
    }

    public class InvalidLoginAttemptsCounter : SelfCleaningCounter, IInvalidLoginAttemptsCounter
    {
        private readonly TimeSpan itemIdleLifetime;
        private const int lifeTime = 30;

        public InvalidLoginAttemptsCounter(
            ITimerFactory timerFactory,
            TimeSpan itemIdleLifeTime,
            ILogger logger) :
            base(timerFactory, itemIdleLifeTime, logger)
        {
            // Same fixed 30 minutes as in HostAddressesCounter, independent of the constructor
            // argument.
            itemIdleLifetime = TimeSpan.FromMinutes(30); //default lifeTime for items in counter - 30 mins
        }

        #region SelfCleaningCounter overrides

        protected override TimeSpan ItemIdleLifeTime => itemIdleLifetime;

        #endregion

        #region Explicit Implementation

        int IInvalidLoginAttemptsCounter.Count => base.Count;

        #endregion
    }
}
