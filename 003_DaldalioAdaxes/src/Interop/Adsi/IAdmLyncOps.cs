/*
 * Declares a dual COM interface, callable both early-bound and through IDispatch, for three user
 * operations: enable with pool, SIP address and telephony settings, disable, and read the pool
 * name.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Enables and disables a user for Lync.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmLyncOps
    {
        void LyncEnable(string poolFqdnArg, string sipAddressArg, ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg, string lineUriArg, string lineServerUriArg);

        void LyncDisable();

        string GetLyncPoolFqdn();
    }
}
