using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  /// <summary>
  /// The numbers are ordinal levels, so a higher value means a newer level. The numeric values must
  /// be kept, since they are stored and compared.
  /// </summary>
  [ComVisible(true)]
  public enum ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM
  {
    ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED = 0,
    ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE = 1,
    ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM = 2,
    ADM_DOMAIN_FUNCTIONAL_LEVEL_2003 = 3,
    ADM_DOMAIN_FUNCTIONAL_LEVEL_2008 = 4,
    ADM_DOMAIN_FUNCTIONAL_LEVEL_2008R2 = 5,
    ADM_DOMAIN_FUNCTIONAL_LEVEL_2012 = 6,
    ADM_DOMAIN_FUNCTIONAL_LEVEL_2012R2 = 7,
    ADM_DOMAIN_FUNCTIONAL_LEVEL_2016 = 8,
    /// <summary>
    /// The value 9 follows directly after 8. Compare the forest enum, where the 2025 level is 10.
    /// </summary>
    ADM_DOMAIN_FUNCTIONAL_LEVEL_2025 = 9,
    /// <summary>
    /// The level of a domain that is not operating, which cannot be read (019 ManagedDomainCache).
    /// </summary>
    ADM_DOMAIN_FUNCTIONAL_LEVEL_UNKNOWN
  }
}
