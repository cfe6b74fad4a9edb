/*
 * Exposes three home page panes as getter-only properties, so callers adjust each pane through the
 * object it returns. The change-password pane has its own settings type, while the other two share
 * IAdmWebUIHomePagePaneSettings.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface home page cards settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("4BDAE681-9652-5DAF-863A-291B5258B9A8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIHomePageCardsSettings
    {
        IAdmWebUIHomePagePaneSettings PasswordSelfServicePane { get; }

        IAdmWebUIChangePasswordPaneSettings ChangePasswordPane { get; }

        IAdmWebUIHomePagePaneSettings MyAccountPane { get; }
    }
}
