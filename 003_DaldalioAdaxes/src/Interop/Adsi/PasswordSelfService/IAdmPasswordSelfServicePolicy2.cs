using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    /// <summary>
    /// Adds password generation to a password self-service policy.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPasswordSelfServicePolicy2 : IAdmPasswordSelfServicePolicy
    {
        /// <summary>
        /// Whether the new password is generated instead of typed by the user.
        /// </summary>
        bool PasswordAutoGenerationEnabled { get; set; }

        void PingIAdmPasswordSelfServicePolicy2();
    }
}
