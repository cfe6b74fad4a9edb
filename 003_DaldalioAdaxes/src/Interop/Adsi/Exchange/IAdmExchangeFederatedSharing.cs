/*
 * COM dual interface with a single readable and writable sharing-policy string.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange {

  [ComVisible(true)]
  [Guid("FF6D962E-CC5F-4989-8E67-6D9A12376ECE")]
  [InterfaceType (ComInterfaceType.InterfaceIsDual)]
  public interface IAdmExchangeFederatedSharing {

    string SharingPolicy {get; set;}

  }

}
