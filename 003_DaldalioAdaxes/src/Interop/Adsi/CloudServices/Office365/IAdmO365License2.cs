/*
 * Adds per-service assignments under the license's SKU. Each assignment has the same Assigned and
 * AssignedModificationEnabled pair as the license.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Extends <see cref="IAdmO365License"/> with further members.
    /// </summary>
    [ComVisible(true)]
    [Guid("FCB0DFA3-84DB-5900-A38E-984AC85B6D53")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365License2 : IAdmO365License
    {
        /// <summary>
        /// This property has no setter, so changes go through each entry's own Assigned setter.
        /// </summary>
        IAdmO365ServiceAssignment[] Services { get; }
    }
}
