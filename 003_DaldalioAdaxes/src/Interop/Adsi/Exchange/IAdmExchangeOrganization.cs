using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// An Exchange organization, with lookups for its administrative groups and servers.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeOrganization
        : IAdmTop, IADs
    {
        string OrganizationName { get; }
        /// <summary>
        /// Setting the value stages it; it is written on the next SetInfo.
        /// </summary>
        bool MixedMode { get; set; }
        bool AdministrativeGroupsEnabled { get; set; }
        IAdmObjects GetAdministrativeGroups();
        IAdmObjects GetExchangeServers();
    }
}
