/*
 * Forest functional levels as numeric values. They rise by one up to 2016 (7), then 2025 jumps to
 * 10, so code must not assume the values are consecutive. NONE is -1, below every real level.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  public enum ADM_FOREST_FUNCTIONAL_LEVEL_ENUM
  {
    ADM_FOREST_FUNCTIONAL_LEVEL_2000 = 0,
    ADM_FOREST_FUNCTIONAL_LEVEL_2003INTERIM = 1,
    ADM_FOREST_FUNCTIONAL_LEVEL_2003 = 2,
    ADM_FOREST_FUNCTIONAL_LEVEL_2008 = 3,
    ADM_FOREST_FUNCTIONAL_LEVEL_2008R2 = 4,
    ADM_FOREST_FUNCTIONAL_LEVEL_2012 = 5,
    ADM_FOREST_FUNCTIONAL_LEVEL_2012R2 = 6,
    ADM_FOREST_FUNCTIONAL_LEVEL_2016 = 7,
    ADM_FOREST_FUNCTIONAL_LEVEL_2025 = 10,
    /// <summary>No level: the value a failed read of the forest level gives.</summary>
    ADM_FOREST_FUNCTIONAL_LEVEL_NONE = -1
  }
}
