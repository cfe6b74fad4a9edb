using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_AUTOLOGONTYPE_ENUM
    {
        ADM_WEBUI_AUTOLOGONTYPE_ENUM_SAML = 0,
        ADM_WEBUI_AUTOLOGONTYPE_INVALID_CREDENTIALS = 1,
        ADM_WEBUI_AUTOLOGONTYPE_DISABLED = 2,
        ADM_WEBUI_AUTOLOGONTYPE_EXPLICITCRED = 3,
        ADM_WEBUI_AUTOLOGONTYPE_WINDOWS = 4,
        ADM_WEBUI_AUTOLOGONTYPE_SAML2 = 5,
        ADM_WEBUI_AUTOLOGON_ALWAYS = 6,
        ADM_WEBUI_AUTOLOGONTYPE_SSO = 7,
        ADM_WEBUI_AUTOLOGONTYPE_SAML = 8,
        ADM_WEBUI_AUTOLOGONTYPE_SAML_2_0 = 9,
        ADM_WUI_ALT_IWA = 10,
        ADM_WUI_ALT_NONE = 11,
        ADM_WEBUI_AUTOLOGONTYPE_BYSAML = 12,
        ADM_WEBUI_AUTOLOGONTYPE_NONE = 13,
        ADM_WEBUI_AUTOLOGONTYPE_IWA = 14,
        ADM_WEBUI_AUTOLOGONTYPE_KERBEROSIDENTITY_SAMLTOKEN = 15,
    }
}
