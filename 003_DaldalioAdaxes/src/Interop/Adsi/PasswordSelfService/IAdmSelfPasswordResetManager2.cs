using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  /// <summary>
  /// Lets the caller find out whether the target user's account can be unlocked.
  /// </summary>
  [ComVisible(true)]
  [Guid("297DCCAF-CE9C-431A-B295-B6D499092BB6")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmSelfPasswordResetManager2 : IAdmSelfPasswordResetManager
  {
    /// <summary>
    /// Gets a value indicating whether it is possible to unlock target user account.
    /// </summary>
    bool CanAccountBeUnlocked { get; }

    /// <summary>
    /// Takes no arguments and returns nothing. Callers use it to confirm that this interface
    /// version is available on the object.
    /// </summary>
    void PingIAdmSelfPasswordResetManager2();
  }
}
