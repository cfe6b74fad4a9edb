/*
 * Maps SAML session keys to AdmSamlLogonSession instances held through weak references, and
 * rejects null or empty keys. A session stays findable only while something else keeps it alive.
 * After that, lookups return false, which AdmSamlLogonSession.IsExpired treats as expiry.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    internal class SamlSessionsStorage
    {
        public SamlSessionsStorage()
        {
            samlSessionsStorage = new WeakDictionary<String, AdmSamlLogonSession>();
        }


        public Boolean IsSessionExist(String sessionKey)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(sessionKey, nameof(sessionKey));

            return samlSessionsStorage.IsValueExist(sessionKey);
        }

        public Boolean TryGetSession(String sessionKey, out AdmSamlLogonSession session)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(sessionKey, nameof(sessionKey));

            return samlSessionsStorage.TryGetValue(sessionKey, out session);
        }

        /// <summary>
        /// Adding a key that already exists replaces the stored session rather than throwing.
        /// </summary>
        public void AddSession(String sessionKey, AdmSamlLogonSession session)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(sessionKey, nameof(sessionKey));
            ExceptionHelper.ThrowIfNull(session, nameof(session));

            samlSessionsStorage.Add(sessionKey, session);
        }

        public void RemoveSession(String sessionKey)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(sessionKey, nameof(sessionKey));

            samlSessionsStorage.Remove(sessionKey);
        }


        private readonly WeakDictionary<String, AdmSamlLogonSession> samlSessionsStorage;
    }
}
