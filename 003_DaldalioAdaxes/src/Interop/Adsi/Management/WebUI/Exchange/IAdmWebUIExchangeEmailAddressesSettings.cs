/*
 * Two read-write flags, one for the email addresses list and one for policy-based automatic
 * update, on a dual COM interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    [ComVisible(true)]
    [Guid("A5E38C1E-0D37-5F4C-B046-A31157DB9975")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeEmailAddressesSettings
    {
        bool EmailAddressesEnabled { get; set; }

        bool AutoUpdateBasedOnPolicyEnabled { get; set; }
    }
}
