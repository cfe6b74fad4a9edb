/*
 * COM-visible report kinds numbered 0 to 4.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    [ComVisible(true)]
    public enum ADM_PSSREPORTTYPE_ENUM
    {
        ADM_PSSREPORTTYPE_ENROLLMENT,
        ADM_PSSREPORTTYPE_RESETPWD,
        ADM_PSSREPORTTYPE_BLOCKEDUSERS,
        /// <summary>
        /// BLOCKEDUSERS is implicitly 2, so the explicit 3 and 4 continue the sequence without a
        /// gap.
        /// </summary>
        ADM_PSSREPORTTYPE_INACTIVEUSERS = 3,
        ADM_PSSREPORTTYPE_ADMINS = 4
    }
}
