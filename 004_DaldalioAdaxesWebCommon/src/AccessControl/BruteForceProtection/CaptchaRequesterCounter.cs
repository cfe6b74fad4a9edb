/*
 * Counts captcha requests per host address on top of SelfCleaningCounter, supplying the idle
 * lifetime of its entries from an injected random source.
 */
using System;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    internal class CaptchaRequesterCounter : SelfCleaningCounter, ICaptchaRequesterCounter
    {
        private readonly IRandom random;

        /// <summary>
        /// Both bounds are 20 seconds, so the range handed to NextInt32 has no spread.
        /// </summary>
        private const int MinItemLifetime = 20;
        private const int MaxItemLifetime = 20;


        public CaptchaRequesterCounter(ITimerFactory timerFactory, TimeSpan cleanupInterval,
            ILogger logger, IRandom random)
            : base(timerFactory, cleanupInterval, logger)
        {
            if (random == null)
            {
                throw new ArgumentNullException("random");
            }
            
            this.random = random;
        }


        protected override TimeSpan ItemIdleLifeTime
        {
            get
            {
                // Evaluated on every read, so each read asks the random source again.
                return TimeSpan.FromSeconds(
                    random.NextInt32(MinItemLifetime, MaxItemLifetime));
            }
        }
    }
}
