/*
 * Declares an enumerable COM collection of report records, read through Count and by index through
 * GetRecord. The interface has no members that change it.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  [ComVisible(true)]
  [Guid("B9183876-DF1D-40C6-9E39-7EE772FF60A3")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServiceReportRecordCollection : System.Collections.IEnumerable
  {
    int Count { get; }

    IAdmPasswordSelfServiceReportRecord GetRecord(int indexArg);
  }
}
