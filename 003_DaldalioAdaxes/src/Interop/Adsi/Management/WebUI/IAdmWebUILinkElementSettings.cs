/*
 * Describes one web link as a display flag, a new-window flag and URL, text and hint strings.
 * Every member is read-write, so callers edit the link in place. The help and support settings
 * hand out two such objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface link element settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("DB84632E-560B-5CDE-8333-B2948C82C30D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUILinkElementSettings
    {
        bool DisplayEnabled { get; set; }

        string Url { get; set; }

        string HintText { get; set; }

        string Text { get; set; }

        bool TargetBlankEnabled { get; set; }
    }
}
