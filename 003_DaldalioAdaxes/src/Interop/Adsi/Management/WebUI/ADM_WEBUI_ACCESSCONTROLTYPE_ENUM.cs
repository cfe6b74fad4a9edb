using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_ACCESSCONTROLTYPE_ENUM
    {
        ADM_WEBUI_ACCESSCONTROLTYPE_ALLOWALL = 0,
        ADM_WEBUI_ACCESSCONTROLTYPE_ALLOWSPECIFICITEMSONLY = 1,
        ADM_WEBUI_ACCESSCONTROLTYPE_DENYSPECIFICITEMS = 2,
        ADM_WEBUI_ACCESSCONTROL_LIST = 3,
        ADM_WUI_ACT_SPECIFIED = 4,
        ADM_WEBUI_ACCESSCONTROL_ALLUSERS = 5,
        ADM_WEBUI_ACCESSCONTROLTYPE_SPECIFIED_ITEMS = 6,
        ADM_WEBUI_ACCESSCONTROLTYPE_ALL = 7,
        ADM_WEBUI_ACCESSCONTROLTYPE_ALLOWEDFOR = 8,
        adwatAllowSpecific = 9,
        adwatDenySpecific = 10,
        adwatAllowAll = 11,
    }
}
