/*
 * COM-visible report actions numbered implicitly: GETREPORT is 0 and RESETCACHE is 1.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    [ComVisible(true)]
    public enum ADM_PSSREPORTOPERATION_ENUM
    {
        ADM_PSSREPORTOPERATION_GETREPORT,
        ADM_PSSREPORTOPERATION_RESETCACHE
    }
}
