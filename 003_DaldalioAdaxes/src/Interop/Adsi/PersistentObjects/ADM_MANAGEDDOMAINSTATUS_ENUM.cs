/*
 * Managed domain status: inactive (0), unregistered (1) or operating (2); default(T) is inactive.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  public enum ADM_MANAGEDDOMAINSTATUS_ENUM
  {
    ADM_MANAGEDDOMAINSTATUS_INACTIVE = 0,
    ADM_MANAGEDDOMAINSTATUS_UNREGISTERED = 1,
    ADM_MANAGEDDOMAINSTATUS_OPERATING = 2,
  }
}
