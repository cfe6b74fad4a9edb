/*
 * Declares a generated report, holding its type, the time it was generated and its collection of
 * records.
 */
using System;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  using System.Runtime.InteropServices;

  [ComVisible(true)]
  [Guid("7A22C433-5722-46E9-89F6-1AD267981852")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServiceReport
  {
    ADM_PSSREPORTTYPE_ENUM ReportType { get; }
    DateTime GenerateDate { get; }
    IAdmPasswordSelfServiceReportRecordCollection Records { get; }
  }
}
