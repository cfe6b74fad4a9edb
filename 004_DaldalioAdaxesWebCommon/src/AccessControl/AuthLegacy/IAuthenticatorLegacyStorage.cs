/*
 * Declares the store for legacy authenticators: lookup by id, adding with a lifetime (the store
 * returns the new id), and removal.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.AuthLegacy
{
    using System;

    public interface IAuthenticatorLegacyStorage
    {
        bool TryGetValue(string id, out WebUIAuthenticatorLegacy authenticatorLegacy);

        string Add(WebUIAuthenticatorLegacy authenticatorLegacy, TimeSpan lifeTime);

        bool Remove(string id);
    }
}
