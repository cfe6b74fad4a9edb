using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Options for which general mailbox properties the portal shows.
    /// </summary>
    [ComVisible(true)]
    [Guid("7DC4DAE2-EA73-5771-B011-9D6EDF26B428")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeGeneralPropertiesSettings2 : IAdmWebUIExchangeGeneralPropertiesSettings
    {
    }
}
