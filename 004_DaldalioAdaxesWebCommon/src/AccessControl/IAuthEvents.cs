using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    // These events relate to actions regarding authentication.
    public interface IAuthEvents
    {
        /// <summary>
        /// Raised when an account signs out.
        /// </summary>
        event EventHandler<AuthSignOutEventArgs> OnSignOut;

        void NotifySignOut(Sid sid);
    }
}
