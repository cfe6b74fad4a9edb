/*
 * Declares COM-visible enums for management settings: attribute alias and friendly-name lookup
 * modes, HTTP-to-SMS gateway escaping and method, login screen position, SMS gateway type, and
 * light or dark theme. It also declares IAdmAddRemoveServiceAdminAction, an action that carries a
 * trustee SID and an ADS property operation.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    [ComVisible(true)]
    public enum ADM_GETATTRALIASMODE_ENUM
    {
        ADM_GETATTRALIASMODE_MERGED = 0,
        ADM_GETATTRALIASMODE_PREDEFINED = 1,
        ADM_GETATTRALIASMODE_USERDEF = 2,
    }

    [ComVisible(true)]
    public enum ADM_GETATTRFRIENDLYNAMESMODE_ENUM
    {
        ADM_GETATTRFRIENDLYNAMESMODE_MERGED = 0,
        ADM_GETATTRFRIENDLYNAMESMODE_PREDEFINED = 1,
        ADM_GETATTRFRIENDLYNAMESMODE_USERDEF = 2,
    }

    [ComVisible(true)]
    public enum ADM_HTTP2SMSGATEWAYESCAPING_ENUM
    {
        ADM_HTTP2SMSGATEWAYESCAPING_URL = 0,
        ADM_HTTP2SMSGATEWAYESCAPING_JSON = 1,
        ADM_HTTP2SMSGATEWAYESCAPING_XML = 2,
        ADM_HTTP2SMSGATEWAYESCAPING_NOTHING = 3,
        /// <summary>
        /// NONE is an alias that shares the value 3 with NOTHING. ToString on 3 may yield either
        /// name, so compare these members by value, not by their text.
        /// </summary>
        ADM_SMS2HTTPGATEWAYESCAPING_NONE = ADM_HTTP2SMSGATEWAYESCAPING_NOTHING,
    }

    [ComVisible(true)]
    public enum ADM_HTTP2SMSGATEWAYMETHOD_ENUM
    {
        ADM_SMS2HTTPGATEWAYMETHOD_GET = 0,
        ADM_SMS2HTTPGATEWAYMETHOD_POST = 1,
        ADM_SMS2HTTPGATEWAYMETHOD_PUT = 2,
        ADM_SMS2HTTPGATEWAYMETHOD_PATCH = 3,
    }

    [ComVisible(true)]
    public enum ADM_LOGINSCREENPOSITION_ENUM
    {
        ADM_LOGINSCREENPOSITION_BOTTOMRIGHT = 0,
        ADM_LOGINSCREENPOSITION_BOTTOMLEFT = 1,
        ADM_LOGINSCREENPOSITION_TOPRIGHT = 2,
        ADM_LOGINSCREENPOSITION_TOPLEFT = 3,
    }

    [ComVisible(true)]
    public enum ADM_SMSGATEWAYTYPE_ENUM
    {
        ADM_SMSGATEWAYTYPE_UNKNOWN = 0,
        ADM_SMSGATEWAYTYPE_EMAIL = 1,
        ADM_SMSGATEWAYTYPE_HTTP = 2,
    }

    [ComVisible(true)]
    public enum ADM_THEMING_MODE_ENUM
    {
        ADM_LIGHT = 0,
        ADM_DARK = 1,
    }

    [ComVisible(true)]
    [Guid("4A19A5E1-723C-45AA-BC0C-F51C13E878E0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAddRemoveServiceAdminAction : IAdmAction
    {
        /// <summary>
        /// TrusteeSid crosses COM as a VARIANT in both directions, so the signature does not fix
        /// what type of value it holds.
        /// </summary>
        object TrusteeSid { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

        Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM Operation { get; set; }
    }
}
