/*
 * COM-visible cloud selector with implicit values from DEFAULT as 0 to CHINA as 4; inserting a
 * member shifts every later value.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    [ComVisible(true)]
    public enum ADM_M365NATIONALCLOUD_ENUM
    {
        ADM_M365NATIONALCLOUD_DEFAULT,
        ADM_M365NATIONALCLOUD_GERMANY,
        ADM_M365NATIONALCLOUD_USGOVGCCHIGH,
        ADM_M365NATIONALCLOUD_USGOVDOD,
        ADM_M365NATIONALCLOUD_CHINA
    }
}
