using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Operations used when an object is copied.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmCopyObjectOps
    {
        /// <summary>
        /// Gets the GUIDs of the groups whose membership is copied to the destination object.
        /// </summary>
        /// <param name="destinationArg">The object the membership is copied to.</param>
        Guid[] GetGroupMembershipToCopy(IAdmTop destinationArg);
    }
}
