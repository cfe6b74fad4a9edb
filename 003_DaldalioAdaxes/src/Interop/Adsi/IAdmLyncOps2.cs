using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Adds enabling a user for Lync with policies.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmLyncOps2
    {
        /// <summary>
        /// Enables the user for Lync with the given policies.
        /// </summary>
        void LyncEnable2(string poolFqdnArg, string sipAddressArg, ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg, string lineUriArg, string lineServerUriArg, IAdmLyncPolicy[] policiesArg);

        void PingIAdmLyncOps2();
    }
}
