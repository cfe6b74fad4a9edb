/*
 * COM-visible operation codes with implicit values: ACTIVATE is 0, MODIFY 1 and DEACTIVATE 2, so
 * reordering them changes the numbers.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    [ComVisible(true)]
    public enum ADM_M365ACCOUNT_OPERATION_ENUM
    {
        ADM_M365ACCOUNT_OPERATION_ACTIVATE,
        ADM_M365ACCOUNT_OPERATION_MODIFY,
        ADM_M365ACCOUNT_OPERATION_DEACTIVATE
    }
}
