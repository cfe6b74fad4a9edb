using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
    /// <summary>
    /// A security role assignment (adm-RoleAssignment): the trustee's domain and the activity
    /// scope items the role applies over. Only the members SecurityRoleAssignment reads.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmRoleAssignment : IAdmTop
    {
        IAdmCollection ActivityScopeItems { get; }

        string TrusteeDomain { get; set; }
    }
}
