using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
    /// <summary>
    /// Role interface
    /// </summary>
    [ComVisible(true)]
    [Guid("A0F42B85-6290-4196-B10E-6856F5537D58")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmRole : IAdmTop
    {
        /// <summary>
        /// The Name of the Role
        /// </summary>
        string RoleName { get;}

        /// <summary>
        /// The Description of the Role
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Indicates whether the Role is disabled
        /// </summary>
        bool Disabled { get; set; }

        /// <summary>
        /// The Collection of permissions
        /// </summary>
        IAdmCollection Permissions { get;}

        /// <summary>
        /// The Collection of role assignments
        /// </summary>
        IAdmCollection Assignments { get;}
        
        /// <summary>
        /// The Collection of parent roles
        /// </summary>
        IAdmCollection ParentRoles { get; }
    }
}
