using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Settings of the password self-service component: which links it shows and its message.
    /// </summary>
    [ComVisible(true)]
    [Guid("0A4B9CCF-07A9-57CA-9CF2-E6B6189AB393")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIPasswordSelfServiceComponentSettings
    {
        bool IsGenerateLinkVisible { get; set; }

        bool IsSpelloutLinkVisible { get; set; }

        bool IsViewPasswordPolicyLinkVisible { get; set; }

        IAdmWebUICustomMessage CustomMessage { get; set; }
    }
}
