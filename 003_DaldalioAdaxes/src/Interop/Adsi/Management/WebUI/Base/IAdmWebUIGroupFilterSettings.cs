/*
 * Declares a group search filter: a switch for the group type filter followed by five scope and
 * type flags, then an LDAP filter string with its own switch.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Group search filter.
    /// </summary>
    [ComVisible(true)]
    [Guid("A75D860B-5724-5B65-93A4-A7B5BB1A902B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIGroupFilterSettings
    {
        /// <summary>
        /// Precedes the five SearchFor flags below.
        /// </summary>
        bool GroupTypeFilterEnabled { get; set; }

        bool SearchForLocalGroupsEnabled { get; set; }

        bool SearchForGlobalGroupsEnabled { get; set; }

        bool SearchForUniversalGroupsEnabled { get; set; }

        bool SearchForSecurityGroupsEnabled { get; set; }

        bool SearchForDistributionGroupsEnabled { get; set; }

        bool LdapFilterEnabled { get; set; }

        string LdapFilter { get; set; }
    }
}
