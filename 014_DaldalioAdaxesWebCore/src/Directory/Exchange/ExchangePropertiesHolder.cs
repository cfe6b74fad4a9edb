/*
 * Caches, per user-specific key, holders that fetch a recipient's Exchange properties at most once
 * and share the result. TryAdd stores an entry for five minutes and keeps any holder already
 * stored under the key, so callers who race on the same key end up with one holder. A holder
 * starts the fetch on its first GetResultAsync call. Later callers get the same task. Once the
 * fetch completes, the holder drops its recipient reference.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    public class ExchangeMailParametersCache : SelfCleaningContainer<ExchangePropertiesHolder>, IExchangePropertiesCache
    {
        /// <summary>
        /// Lifetime passed to the base container with every TryAdd for the entry it stores.
        /// </summary>
        private static readonly TimeSpan itemLifeTime = TimeSpan.FromMinutes(5);

        public ExchangeMailParametersCache(ITimerFactory timerFactory, TimeSpan cleanupInterval,
            ILogger logger) : base(
            timerFactory, cleanupInterval, logger
        )
        {
        }

        public ExchangePropertiesHolder TryAdd(UserSpecificContainerKey key, ExchangePropertiesHolder value)
        {
            ExceptionHelper.ThrowIfNull(value, nameof(value));
            // The update keeps an existing holder and stores value only when the key has none, so
            // the caller must use the returned holder, not necessarily its own.
            return ModifyItem(key.ToString(), itemLifeTime, currentValue => currentValue ?? value);
        }

        public bool TryGetValue(UserSpecificContainerKey key, out ExchangePropertiesHolder value)
        {
            return TryGetValue(key.ToString(), out value);
        }

        public bool Remove(UserSpecificContainerKey key)
        {
            return Remove(key.ToString());
        }
    }

    public class ExchangePropertiesHolder
    {
        private IExchangeRecipientOps recipient;
        /// <summary>
        /// Created once, inside the lock, by the first GetResultAsync call; its task is what every
        /// caller awaits.
        /// </summary>
        private TaskCompletionSource<IExchangeProperties> result;
        private readonly object syncRoot = new();

        public ExchangePropertiesHolder(IExchangeRecipientOps recipient)
        {
            ExceptionHelper.ThrowIfNull(recipient, nameof(recipient));
            this.recipient = recipient;
        }

        public Task<IExchangeProperties> GetResultAsync()
        {
            // Only the first caller gets past this block and starts the fetch; the others return
            // the pending task.
            lock (syncRoot)
            {
                if (result != null)
                    return result.Task;
                result = new TaskCompletionSource<IExchangeProperties>();
            }

            try
            {
                recipient.GetPropertiesAsync().ContinueWith(completedTask =>
                {
                    // The recipient is no longer needed once the properties are known, so the
                    // holder stops referencing it.
                    recipient = null;
                    result.SetFromTask(completedTask);
                });
                return result.Task;
            }
            catch (Exception ex)
            {
                // A synchronous throw from starting the fetch is reported through the returned
                // task instead of escaping to the caller.
                result.SetException(ex);
                return result.Task;
            }
        }
    }
}
