using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
    /// <summary>
    /// A permission entry of a security role
    /// </summary>
    [ComVisible(true)]
    [Guid("916C8343-8107-47F8-982D-8ED007A440C6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmRolePermissionEntry : IAdmTop
    {
        /// <summary>
        /// The rights the permission grants or denies
        /// </summary>
        ADS_RIGHTS_ENUM AccessMask { get; set; }

        /// <summary>
        /// Whether the permission allows or denies
        /// </summary>
        ADM_PERMISSION_TYPE_ENUM AccessType { get; set; }

        /// <summary>
        /// The GUID, in braces, of the object type, property or extended right the permission applies to
        /// </summary>
        string ObjectType { get; set; }

        /// <summary>
        /// The GUID, in braces, of the object type whose objects the permission applies to
        /// </summary>
        string InheritedObjectType { get; set; }
    }
}
