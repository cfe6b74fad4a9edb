/*
 * Raises a sign-out event that carries the signed-out account's Sid to every subscribed handler.
 * NotifySignOut does nothing when no handler is attached.
 */
using System;

using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <inheritdoc />
    public class AuthEvents : IAuthEvents
    {
        /// <inheritdoc />
        public event EventHandler<AuthSignOutEventArgs> OnSignOut;

        /// <inheritdoc />
        public void NotifySignOut(Sid sid)
        {
            if (OnSignOut != null)
            {
                OnSignOut(this, new AuthSignOutEventArgs(sid));
            }
        }
    }
}
