using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    [ComVisible(true)]
    public enum ADM_O365ACCOUNT_CONDITION_TYPE_ENUM
    {
        ADM_O365ACCOUNT_CONDITION_TYPE_IsEnabled = 0,
        ADM_O365ACCOUNT_CONDITION_TYPE_IsNotEnabled = 1,
        ADM_O365ACCOUNT_CONDITION_TYPE_ServiceSpecific = 2,
    }
}
