/*
 * Runs a delegate under the Windows access token of the given identity through
 * WindowsIdentity.RunImpersonated; the generic form returns the delegate's result.
 */
using System;
using System.Security.Principal;

using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public class Impersonator : IImpersonator
    {
        public void RunImpersonated(IIdentity identity, Action action)
        {
            WindowsIdentity.RunImpersonated(GetWindowsIdentity(identity).AccessToken, action);
        }

        public T RunImpersonated<T>(IIdentity identity, Func<T> func)
        {
            return WindowsIdentity.RunImpersonated(GetWindowsIdentity(identity).AccessToken, func);
        }

        private static WindowsIdentity GetWindowsIdentity(IIdentity identity)
        {
            // Only a WindowsIdentity has an access token to impersonate, so any other IIdentity,
            // or null, is rejected with ArgumentException before the delegate runs.
            WindowsIdentity windowsIdentity = identity as WindowsIdentity;
            if (windowsIdentity == null)
            {
                throw new ArgumentException(Strings.InvalidIdentityForImpersonation);
            }

            // The impersonation is reverted when the delegate returns.
            return windowsIdentity;
        }
    }
}
