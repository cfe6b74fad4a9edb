/*
 * Declares the statistics object, which also exposes IAdmTop and IADs. It returns a report for a
 * given report type and resets that type's cached report.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  [ComVisible(true)]
  [Guid("B7DBF083-FE08-4B62-80FF-BD28314871FE")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServiceStatistics : IAdmTop, IADs
  {
    IAdmPasswordSelfServiceReport GetReport(
      ADM_PSSREPORTTYPE_ENUM reportTypeArg);
    void ResetReportCache(
      ADM_PSSREPORTTYPE_ENUM reportTypeArg);
  }
}
