using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  /// <summary>
  /// Adds the Lync policies to apply when enabling a user.
  /// </summary>
  [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmLyncEnableDisableAction2 : IAdmLyncEnableDisableAction
  {
    IAdmLyncPolicy[] Policies { get; set; }

    void PingIAdmLyncEnableDisableAction2();
  }
}
