using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// A single switch for showing MailTips.
    /// </summary>
    [ComVisible(true)]
    [Guid("3369ED4F-6D78-5098-A049-F368028959FB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeMailTipSettings
    {
        bool Enabled { get; set; }
    }
}
