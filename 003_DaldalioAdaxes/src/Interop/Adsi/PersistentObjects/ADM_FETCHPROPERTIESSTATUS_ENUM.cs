/*
 * Says whether fetched properties are current (0) or have expired (1).
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  public enum ADM_FETCHPROPERTIESSTATUS_ENUM
  {
    ADM_FETCHPROPERTIESSTATUS_UPTODATE = 0,
    ADM_FETCHPROPERTIESSTATUS_EXPIRED = 1,
  }
}
