/*
 * COM-visible credential kinds numbered implicitly: USERNAMEPWD is 0 and APPSECRET is 1.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    [ComVisible(true)]
    public enum ADM_M365TENANT_CREDTYPE_ENUM
    {
        ADM_M365TENANT_CREDTYPE_USERNAMEPWD,
        ADM_M365TENANT_CREDTYPE_APPSECRET
    }

}
