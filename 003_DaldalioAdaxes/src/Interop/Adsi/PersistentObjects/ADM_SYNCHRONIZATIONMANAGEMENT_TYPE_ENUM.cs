/*
 * Synchronization management scope. XmlEnum makes XML serialization write 1, 2 or 3 instead of
 * member names, and no member has the value 0.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  public enum ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM
  {
    [XmlEnum("1")]
    ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGENOTHING = 1,
    [XmlEnum("2")]
    ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGEALLDOMAINS = 2,
    [XmlEnum("3")]
    ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_MANAGESPECIFICDOMAINS = 3,
  }
}  
