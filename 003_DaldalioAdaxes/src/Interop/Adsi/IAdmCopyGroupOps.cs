using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Operations used when a group is copied.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmCopyGroupOps
    {
        /// <summary>
        /// Gets the GUIDs of the group members that are copied to the destination group.
        /// </summary>
        /// <param name="destinationArg">The group the members are copied to.</param>
        Guid[] GetGroupMembersToCopy(IAdmTop destinationArg);
    }
}
