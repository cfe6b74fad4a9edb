/*
 * Holds each principal's last loaded BasketContent in a self-cleaning container keyed by the
 * principal's SID string, with a five-minute lifetime. Get renews the entry on each hit, and Set
 * with null removes the entry instead of storing it.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.App.Basket;

[ServiceRegistration(typeof(IBasketCache), ServiceRegistrationScope.PerLifetimeScope)]
public class BasketCache : SelfCleaningContainer<BasketContent>, IBasketCache
{
    private static readonly TimeSpan basketLifetime = TimeSpan.FromMinutes(5);

    public BasketCache(ITimerFactory timerFactory, ILogger logger)
        : base(timerFactory, basketLifetime, logger)
    {
    }

    public BasketContent Get(IUserPrincipal principal)
    {
        ExceptionHelper.ThrowIfNull(principal, "principal");

        var key = GetKey(principal);

        if (!TryGetValue(key, out var content))
        {
            return null;
        }

        // A hit extends the entry's lifetime, so a basket in active use stays cached.
        Renew(key);

        return content;
    }

    public void Set(BasketContent value, IUserPrincipal principal)
    {
        ExceptionHelper.ThrowIfNull(principal, "principal");

        var key = GetKey(principal);

        if (value == null)
        {
            Remove(key);
            return;
        }

        // The factory ignores any existing value and stores the given content with the full
        // lifetime.
        ModifyItem(key, basketLifetime, _ => value);
    }

    private static string GetKey(IUserPrincipal principal)
    {
        return principal.AccountInfo.ObjectSid.ToString();
    }
}
