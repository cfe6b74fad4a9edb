using System;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Defines the interface for logon session holding objects
    /// </summary>
    public interface ILogonSessionStorage
    {
        /// <summary>
        /// Tries to get session by specified key
        /// </summary>
        /// <param name="key">The key to pull session</param>
        /// <param name="session">The session related to specified key</param>
        /// <returns>True if session with the specified key was found, false otherwise</returns>
        bool TryGetValue(string key, out LogonSession session);

        /// <summary>
        /// Adds specified <see cref="LogonSession"/> session to the collection
        /// </summary>
        /// <param name="session">The session to add</param>
        /// <param name="lifeTime">The amount of time which the session must stay alive</param>
        /// <returns>The key for added session</returns>
        string Add(LogonSession session, TimeSpan lifeTime);

        /// <summary>
        /// Adds specified <see cref="LogonSession"/> session to the collection under the specified key
        /// </summary>
        /// <param name="key">The key for the session to add</param>
        /// <param name="session">The session to add</param>
        /// <param name="lifeTime">The amount of time which the session must stay alive</param>
        void Add(string key, LogonSession session, TimeSpan lifeTime);

        /// <summary>
        /// Removes session by specified key
        /// </summary>
        /// <param name="key">The key of session to remove</param>
        /// <returns>True if session with the specified key was removed, false otherwise</returns>
        bool Remove(string key);

        /// <summary>
        /// Extends the logon session lifetime to the value, specified on the session adding
        /// </summary>
        /// <param name="key">The session key to extend lifetime</param>
        /// <returns>True if session was found and renewed, false otherwise</returns>
        bool Renew(string key);

        /// <summary>
        /// Updates the session in storage
        /// </summary>
        /// <param name="key">The session key to update</param>
        /// <param name="signatureKey">
        /// The asymmetric public key for signature verification.
        /// If null, the original key if used to verify the signature.
        /// </param>
        /// <returns>The updated session</returns>
        TokenBasedLogonSession UpdateSession(string key, RsaPublicKey signatureKey);
    }
}
