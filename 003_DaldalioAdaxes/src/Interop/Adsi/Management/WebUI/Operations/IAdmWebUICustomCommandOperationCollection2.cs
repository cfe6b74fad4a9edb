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
        /// <summary>
        /// Whether custom command operations not configured one by one are enabled.
        /// </summary>
        bool DefaultEnabledState { get; set; }

        /// <summary>
        /// Callers invoke it to find out whether the object supports this interface at all.
        /// </summary>
        void PingIAdmWebUICustomCommandOperationCollection2();
    }
}
