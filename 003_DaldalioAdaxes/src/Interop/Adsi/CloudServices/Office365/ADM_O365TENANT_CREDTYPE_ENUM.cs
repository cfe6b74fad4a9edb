using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_O365TENANT_CREDTYPE_ENUM
    {
        ADM_O365TENANT_CREDTYPE_APPSECRET = 0,
        ADM_O365TENANT_CREDTYPE_USERNAMEPWD = 1,
    }
}
