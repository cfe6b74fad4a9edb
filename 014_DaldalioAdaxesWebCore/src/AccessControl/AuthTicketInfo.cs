/*
 * Records an issued authentication ticket: its id, its token, the owner's SID, its UTC expiry and
 * the set of application names it applies to. The constructor checks nothing, so any field may be
 * null.
 */
using Daldalio.Adaxes.Adsi;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
    public class AuthTicketInfo
    {
        private readonly string id;
        private readonly string token;
        private readonly Sid sid;
        private readonly DateTime expiresAtUtc;
        private readonly ISet<string> applications;

        public AuthTicketInfo(string id, string token, Sid sid, DateTime expiresAtUtc, ISet<string> applications)
        {
            this.id = id;
            this.token = token;
            this.sid = sid;
            this.expiresAtUtc = expiresAtUtc;
            this.applications = applications;
        }

        public string Id => this.id;
        /// <summary>
        /// When no separate token was given, the id doubles as the token.
        /// </summary>
        public string Token => this.token ?? this.id;
        public Sid Sid => this.sid;
        public DateTime ExpiresAtUtc => this.expiresAtUtc;
        public ISet<string> Applications => this.applications;
    }
}
