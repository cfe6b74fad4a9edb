/*
 * Group membership kind: assigned directly (0) or derived from rules (1).
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  public enum ADM_GROUPMEMBERSHIPTYPE_ENUM
  {
    ADM_GROUPMEMBERSHIPTYPE_ASSIGNED = 0,
    ADM_GROUPMEMBERSHIPTYPE_RULEBASED = 1,
  }
}
