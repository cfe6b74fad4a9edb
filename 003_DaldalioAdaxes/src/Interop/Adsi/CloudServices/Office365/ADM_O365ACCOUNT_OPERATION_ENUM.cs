using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    [ComVisible(true)]
    public enum ADM_O365ACCOUNT_OPERATION_ENUM
    {
        ADM_O365ACCOUNTOPERATION_ACTIVATE = 0,
        ADM_O365ACCOUNTOPERATION_MODIFY = 1,
        ADM_O365ACCOUNTOPERATION_DEACTIVATE = 2,
    }
}
