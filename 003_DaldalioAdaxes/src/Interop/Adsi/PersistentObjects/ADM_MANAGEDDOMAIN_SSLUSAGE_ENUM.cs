/*
 * Managed domain SSL use: only for sensitive operations (0, the default) or always (1).
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  public enum ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM
  {
    ADM_MANAGEDDOMAIN_SSLUSAGE_SENSITIVEOPS = 0,
    ADM_MANAGEDDOMAIN_SSLUSAGE_ALWAYS = 1,

  }
}
