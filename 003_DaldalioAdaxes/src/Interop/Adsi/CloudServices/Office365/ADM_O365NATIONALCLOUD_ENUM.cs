using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// National cloud a Microsoft 365 tenant is registered in.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_O365NATIONALCLOUD_ENUM
    {
    }
}
