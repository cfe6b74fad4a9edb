/*
 * COM-visible invitation schedule with implicit values: NEVER 0, ONCE 1, DAILY 2, WEEKLY 3,
 * MONTHLY 4; new members belong at the end.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    [ComVisible(true)]
    public enum ADM_ENROLLINVITATIONFREQUENCY_ENUM
    {
        ADM_ENROLLINVITATIONFREQUENCY_NEVER,
        ADM_ENROLLINVITATIONFREQUENCY_ONCE,
        ADM_ENROLLINVITATIONFREQUENCY_DAILY,
        ADM_ENROLLINVITATIONFREQUENCY_WEEKLY,
        ADM_ENROLLINVITATIONFREQUENCY_MONTHLY
    }
}
