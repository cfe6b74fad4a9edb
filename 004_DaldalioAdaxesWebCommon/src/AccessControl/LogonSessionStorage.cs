using System;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Represents a storage of <see cref="LogonSession"/> objects for token-based authentication.
    /// </summary>
    public class LogonSessionStorage : RandomKeySelfCleaningContainer<LogonSession>,
        ILogonSessionStorage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogonSessionStorage"/> class.
        /// </summary>
        /// <param name="timerFactory">Timer factory.</param>
        /// <param name="cleanupInterval">The cleanup interval, with that storage will clean up itself.</param>
        /// <param name="keyLength">
        /// Storing key lengths.
        /// </param>
        /// <param name="logger">Logger object.</param>                
        public LogonSessionStorage(ITimerFactory timerFactory, TimeSpan cleanupInterval, int keyLength, ILogger logger)
            : base(timerFactory, cleanupInterval, keyLength, logger)
        {
        }

        /// <summary>
        /// See <see cref="ILogonSessionStorage.UpdateSession"/>.
        /// </summary>
        /// <param name="key">See <see cref="ILogonSessionStorage.UpdateSession"/>.</param>
        /// <param name="signatureKey">See <see cref="ILogonSessionStorage.UpdateSession"/>.</param>
        /// <returns>See <see cref="ILogonSessionStorage.UpdateSession"/>.</returns>
        /// <exception cref="ArgumentException"><paramref name="key" /> is empty.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="key" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="signatureKey" /> is <see langword="null" />.</exception>
        public TokenBasedLogonSession UpdateSession(string key, RsaPublicKey signatureKey)
        {
            // A null result means no item was found for the key; that case and the wrong session
            // type both throw the same invalid-token error.
            var session = ModifyItem(key, null, s =>
            {
                var tokenBasedSession = s as TokenBasedLogonSession;
                if (tokenBasedSession == null)
                    throw new AuthTokenInvalidException(Strings.ErrorAuthTokenIsInvalid);

                // The stored item is replaced with a new session that carries the key.
                // SpecifySignatureKey throws if a key is already present.
                return tokenBasedSession.SpecifySignatureKey(signatureKey);
            });

            if (session == null)
            {
                throw new AuthTokenInvalidException(Strings.ErrorAuthTokenIsInvalid);
            }
            return (TokenBasedLogonSession)session;
        }
    }
}
