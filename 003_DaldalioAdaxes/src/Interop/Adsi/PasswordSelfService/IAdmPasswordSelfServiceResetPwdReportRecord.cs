/*
 * Report record for password resets: it inherits host information from the host record and adds
 * whether the reset succeeded.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  [ComVisible(true)]
  [Guid("6FC58E13-2D0B-432C-84E3-EC22AE1AF87B")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServiceResetPwdReportRecord :
    IAdmPasswordSelfServiceHostReportRecord
  {
    bool IsSuccessfull { get; }
  }
}
