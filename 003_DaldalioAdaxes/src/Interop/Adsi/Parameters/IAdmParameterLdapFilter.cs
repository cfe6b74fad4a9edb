using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// Specifies a parameter whose value is an LDAP filter.
    /// </summary>
    [ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameterLdapFilter : IAdmParameter
    {
        /// <summary>
        /// Gets or sets a value indicating whether the parameter may be left empty.
        /// </summary>
        bool AllowEmptyValue { get; set; }
    }
}
