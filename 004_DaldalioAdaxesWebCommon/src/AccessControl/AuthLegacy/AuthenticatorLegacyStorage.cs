/*
 * Stores authenticator instances in a self-cleaning container, each with its own lifetime, and
 * exposes only lookup and add through explicit IAuthenticatorLegacyStorage members. Unlike the
 * ticket storage, adding takes no key from the caller. The key comes back from the base container,
 * and the caller needs it to find the authenticator again.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Common.Utils;
using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

namespace Daldalio.Adaxes.Web.Common.AccessControl.AuthLegacy
{
    public class AuthenticatorLegacyStorage : RandomKeySelfCleaningContainer<WebUIAuthenticatorLegacy>, IAuthenticatorLegacyStorage
    {
        public AuthenticatorLegacyStorage(ITimerFactory timerFactory, TimeSpan cleanupInterval, int keyLength, ILogger logger)
            : base(timerFactory, cleanupInterval, keyLength, logger)
        {
        }

        #region IAutheticatorStorage Members

        bool IAuthenticatorLegacyStorage.TryGetValue(string id, out WebUIAuthenticatorLegacy authenticatorLegacy)
        {
            return base.TryGetValue(id, out authenticatorLegacy);
        }

        string IAuthenticatorLegacyStorage.Add(WebUIAuthenticatorLegacy authenticatorLegacy, TimeSpan lifeTime)
        {
            // The returned string is the key to pass to TryGetValue later.
            return base.Add(authenticatorLegacy, lifeTime);
        }

        #endregion
    }
}
