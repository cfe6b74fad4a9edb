using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    [ComVisible(true)]
    public enum ADM_O365TENANT_CREDTYPE_ENUM
    {
        ADM_O365TENANT_CREDTYPE_APPSECRET = 0,
        ADM_O365TENANT_CREDTYPE_USERNAMEPWD = 1,
    }
}
