/*
 * Controls sign-in page customisation. The top and bottom HTML blocks each have their own enable
 * flag and content string. Further switches cover help and support links and language selection.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Sign in page customization configuration settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("50B6CB70-72D2-5CFE-8559-D09211A14A3D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInPageCustomizationSettings
    {
        bool TopPartHtmlCustomizationEnabled { get; set; }

        string TopPartHtml { get; set; }

        bool BottomPartHtmlCustomizationEnabled { get; set; }

        string BottomPartHtml { get; set; }

        bool HelpSupportLinksEnabled { get; set; }

        bool LanguageSelectionEnabled { get; set; }
    }
}
