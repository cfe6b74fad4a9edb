using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Extends <see cref="IAdmWebUICustomCommandOperationCollection"/> with further members.
    /// </summary>
    [ComVisible(true)]
    [Guid("5FEBFB05-E5E4-5944-B128-3CB7442A0F1A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomCommandOperationCollection2 : IAdmWebUICustomCommandOperationCollection
    {
    }
}
