/*
 * Holds the state of one legacy authentication ticket: a fixed id, user info, logon session,
 * public key and lifetime, plus an expiry time and an application list that can change. Item
 * builds a new AuthenticationTicket from the current state each time it is read, passing the id as
 * both of its first two arguments. Renew and AddApplication change that state under the same lock
 * on the holder that Item takes, so a ticket is never built halfway through an update.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.AccessControl.AuthLegacy
{
    public class AuthTicketLegacyHolder
    {
        private readonly string id;
        private DateTime expiresAtUtc;
        private readonly TimeSpan lifetime;
        private readonly AdmUserInfo userInfo;
        private readonly IAdmLogonSession logonSession;
        private readonly ICollection<string> applications;
        /// <summary>
        /// Null when no signature key was supplied; it is passed on unchanged to every ticket Item
        /// builds.
        /// </summary>
        private readonly RSAParameters? signaturePublicKey;

        public AuthTicketLegacyHolder(string id, TimeSpan lifetime, AdmUserInfo userInfo,
            IAdmLogonSession logonSession, ICollection<string> applications, RSAParameters? signaturePublicKey)
        {
            this.id = id;
            // Expiry starts at construction time plus the lifetime, e.g. a 20-minute lifetime
            // created at 10:00 UTC expires at 10:20 UTC.
            this.expiresAtUtc = DateTime.UtcNow.Add(lifetime);
            this.lifetime = lifetime;
            this.userInfo = userInfo;
            this.applications = applications;
            this.logonSession = logonSession;
            this.signaturePublicKey = signaturePublicKey;
        }

        public AuthenticationTicket Item
        {
            get
            {
                lock (this)
                {
                    return new AuthenticationTicket(id, id, expiresAtUtc, userInfo,
                                                    logonSession, applications, signaturePublicKey);
                }
            }
        }

        public string Id
        {
            get
            {
                return id;
            }
        }

        public IAdmLogonSession LogonSession
        {
            get
            {
                return logonSession;
            }
        }

        public AdmUserInfo UserInfo
        {
            get
            {
                return userInfo;
            }
        }

        public RSAParameters? SignaturePublicKey
        {
            get
            {
                return signaturePublicKey;
            }
        }

        public void AddApplication(string application)
        {
            lock (this)
            {
                // The Contains check keeps names unique, and because it runs under the lock, two
                // concurrent adds of the same name cannot both pass it.
                if (!this.applications.Contains(application))
                    this.applications.Add(application);
            }
        }

        public void Renew()
        {
            lock (this)
            {
                // Renewal counts from now, not from the old expiry, so a 20-minute ticket renewed
                // at 10:15 UTC now expires at 10:35 UTC.
                this.expiresAtUtc = DateTime.UtcNow.Add(lifetime);
            }
        }
    }
}
