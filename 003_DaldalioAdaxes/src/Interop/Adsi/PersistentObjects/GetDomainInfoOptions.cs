/*
 * Flags choosing which extra domain info to return; ReturnAll (0x3) equals both flags combined.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  [System.Flags]
  public enum GetDomainInfoOptions
  {
    None = 0,
    ReturnExchangeOrgTypes = 0x1,
    ReturnHasAssociatedM365Tenant = 0x2,
    ReturnAll = 0x3,
  }
}
