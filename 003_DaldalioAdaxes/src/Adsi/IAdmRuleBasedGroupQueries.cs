using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The GUID identifies this dual COM interface to callers. Changing it, or reordering its
    /// methods, breaks existing COM clients.
    /// </summary>
    [Guid("0FDC67CC-DB5C-4194-A55B-9BCD4A17A4A6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmRuleBasedGroupQueries
    {
        /// <summary>
        /// Gets guids of rule-based groups.
        /// </summary>
        /// <returns>Collection of <see cref="T:System.Guid"/>.</returns>
        Guid[] GetRuleBasedGroups();

        /// <summary>
        /// Pings the <see cref="IAdmRuleBasedGroupQueries"/> object.
        /// Used to check availability of the object.
        /// </summary>
        void PingIAdmRuleBasedGroupQueries();
    }
}
