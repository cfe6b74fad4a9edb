/*
 * Holds two link elements, help and support, both getter-only, so callers edit a link through the
 * returned IAdmWebUILinkElementSettings object instead of replacing it.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface help support link settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("48ACE32B-4205-5C77-A34A-6A698C2961BD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIHelpSupportLinkSettings
    {
        IAdmWebUILinkElementSettings HelpLink { get; }

        IAdmWebUILinkElementSettings SupportLink { get; }
    }
}
