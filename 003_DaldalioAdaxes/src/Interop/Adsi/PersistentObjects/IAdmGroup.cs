using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    /// <summary>
    /// A group of the provider: the IADsGroup members plus its direct and nested members.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmGroup : IADsGroup
    {
        /// <summary>
        /// GUIDs of the direct members of the group.
        /// </summary>
        object DirectMembers { get; }

        /// <summary>
        /// GUIDs of all members of the group, also through nested groups.
        /// </summary>
        object AllMembers { get; }
    }
}
