using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Exchange property page settings for one recipient type, and whether they are used.
    /// </summary>
    [ComVisible(true)]
    [Guid("1EE84CBA-BA36-50F6-9616-00872D691181")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangePropertiesSettingsRecipientType
    {
        bool Enabled { get; set; }

        ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM RecipientType { get; set; }

        IAdmWebUIExchangePropertiesSettings ExchangePropertiesSettings { get; set; }
    }
}
