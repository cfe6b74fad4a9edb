/*
 * Per-key counter held in a container that removes entries on a timer. Subclasses set how long an
 * idle entry lives.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public abstract class SelfCleaningCounter : SelfCleaningContainer<int>
    {
        protected SelfCleaningCounter(
            ITimerFactory timerFactory, TimeSpan cleanupInterval, Web.Core.Utils.Logging.ILogger logger) 
            : base(timerFactory, cleanupInterval, logger)
        {
        }

        public void Increment(string key)
        {
            // Applies the increment to the entry for key and passes ItemIdleLifeTime along with
            // it.
            ModifyItem(key, ItemIdleLifeTime, IncrementOperation);
        }

        public int GetCount(string key)
        {
            int value;
            // The found flag is ignored, so the count is whatever TryGetValue writes to value.
            TryGetValue(key, out value);
            return value;
        }

        protected abstract TimeSpan ItemIdleLifeTime { get; }

        private int IncrementOperation(int number)
        {
            // Pre-increments the copy it was given and returns it, so 2 becomes 3.
            return ++number;
        }
    }
}
