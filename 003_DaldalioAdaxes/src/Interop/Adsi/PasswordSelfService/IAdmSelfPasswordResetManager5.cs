using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  /// <summary>
  /// Adds the key exchange between the client and the service.
  /// </summary>
  [ComVisible(true)]
  [Guid("E275873E-E226-4B73-8169-3F334051EBD1")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmSelfPasswordResetManager5 : IAdmSelfPasswordResetManager4
  {
    void SetRequestKey(string requestKeyArg);
    string GetResponseKey();
    void ValidateRequestKey(string requestKeyArg);

    /// <summary>
    /// Takes no arguments and returns nothing. Callers use it to confirm that this interface
    /// version is available on the object.
    /// </summary>
    void PingIAdmSelfPasswordResetManager5();
  }
}
