/*
 * Adds a multifactor authentication pane to the home page cards and keeps the three inherited
 * panes. Like them, it has no setter.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Extends <see cref="IAdmWebUIHomePageCardsSettings"/> with further members.
    /// </summary>
    [ComVisible(true)]
    [Guid("A8650C70-AB3C-5821-AAA9-49B336702E31")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIHomePageCardsSettings2 : IAdmWebUIHomePageCardsSettings
    {
        IAdmWebUIHomePagePaneSettings MultifactorAuthenticationPane { get; }

        /// <summary>
        /// Takes no arguments and returns nothing; only this interface version declares it.
        /// </summary>
        void PingIAdmWebUIHomePageCardsSettings2();
    }
}
