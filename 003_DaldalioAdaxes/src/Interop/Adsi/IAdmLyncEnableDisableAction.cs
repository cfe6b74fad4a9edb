/*
 * Extends IAdmAction with a switch to enable or disable, plus pool, SIP address, telephony mode
 * and line URIs; PowerShellInstalled is read-only.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("894575AB-0815-473A-8C9A-CCD9B3E82D57"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmLyncEnableDisableAction : IAdmAction
  {
    bool Enable { get; set; }

    string Pool { get; set; }

    string SipAddress { get; set; }

    ADM_LYNCTELEPHONYMODE_ENUM TelephonyOptions { get; set; }

    string LineUri { get; set; }

    string LineServerUri { get; set; }

    bool PowerShellInstalled { get; }
  }
}
