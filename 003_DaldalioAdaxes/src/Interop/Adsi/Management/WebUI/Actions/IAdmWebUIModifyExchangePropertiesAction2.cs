using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to manage Exchange server related attributes and properties of the specified object.
    /// </summary>
    [ComVisible(true)]
    [Guid("F31E9FBA-0384-5A6D-9F02-3CBC2ADA69B8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIModifyExchangePropertiesAction2 : IAdmWebUIModifyExchangePropertiesAction
    {
        void PingIAdmWebUIModifyExchangePropertiesAction2();

        ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM RecipientType { get; set; }
    }
}
