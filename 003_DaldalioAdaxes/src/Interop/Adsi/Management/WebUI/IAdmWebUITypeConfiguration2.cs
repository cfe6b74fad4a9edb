/*
 * Extends the type configuration with mouseover popup and quick-select filter settings, both from
 * the Browsing namespace, and inherits every member of IAdmWebUITypeConfiguration.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Extends <see cref="IAdmWebUITypeConfiguration"/>; web interface type configuration.
    /// </summary>
    [ComVisible(true)]
    [Guid("ED273B92-6B4D-589E-A2F9-E847E8376DDD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITypeConfiguration2 : IAdmWebUITypeConfiguration
    {
        IAdmWebUIMouseoverPopupSettings MouseoverPopupSettings { get; set; }

        IAdmWebUIQuickSelectFilterSettings QuickSelectFilterSettings { get; set; }

        /// <summary>
        /// Takes nothing and returns nothing; only this version declares it.
        /// </summary>
        void PingIAdmWebUITypeConfiguration2();
    }
}
