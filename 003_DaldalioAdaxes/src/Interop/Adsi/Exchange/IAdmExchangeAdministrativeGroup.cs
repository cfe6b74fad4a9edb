using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// An Exchange administrative group, with a lookup for its servers.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeAdministrativeGroup
        : IAdmTop, IADs
    {
        string GroupName { get; }
        /// <summary>
        /// Whether this is the default administrative group of the organization.
        /// </summary>
        bool IsDefaultGroup { get; }
        IAdmObjects GetExchangeServers();
        /// <summary>
        /// Builds a name for display that includes the organization, for use in lists of groups.
        /// </summary>
        string BuildFullDisplayName();
    }
}
