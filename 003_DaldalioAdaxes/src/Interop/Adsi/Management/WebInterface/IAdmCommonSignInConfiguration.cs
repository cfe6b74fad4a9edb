using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebInterface
{
    /// <summary>
    /// The sign-in configuration shared by all Web interfaces.
    /// </summary>
    [ComVisible(true)]
    [Guid("A3E3E376-B5F1-5147-B9F7-2876264D3665")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmCommonSignInConfiguration : IAdmTop
    {
    }
}
