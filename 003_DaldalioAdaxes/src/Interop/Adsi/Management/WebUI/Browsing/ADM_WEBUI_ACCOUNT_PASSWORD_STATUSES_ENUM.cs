using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM
    {
        ADM_WEBUI_ACCOUNTPASSWORDSTATUS_CHANGEYES = 0,
        ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_VALIDBUTSOONTOBEEXPIRED = 1,
        ADM_WEBUI_ACCOUNT_PSTAT_ACCT_DISABLED = 2,
        ADM_WEBUI_ACCOUNT_PSTAT_ACCT_LOCKED_OUT = 3,
        ADM_WEBUI_ACCOUNT_PSTAT_ACCT_EXPIRED = 4,
        ADM_WEBUI_ACCOUNT_PSTAT_ACCT_EXPIRING_SOON = 5,
        ADM_WEBUI_ACCOUNT_PSTAT_PWD_EXPIRED = 6,
        ADM_WEBUI_ACCOUNT_PSTAT_PWD_EXPIRING_SOON = 7,
        ADM_WEBUI_HAS_PASSWORD_EXPIRES_IN_DAYS = 8,
        adwapsLockedUnlockRequired = 9,
        adwapsAll = 10,
    }
}
