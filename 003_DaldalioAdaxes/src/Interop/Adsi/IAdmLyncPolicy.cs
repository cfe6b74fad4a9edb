using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// A Lync policy: its type and identity.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmLyncPolicy
    {
        ADM_LYNCPOLICY_ENUM Type { get; }

        string Identity { get; }
    }
}
