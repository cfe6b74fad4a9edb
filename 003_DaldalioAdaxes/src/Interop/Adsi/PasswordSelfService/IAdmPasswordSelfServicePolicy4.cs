using System;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  using System.Runtime.InteropServices;

  /// <summary>
  /// Inherits IAdmPasswordSelfServicePolicy3 and adds how many questions a user must answer.
  /// </summary>
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServicePolicy4 : IAdmPasswordSelfServicePolicy3
  {
    /// <summary>
    /// The number of questions a user must answer to verify the identity.
    /// </summary>
    int NumberQuestionsToVerify { get; set; }

    void PingIAdmPasswordSelfServicePolicy4();
  }
}
