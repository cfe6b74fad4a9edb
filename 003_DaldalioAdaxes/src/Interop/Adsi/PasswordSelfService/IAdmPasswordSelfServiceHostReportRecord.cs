/*
 * Dual COM report record that adds two host strings to the base report record, the client-context
 * host and the UI host, both returned through out parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  [ComVisible(true)]
  [Guid("97E28DA5-CCD4-40C4-9911-B9AD37E978CF")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServiceHostReportRecord : IAdmPasswordSelfServiceReportRecord
  {
    void GetHostInfo(
    out string clientContextHostArg,
    out string uiHostArg
    );
  }
}
