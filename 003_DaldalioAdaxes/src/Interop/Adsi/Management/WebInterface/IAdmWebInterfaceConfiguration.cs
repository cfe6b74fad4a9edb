using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebInterface
{
    /// <summary>
    /// A Web interface configuration in the Web interface configuration container.
    /// </summary>
    [ComVisible(true)]
    [Guid("4B633AAF-C776-57C0-9C2C-5651446328BF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebInterfaceConfiguration : IAdmTop
    {
    }
}
