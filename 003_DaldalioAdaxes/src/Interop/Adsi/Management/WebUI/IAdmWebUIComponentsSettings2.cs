using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Extends <see cref="IAdmWebUIComponentsSettings"/> with the password self-service component settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("5938A62A-3F1F-5E6B-8FAA-08DCDFC07944")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIComponentsSettings2 : IAdmWebUIComponentsSettings
    {
        IAdmWebUIPasswordSelfServiceComponentSettings PasswordSelfServiceSettings { get; set; }

        /// <summary>
        /// Callers invoke it to find out whether the object supports this interface at all.
        /// </summary>
        void PingIAdmWebUIComponentsSettings2();
    }
}
