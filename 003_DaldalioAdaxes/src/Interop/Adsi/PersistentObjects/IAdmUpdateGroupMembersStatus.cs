using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    /// <summary>
    /// The state of the membership update of a rule-based group.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmUpdateGroupMembersStatus
    {
        bool Updating { get; }

        /// <summary>
        /// This time is in UTC.
        /// </summary>
        DateTime LastUpdateDateUtc { get; }

        bool EntraIdSyncRequired { get; }
    }
}
