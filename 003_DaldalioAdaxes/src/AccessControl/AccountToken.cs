/*
 * Holds a fixed, serializable record of a named token tied to an account SID, with a creation
 * time, an optional expiry and an optional last-activity time. Times are stored in UTC and
 * converted back to local time on every read.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl
{
    [Serializable]
    public class AccountToken
    {
        private readonly Sid accountSid;
        private readonly string name;
        private readonly string description;
        private readonly DateTime createdAtUtc;
        private readonly DateTime? expiresAtUtc;
        private readonly DateTime? lastActivityAtUtc;

        public AccountToken(
            Sid accountSid,
            string name,
            string description,
            DateTime createdAt,
            DateTime? expiresAt,
            DateTime? lastActivityAt)
        {
            // A SID and a non-empty name are required, while description may be null.
            ExceptionHelper.ThrowIfNull<Sid>(accountSid, "accountSid");
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            this.accountSid = accountSid;
            this.name = name;
            this.description = description;
            // ToUniversalTime treats a value of Unspecified kind as local time, so such a value is
            // shifted by the machine's offset; a value that is already UTC is left as it is.
            this.createdAtUtc = createdAt.ToUniversalTime();
            // A null expiry or activity time stays null through the conditional access.
            this.expiresAtUtc = expiresAt?.ToUniversalTime();
            this.lastActivityAtUtc = lastActivityAt?.ToUniversalTime();
        }

        public Sid AccountSid
        {
            get { return this.accountSid; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public string Description
        {
            get { return this.description; }
        }

        public DateTime CreatedAt
        {
            // The conversion to local time happens on each read, so the result follows the local
            // time zone of the process that reads it.
            get { return this.createdAtUtc.ToLocalTime(); }
        }

        public DateTime? ExpiresAt
        {
            get { return this.expiresAtUtc?.ToLocalTime(); }
        }

        public DateTime? LastActivityAt
        {
            get { return this.lastActivityAtUtc?.ToLocalTime(); }
        }
    }
}
