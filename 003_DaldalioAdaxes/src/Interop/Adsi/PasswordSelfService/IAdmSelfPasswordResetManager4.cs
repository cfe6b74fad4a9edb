using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  /// <summary>
  /// Adds verification by a code sent by email.
  /// </summary>
  [ComVisible(true)]
  [Guid("2CA39999-16BE-4FE5-9385-49AA123B86C1")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmSelfPasswordResetManager4 : IAdmSelfPasswordResetManager3
  {
    /// <summary>
    /// Gets value indicating whether email verification code verification is enabled for a target user.
    /// </summary>
    bool EmailVerificationEnabled { get; }
    /// <summary>
    /// Gets mail addresses which the verification code will be sent to, with some symbols substituted.
    /// </summary>
    string[] EmailVerificationAddresses { get; }
    void SendEmailVerificationCode();
    void CheckEmailVerificationCode(string verificationCodeArg);

    /// <summary>
    /// Takes no arguments and returns nothing. Callers use it to confirm that this interface
    /// version is available on the object.
    /// </summary>
    void PingIAdmSelfPasswordResetManager4();
  }
}
