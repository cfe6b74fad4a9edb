/*
 * COM-visible policy selector: EFFECTIVE is 0 and ENROLLMENT is 1.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    [ComVisible(true)]
    public enum ADM_PSSPOLICYTYPE_ENUM
    {
        ADM_PSSPOLICYTYPE_EFFECTIVE,
        ADM_PSSPOLICYTYPE_ENROLLMENT
    }
}
