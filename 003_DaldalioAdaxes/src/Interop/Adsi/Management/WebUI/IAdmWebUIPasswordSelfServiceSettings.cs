using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Provides access to password self service settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("C1837E16-6DCB-50EE-8770-7C375C8E9E90")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIPasswordSelfServiceSettings
    {
        bool ForgotPasswordLinkEnabled { get; set; }
    }
}
