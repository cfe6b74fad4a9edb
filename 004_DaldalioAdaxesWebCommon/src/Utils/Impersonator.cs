using System;
using System.Security.Principal;

using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    /// <summary>
    /// Runs code as the caller's Windows account. Only a WindowsIdentity is accepted.
    /// </summary>
    public class Impersonator : IImpersonator
    {
        public IDisposable Impersonate(IIdentity identity)
        {
            WindowsIdentity windowsIdentity = identity as WindowsIdentity;
            if (windowsIdentity == null)
            {
                throw new ArgumentException(Strings.InvalidIdentityForImpersonation);
            }

            // The caller must dispose the returned context to revert the impersonation.
            return windowsIdentity.Impersonate();
        }
    }
}
