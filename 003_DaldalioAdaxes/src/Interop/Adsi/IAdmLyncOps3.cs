/*
 * Extends IAdmLyncOps2 and IAdmLyncOps with an enable call that takes pool, SIP address, telephony
 * mode, line URIs, a policy array and separate voice and dial plan policies.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("5FBA6807-11D4-454B-A6F9-C87AB32D60F9"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmLyncOps3 : IAdmLyncOps2, IAdmLyncOps
  {
    void LyncEnable3(string poolFqdnArg, string sipAddressArg, ADM_LYNCTELEPHONYMODE_ENUM telephonyOptionsArg, string lineUriArg, string lineServerUriArg, IAdmLyncPolicy[] policiesArg, IAdmLyncPolicy voicePolicy, IAdmLyncPolicy dialPlanPolicy);
    void PingIAdmLyncOps3();
  }
}
