using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  /// <summary>
  /// Adds the voice policy and the dial plan to apply when enabling a user.
  /// </summary>
  [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmLyncEnableDisableAction3 : IAdmLyncEnableDisableAction2
  {
    IAdmLyncPolicy VoicePolicy { get; set; }

    IAdmLyncPolicy DialPlanPolicy { get; set; }

    void PingIAdmLyncEnableDisableAction3();
  }
}
