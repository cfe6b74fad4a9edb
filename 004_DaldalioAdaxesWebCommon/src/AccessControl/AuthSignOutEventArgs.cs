/*
 * Immutable event data that holds the Sid of the account that signed out. Only code in the same
 * assembly can construct it.
 */
using System;

using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <inheritdoc />
    public class AuthSignOutEventArgs : EventArgs
    {
        private readonly Sid sid;

        internal AuthSignOutEventArgs(Sid sid)
        {
            this.sid = sid;
        }

        /// <inheritdoc />
        public Sid Sid { get { return sid; } }
    }
}
