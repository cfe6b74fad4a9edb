/*
 * Selects whether a domain controller lookup targets the domain (0) or the forest (1).
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  public enum ADM_FIND_DC_PARAM_ENUM
  {
    ADM_FIND_DC_PARAM_DOMAIN = 0,
    ADM_FIND_DC_PARAM_FOREST = 1,
  }
}
