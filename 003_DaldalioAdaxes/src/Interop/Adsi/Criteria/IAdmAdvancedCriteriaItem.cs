using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Criteria
{
    /// <summary>
    /// A criteria item given as a raw LDAP filter.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAdvancedCriteriaItem : IAdmCriteriaItem
    {
        string LdapFilter { get; set; }
    }
}
