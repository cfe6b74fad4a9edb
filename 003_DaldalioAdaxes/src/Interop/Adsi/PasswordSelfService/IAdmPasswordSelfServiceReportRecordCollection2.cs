/*
 * Extends the record collection with a lookup that, given one record, returns another collection
 * of records for the same user.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  [ComVisible(true)]
  [Guid("D54CC7AA-5AD4-4EBB-B98F-5C15A2E791B0")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServiceReportRecordCollection2 : IAdmPasswordSelfServiceReportRecordCollection
  {
    IAdmPasswordSelfServiceReportRecordCollection GetSameUserRecords(
      IAdmPasswordSelfServiceReportRecord record
      );
  }
}
