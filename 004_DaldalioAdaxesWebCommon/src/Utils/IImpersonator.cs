/*
 * Impersonates an identity and returns an IDisposable, so callers can scope the impersonation with
 * a using block.
 */
using System;
using System.Security.Principal;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public interface IImpersonator
    {
        IDisposable Impersonate(IIdentity identity);
    }
}
