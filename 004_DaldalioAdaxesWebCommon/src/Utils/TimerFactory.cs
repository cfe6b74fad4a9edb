namespace Daldalio.Adaxes.Web.Common.Utils
{
    using System;
    using System.Threading;
    using Daldalio.Adaxes.Web.Core.Utils;
    using Daldalio.Adaxes.Web.Core.Utils.Logging;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Represents a factory that creates timer that invokes callback on specified time frame.
    /// </summary>
    public class TimerFactory : ITimerFactory
    {
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimerFactory"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public TimerFactory(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.logger = logger;
        }

        /// <summary>
        /// Creates timer instance that invokes callback on specified time frame.
        /// </summary>
        /// <param name="callback">
        /// The callback invoked every <paramref name="interval"/>.
        /// </param>
        /// <param name="interval">
        /// The interval.
        /// </param>
        /// <param name="single">
        /// Specifies that callback must be called once.
        /// </param>
        /// <returns>
        /// Timer instance.
        /// </returns>
        public IDisposable Create(Action callback, TimeSpan interval, bool single)
        {
            return new TimerItem(callback, interval, single, this.logger);
        }

        /// <summary>
        /// One-shot timer re-armed after each callback; disposing it stops any further re-arming.
        /// </summary>
        private class TimerItem : IDisposable
        {
            private readonly ILogger logger;
            private readonly Action callback;
            private readonly TimeSpan interval;
            private readonly bool single;
            private readonly object timerSyncRoot = new object();

            public TimerItem(Action callback, TimeSpan interval, bool single, ILogger logger)
            {
                this.callback = callback;
                this.interval = interval;
                this.single = single;
                this.logger = logger;

                // A zero period makes this a single shot. Re-arming in the callback measures each
                // interval from the end of the previous run: with a 10s interval and a 3s
                // callback, runs start about 13s apart.
                this.timer = new Timer(this.TimerCallback, null, this.interval, TimeSpan.Zero);
            }

            private Timer timer;

            public void Dispose()
            {
                lock (this.timerSyncRoot)
                {
                    this.timer.Dispose();
                    this.timer = null;
                }
            }

            private void TimerCallback(object state)
            {
                try
                {
                    try
                    {
                        this.callback.Invoke();
                    }
                    finally
                    {
                        // The lock and the null check keep a concurrent Dispose from racing with
                        // Change on a disposed timer.
                        lock (this.timerSyncRoot)
                        {
                            if (this.timer != null && !this.single)
                            {
                                // Re-arms even when the callback threw, so one failure does not
                                // stop a repeating timer.
                                this.timer.Change(this.interval, TimeSpan.Zero);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged, not rethrown, because an unhandled exception on a
                    // timer thread would end the process.
                    this.logger.Error(10099, e);
                }
            }
        }
    }
}
