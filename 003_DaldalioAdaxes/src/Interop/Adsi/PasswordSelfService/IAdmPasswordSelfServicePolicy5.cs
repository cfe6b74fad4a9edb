using System;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// Inherits IAdmPasswordSelfServicePolicy4 and adds verification by an authenticator application.
  /// </summary>
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServicePolicy5 : IAdmPasswordSelfServicePolicy4
  {
    bool TotpVerificationEnabled { get; set; }
    ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication { get; set; }

    void PingIAdmPasswordSelfServicePolicy5();
  }
}
