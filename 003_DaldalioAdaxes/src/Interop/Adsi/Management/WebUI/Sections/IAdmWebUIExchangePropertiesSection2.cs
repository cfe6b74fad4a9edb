/*
 * Declares the second version of the Exchange properties section, under its own GUID. It adds
 * per-recipient-type settings and a ping method.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// A section for mail settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("BDBBE8DB-B4F3-5206-A4F7-58F84A95A650")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangePropertiesSection2 : IAdmWebUIExchangePropertiesSection
    {
        /// <summary>
        /// Same element type as IAdmWebUIEditExchangePropertiesOperation.RecipientTypeSettings.
        /// </summary>
        IAdmWebUIExchangePropertiesSettingsRecipientType[] RecipientTypeSettings { get; set; }

        void PingIAdmWebUIExchangePropertiesSection2();
    }
}
