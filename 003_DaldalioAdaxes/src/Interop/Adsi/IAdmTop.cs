using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// The base interface of every directory object of the provider: the IADs members plus the
    /// provider's own ones.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmTop : IADs
    {
        /// <summary>
        /// GUIDs of the groups the object is a direct member of.
        /// </summary>
        object DirectMemberOf { get; }

        /// <summary>
        /// GUIDs of all groups the object is a member of, also through nesting.
        /// </summary>
        object MemberOf { get; }

        /// <summary>
        /// GUIDs of the object's containers up to the domain root.
        /// </summary>
        object Ancestors { get; }

        /// <summary>
        /// The caller's own user object, bound through this object's client context.
        /// </summary>
        IAdmTop BoundAs { get; }

        string AzureId { get; }

        /// <summary>
        /// The kind of directory (Active Directory, Azure AD, ...) of the domain the object is in.
        /// </summary>
        DirectoryType DirectoryType { get; }

        IAdmObjectSnapshot GetSnapshot([In, MarshalAs(UnmanagedType.Struct)] object props);

        [return: MarshalAs(UnmanagedType.Struct)]
        object GetPropertyValue([In] string propertyNameArg);

        object[] GetPropertyValues([In] string propertyNameArg);

        /// <summary>
        /// Writes the pending changes of the named properties only (all when props is null).
        /// </summary>
        void SetInfoEx([In, MarshalAs(UnmanagedType.Struct)] object props);

        /// <summary>
        /// Re-reads the distinguished name and updates ADsPath when the object was renamed or moved.
        /// </summary>
        void UpdateAdsPath();

        /// <summary>
        /// Gets the log of the modifications made to the object.
        /// </summary>
        Logging.IAdmModificationLog GetModificationLog();
    }
}
