/*
 * Extends the second policy version with email verification settings: whether it is on, the
 * address, subject and message, and whether users without an address may skip it.
 */
using System;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  using System.Runtime.InteropServices;

  [ComVisible(true)]
  [Guid("B61B41F3-A0E0-4433-9B64-4FF8D87713A7")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServicePolicy3 : IAdmPasswordSelfServicePolicy2
  {
    bool EmailVerificationEnabled { get; set; }
    string EmailVerificationAddress { get; set; }
    string EmailVerificationSubject { get; set; }
    string EmailVerificationMessage { get; set; }
    bool EmailVerificationEmptyAddressBypassed { get; set; }

    void PingIAdmPasswordSelfServicePolicy3();
  }
}
