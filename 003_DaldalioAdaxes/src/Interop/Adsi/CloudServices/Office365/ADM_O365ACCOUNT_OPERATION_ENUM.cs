using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_O365ACCOUNT_OPERATION_ENUM
    {
        ADM_O365ACCOUNTOPERATION_ACTIVATE = 0,
        ADM_O365ACCOUNTOPERATION_MODIFY = 1,
        ADM_O365ACCOUNTOPERATION_DEACTIVATE = 2,
    }
}
