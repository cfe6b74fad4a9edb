/*
 * COM-visible client platform codes: WIN is 0 and MAC is 1.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    [ComVisible(true)]
    public enum ADM_PSSCLIENTENTRASYNCTYPE_ENUM
    {
        ADM_PSSCLIENTENTRASYNCTYPE_WIN,
        ADM_PSSCLIENTENTRASYNCTYPE_MAC
    }
}
