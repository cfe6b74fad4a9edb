/*
 * COM dual interface for reading and writing two integer archive quota values.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange {

  [ComVisible(true)]
  [Guid("2118CD25-75C6-41E4-8C41-A677AB367AB6")]
  [InterfaceType (ComInterfaceType.InterfaceIsDual)]
  public interface IAdmExchangeArchiveQuotas {

    int ArchiveWarningQuota {get; set;}
    int ArchiveQuota {get; set;}

  }

}
