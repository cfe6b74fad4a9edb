/*
 * Lists the five FSMO operations master roles, numbered 0 to 4 in alphabetical order of their
 * names.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  public enum ADM_FSMO_ROLE_ENUM
  {
    ADM_FSMO_ROLE_INFRASTRUCTURE = 0,
    ADM_FSMO_ROLE_NAMING = 1,
    ADM_FSMO_ROLE_PDC = 2,
    ADM_FSMO_ROLE_RID = 3,
    ADM_FSMO_ROLE_SCHEMA = 4,
  }
}
