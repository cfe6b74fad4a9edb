/*
 * Stores password self-reset sessions by string key, each with a lifetime. Sessions can be
 * renewed, listed, removed and checked against a captcha.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    public interface ISelfPasswordResetSessionStorage
    {
        /// <summary>
        /// This overload generates the key and returns it; the next one uses the caller's key.
        /// </summary>
        string Add(SelfPasswordResetSession session, TimeSpan lifeTime);
        void Add(string key, SelfPasswordResetSession session, TimeSpan lifeTime);

        bool Remove(string key);

        bool TryGetValue(string key, out SelfPasswordResetSession captchaText);

        bool Renew(string key);

        Dictionary<string, SelfPasswordResetSession> GetItems();

        void CheckCaptcha(string key, TimeSpan sessionLifeTime);
    }
}
