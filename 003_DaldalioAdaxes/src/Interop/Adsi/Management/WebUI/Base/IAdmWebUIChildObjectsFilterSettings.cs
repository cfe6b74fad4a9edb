/*
 * Declares the child objects filter: the object types array and the LDAP filter string each come
 * with an enabling switch, while ShowIndirectChildrenEnabled stands alone.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Contains settings for the Child Objects filter.
    /// </summary>
    [ComVisible(true)]
    [Guid("8F925B4D-45EC-583F-A61C-290B9DDF9680")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIChildObjectsFilterSettings
    {
        bool ObjectTypesEnabled { get; set; }

        string[] ObjectTypes { get; set; }

        bool ShowIndirectChildrenEnabled { get; set; }

        bool LdapFilterEnabled { get; set; }

        string LdapFilter { get; set; }
    }
}
