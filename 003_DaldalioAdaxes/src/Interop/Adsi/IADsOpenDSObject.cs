using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Redeclaration of the ADSI interface that binds to an object with explicit credentials; the
    /// GUID and member order must match the system definition.
    /// </summary>
    [ComImport]
    [Guid("DDF2891E-0F9C-11D0-8AD4-00C04FD8D503")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IADsOpenDSObject
    {
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object OpenDSObject([In, MarshalAs(UnmanagedType.BStr)] string lpszDNName, [In, MarshalAs(UnmanagedType.BStr)] string lpszUserName, [In, MarshalAs(UnmanagedType.BStr)] string lpszPassword, [In] int lnReserved);
    }
}
