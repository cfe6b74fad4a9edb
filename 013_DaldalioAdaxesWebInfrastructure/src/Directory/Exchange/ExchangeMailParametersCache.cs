/*
 * Holds Exchange mail parameter objects briefly under random string keys, so a key handed out now
 * can fetch the object on a later request. Key generation, storage and periodic removal of expired
 * entries come from the base container, which runs cleanup on the given interval.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
    public class ExchangeMailParametersCache : RandomKeySelfCleaningContainer<IAdmExchangeMailParameters>,
        IExchangeMailParametersCache
    {
        #region Fields

        /// <summary>
        /// Passed to the base container as the length of each generated key.
        /// </summary>
        private const int KeyLength = 24;

        /// <summary>
        /// Every item added through Add(value) expires five minutes after insertion.
        /// </summary>
        private readonly TimeSpan ItemLifeTime = TimeSpan.FromMinutes(5);

        #endregion


        #region ctor

        public ExchangeMailParametersCache(ITimerFactory timerFactory, TimeSpan cleanupInterval, ILogger logger)
            : base(timerFactory, cleanupInterval, KeyLength, logger)
        {
        }

        #endregion


        #region IExchangeMailParametersCache

        public string Add(IAdmExchangeMailParameters value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            return Add(value, ItemLifeTime);
        }

        /// <summary>
        /// Explicit implementation that only forwards to the base container's lookup.
        /// </summary>
        bool IExchangeMailParametersCache.TryGetValue(string key, out IAdmExchangeMailParameters value)
        {
            return base.TryGetValue(key, out value);
        }

        #endregion
    }
}
