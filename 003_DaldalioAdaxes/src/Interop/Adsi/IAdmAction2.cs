using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true)]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  public interface IAdmAction2 : IAdmAction
  {
    /// <summary>
    /// A textual description of the operation that, when set, is shown instead of the generated one.
    /// </summary>
    string CustomDescription { get; set; }
    void PingIAdmAction2();
  }
}
