/*
 * Declares the dual COM interface for the Web interface operation that edits Exchange properties.
 * It adds per-recipient-type settings to IAdmWebUIOperation2.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface edit Exchange properties operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("42838162-AD7F-50E6-A916-762F9B228118")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIEditExchangePropertiesOperation : IAdmWebUIOperation2
    {
        /// <summary>
        /// Holds an array of per-recipient-type settings objects;
        /// IAdmWebUIExchangePropertiesSection2.RecipientTypeSettings uses the same element type.
        /// </summary>
        IAdmWebUIExchangePropertiesSettingsRecipientType[] RecipientTypeSettings { get; set; }
    }
}
