using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  /// <summary>
  /// Tells whether the policy lets the password be generated automatically.
  /// </summary>
  [ComVisible(true)]
  [Guid("0276C5FD-FAA7-4B48-A11E-85C8842B66D9")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmSelfPasswordResetManager3 : IAdmSelfPasswordResetManager2
  {
    bool PasswordAutoGenerationEnabled { get; }

    /// <summary>
    /// Takes no arguments and returns nothing. Callers use it to confirm that this interface
    /// version is available on the object.
    /// </summary>
    void PingIAdmSelfPasswordResetManager3();
  }
}
