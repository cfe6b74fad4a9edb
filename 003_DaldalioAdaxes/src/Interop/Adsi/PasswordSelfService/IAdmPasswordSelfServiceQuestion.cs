using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    /// <summary>
    /// A security question of a password self-service policy.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPasswordSelfServiceQuestion
    {
        string Question { get; set; }

        bool Required { get; set; }
    }
}
