/*
 * Records a fixed, non-empty identifier with a UTC expiry time that can be changed later. A null
 * or empty id is rejected through ExceptionHelper.ThrowIfNullOrEmpty.
 */
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService.Reset
{
    [Serializable]
    public class PssResetManagerRegistration
    {
        public PssResetManagerRegistration(string id, DateTime expiresAtUtc)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(id, "id");

            this.Id = id;
            this.ExpiresAtUtc = expiresAtUtc;
        }

        public string Id { get; }

        public DateTime ExpiresAtUtc { get; set; }
    }
}
